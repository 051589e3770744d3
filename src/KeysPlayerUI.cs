/*
 * Shows one key slot. Show stores the number and activates the object; Hide sets keyNumber back to
 * -1 and deactivates the object.
 */
using UnityEngine;

public class KeysPlayerUI : MonoBehaviour
{
    [ SerializeField ]
    private GameObject go;
    [ SerializeField ]
    private UILabel label;
    private int keyNumber = -1;
    public int GetKeyNumber { get{ return keyNumber; } }
    public bool GetIsActive { get{ return go.activeInHierarchy; } }
    public void Show( int number )
    {
        keyNumber = number;
        // The value 999 is shown as "||" instead of as digits.
        label.text = number != 999 ? number.ToString() : "||";
        go.SetActive( true );
    }
    public void Hide()
    {
        keyNumber = -1;
        go.SetActive( false );
    }
}
