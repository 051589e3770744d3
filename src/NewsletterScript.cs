/*
 * Drives a newsletter sign-up popup. OpenNewsletterPopup records in JSManager that the popup was
 * shown and sets popupActive. While the popup is active, Update reads the submit and close actions
 * from the system player or player 0. A valid address is marked as submitted, closes the popup
 * with the subscribe animation and is posted as a form in a coroutine, while an invalid one puts
 * focus back on the input field. The close triggers do not clear popupActive; SetOpenFalse does
 * that and restores the event system and selection that SelectInputField saved.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Networking;
using Rewired;
using ValriRix;

public class NewsletterScript : MonoBehaviour
{
    [SerializeField]
    private EventSystem eventSystem;
    [SerializeField]
    private InputField newsletterInput;
    [SerializeField]
    private Animator animator;

    private bool popupActive;
    public bool PopupActive
    {
        get { return popupActive; }
    }

    private EventSystem previousEventSystem;
    private GameObject previousSelectedObject;

    // Update is called once per frame
    void Update()
    {
        if (popupActive)
        {
            // Submit is checked before close, so a frame with both actions pressed only submits.
            if (ReInput.players.GetSystemPlayer().GetButtonDown("JM_SubmitPopup") || ReInput.players.GetPlayer(0).GetButtonDown("JM_SubmitPopup"))
            {
                if (EmailIsValid(newsletterInput.text))
                {
                    SubmitEmail(newsletterInput.text);
                }
                else
                {
                    // Clearing the selection first makes the field get fresh deselect and select
                    // events even when it already has focus.
                    eventSystem.SetSelectedGameObject(null);
                    eventSystem.SetSelectedGameObject(newsletterInput.gameObject);
                }
            }
            else if (ReInput.players.GetSystemPlayer().GetButtonDown("JM_ClosePopup") || ReInput.players.GetPlayer(0).GetButtonDown("JM_ClosePopup"))
            {
                CloseNewsletterPopup(false);
            }
        }
    }


    public void OpenNewsletterPopup()
    {
        JSManager.Instance.newsletterPopupShowed = true;
        popupActive = true;
        animator.SetTrigger("Open");
    }

    private void CloseNewsletterPopup(bool subscribed)
    {
        if (subscribed)
        {
            animator.SetTrigger("CloseSubscribe");
        }
        else
        {
            animator.SetTrigger("CloseCancel");
        }
    }

    /// <summary>
    /// Until this runs, popupActive stays true and Update keeps reading submit and close input,
    /// even while the closing animation plays.
    /// </summary>
    public void SetOpenFalse()
    {
        popupActive = false;
        if (previousEventSystem != null)
        {
            EventSystem.current = previousEventSystem;
            if (previousSelectedObject != null)
            {
                previousEventSystem.SetSelectedGameObject(previousSelectedObject);
            }
        }
    }

    /// <summary>
    /// If nothing is selected at this point, previousSelectedObject keeps whatever an earlier call
    /// stored.
    /// </summary>
    public void SelectInputField()
    {
        if (EventSystem.current != null)
        {
            previousEventSystem = EventSystem.current;
            if (previousEventSystem.currentSelectedGameObject != null)
            {
                previousSelectedObject = previousEventSystem.currentSelectedGameObject;
            }
        }
        EventSystem.current = eventSystem;
        eventSystem.SetSelectedGameObject(newsletterInput.gameObject);
    }

    private bool EmailIsValid(string email)
    {
        bool isValid = false;
        Regex regex = new Regex(@"^([\w\.\-]+)@([\w\-]+)((\.(\w){2,})+)$");
        if (regex.IsMatch(email))
        {
            isValid = true;
        }

        if (isValid)
        {
            Debug.LogError("EMAIL " + email + " VALID");
        }
        else
        {
            Debug.LogError("EMAIL " + email + " NOT VALID");
        }
        return isValid;
    }

    private void SubmitEmail(string email)
    {
        JSManager.Instance.emailSubmitted = true;
        CloseNewsletterPopup(true);
        StartCoroutine(Submit(email));
    }

    /// <summary>
    /// Posts the list, email, key and boolean fields as a form. The outcome is only logged, and the
    /// request is disposed when the using block ends.
    /// </summary>
    IEnumerator Submit(string email)
    {
        WWWForm form = new WWWForm();

        form.AddField("list", "YOUR_LIST_ID");
        form.AddField("email", email);
        form.AddField("api_key", "YOUR_API_KEY");
        form.AddField("boolean", "true");

        using (UnityWebRequest www = UnityWebRequest.Post("https://newsletter.mailer.example/subscribe", form))
        {
            yield return www.SendWebRequest();

            if (www.result != UnityWebRequest.Result.Success)
            {
                Debug.Log(www.error);
            }
            else
            {
                Debug.Log("Form upload complete! Result: " + www.result);
            }
        }
    }
}
