/*
 * Shows a username label and toggles a switch-user object and a button image on the same panel.
 */
using welvalin.welvalin.util;
using UnityEngine;

public class UsernameUI : MonoBehaviour
{
    [SerializeField] GameObject swithUserGO;
    [SerializeField] GameObject buttonImgGO;
    [SerializeField] UILabel usernameLbl;

    public void UpdateUsername(string name)
    {
        usernameLbl.text = name;
    }

    public void HideSwitchUserGO()
    {
        swithUserGO.SetActive(false);
    }

    public void ShowSwitchUserGO()
    {
        swithUserGO.SetActive(true);
    }

    /// <summary>
    /// Only hides the image; no method here shows it again.
    /// </summary>
    public void HideImage () {
        buttonImgGO.SetActive(false);
    }
}
