/*
 * Shows one slot's amount text, an icon tinted by ammo-type name and a lock overlay. The enabled
 * state of the lock sprite is the lock state itself: ResetData enables it, while Unlock and Init
 * in eltadexMode disable it. GetIsLocked reads it back.
 */
using ValriRix;
using UnityEngine;

public class SlotItemUI : MonoBehaviour
{
    #region INSPECTOR
    [SerializeField]
    private UISprite icon = null;
    [SerializeField]
    private UISprite locked = null;
    [SerializeField]
    private UILabel amountLbl = null;
    #endregion

    #region PUBLIC METHODS
    /// <summary>
    /// In eltadexMode the slot is always unlocked on init. Otherwise it keeps its current lock
    /// state.
    /// </summary>
    public void Init(string amount, string iconname)
    {
        SetAmount(amount);
        SetSlotIcon(iconname);
        if (JSManager.Instance.eltadexMode)
        {
            Unlock();
        }
    }

    /// <summary>
    /// Sets the amount to "0" and turns the lock sprite back on, which relocks the slot.
    /// </summary>
    public void ResetData()
    {
        amountLbl.text = "0";
        locked.enabled = true;
    }

    public void SetAmount(string amount)
    {
        amountLbl.text = amount;
    }

    /// <summary>
    /// A null or empty name gets the same near-white tint as any unmatched name. The named types
    /// use the same colours as the HUD ammo icon.
    /// </summary>
    public void SetSlotIcon(string iconName)
    {
        if (string.IsNullOrEmpty(iconName))
        {
            icon.color = new Color(250f / 255f, 250f / 255f, 250f / 255f, 1);
            return;
        }
        if (iconName.Equals(Constants.NakedStrings.Acid))
        {
            icon.color = new Color(204f / 255f, 1f, 0, 1);
        } else if (iconName.Equals(Constants.NakedStrings.Explosive))
        {
            icon.color = new Color(1f, 0, 21.0f / 255.0f, 1);
        } else if (iconName.Equals(Constants.NakedStrings.Poison))
        {
            icon.color = new Color(11f / 255f, 159f / 255f, 0, 1);
        } else if (iconName.Equals(Constants.NakedStrings.Stun))
        {
            icon.color = new Color(1, 198f / 255f, 245f / 255f, 1);
        } else if (iconName.Equals(Constants.NakedStrings.SlowDown))
        {
            icon.color = new Color(0, 228f / 255f, 1f, 1);
        } else
        {
            icon.color = new Color(250f/255f, 250f / 255f, 250f / 255f, 1);
        }
    }

    public void Unlock()
    {
        locked.enabled = false;
    }

    /// <summary>
    /// The lock state is the lock sprite's enabled flag, with no separate field.
    /// </summary>
    public bool GetIsLocked()
    {
        return locked.enabled;
    }
    #endregion
}
