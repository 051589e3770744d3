/*
 * Fills a name label, shown in upper case, and an optional description label.
 */
using welvalin.welvalin.util;
using UnityEngine;

public class CharacterUIPanelElement : MonoBehaviour
{
    [SerializeField] UILabel nameLbl = null;
    [SerializeField] UILabel descriptionLbl = null;
    
    public void Init (string name, string description) 
    {
        nameLbl.text = name.ToUpper ();
        // The description label may be left unassigned in the inspector, so its text is only
        // written when one is present.
        if (descriptionLbl != null) descriptionLbl.text = description;
    }

}
