/*
 * Shows one equipped-weapon slot: ResetData hides its icon and lock, SetSlotIcon shows a named
 * sprite, and Unlock hides the lock.
 */
using UnityEngine;


public class WeaponSlotUI : MonoBehaviour
{
    [SerializeField]
    private UISprite icon = null;

    [SerializeField]
    private UISprite locked = null;


    public void ResetData()
    {
        locked.enabled = false;
        icon.enabled = false;
    }

    public void SetSlotIcon(string iconName)
    {
        this.icon.spriteName = iconName;
        this.icon.enabled = true;
        // Flags the widget so NGUI redraws the new sprite.
        this.icon.MarkAsChanged();
    }

    public void Unlock()
    {
        this.locked.enabled = false;
    }

}
