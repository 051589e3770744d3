/*
 * Runs a thanks-for-playing popup. OpenPopup sets popupActive and fires the Open animation
 * trigger, and while the popup is active the close action from the system player or player 0 fires
 * the Close trigger. Only SetOpenFalse clears popupActive, so close input keeps being read until
 * that is called.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Networking;
using Rewired;
using ValriRix;

public class ThanksForPlayingScript : MonoBehaviour
{
    [SerializeField]
    private Animator animator;

    private bool popupActive;
    public bool PopupActive
    {
        get { return popupActive; }
    }

    // Update is called once per frame
    void Update()
    {
        if (popupActive)
        {
            if (ReInput.players.GetSystemPlayer().GetButtonDown("JM_ClosePopup") || ReInput.players.GetPlayer(0).GetButtonDown("JM_ClosePopup"))
            {
                ClosePopup(false);
            }
        }
    }


    public void OpenPopup()
    {
        popupActive = true;
        animator.SetTrigger("Open");
    }

    private void ClosePopup(bool subscribed)
    {
        animator.SetTrigger("Close");
    }

    public void SetOpenFalse()
    {
        popupActive = false;
    }
}
