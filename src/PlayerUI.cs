/*
 * Drives one player's HUD: ammo text, grenade count, primary and secondary weapon icons, ammo-type
 * tint, key slots, health-pack count and credits. Init stores the starting values, sets the icons
 * and arrow effects, then calls Restart and ShowUI. Other methods depend on that setup, so Init
 * must run first. The ammo label is rebuilt in a reused StringBuilder as the remaining count
 * followed by maxAmmoStr or "/∞". isInfinite and maxAmmoStr are shared through SetMaxAmmo. Grenade
 * and health changes are animated with DOTween, and their labels are written only when the shrink
 * tween completes.
 */
using DG.Tweening;
using welvalin.welvalin.ui;
using System;
using System.Text;
using UnityEngine;

public class PlayerUI : MonoBehaviour
{
    #region INSPECTOR
    [HeaderAttribute("Main panel")]
    [SerializeField]
    private GameObject containerGO = null;

    [HeaderAttribute("Ammo and sprites")]
    [SerializeField]
    private UILabel ammoLbl = null;
    [SerializeField]
    private UILabel grenadesAmmoLbl = null;
    [SerializeField]
    private UISprite ammoSpriteReplacement = null;
    [SerializeField]
    private UISprite grenadeAmmoSpriteReplacement = null;
    [SerializeField]
    private UISprite weaponSpriteReplacement = null;
    [SerializeField]
    private UISprite weaponSecondarySpriteReplacement = null;
    [SerializeField]
    private UISprite leftArrowSpr = null;
    [SerializeField]
    private UISprite rightArrowSpr = null;

    [SerializeField]
    private KeysPlayerUI[] keysPlayerUis = null;
    [SerializeField]
    private UITable keysLayout = null;

    [SerializeField]
    private UILabel healthLbl = null;
    [SerializeField]
    private UISprite healthSprite = null;

    [SerializeField]
    private UILabel creditsLbl = null;
    #endregion

    #region FIELDS
    private INavigationItemEffect arrowLeftItem = null;
    private INavigationItemEffect arrowRightItem = null;
    /// <summary>
    /// Reused for every ammo label update. It is cleared with Remove and refilled instead of
    /// allocating a new string each time.
    /// </summary>
    private StringBuilder ammoString = new StringBuilder(8);
    private StringBuilder healthString = new StringBuilder(8);
    /// <summary>
    /// Suffix used when ammo is not infinite, such as "/30". SetMaxAmmo rebuilds it.
    /// </summary>
    private string maxAmmoStr = string.Empty;
    /// <summary>
    /// Stays empty until Init assigns "/∞", so an infinite suffix written before Init shows
    /// nothing.
    /// </summary>
    private string ammoInfiniteStr = string.Empty;
    private uint id = 0;
    /// <summary>
    /// These starting values are captured in Init and restored by Restart.
    /// </summary>
    private uint initialSecondaryAmmo = 0;
    private uint initialAmmo = 0;
    private uint initialMaxAmmo = 0;
    /// <summary>
    /// The grenade label shows this value once the shrink tween ends.
    /// </summary>
    private uint currentSecondaryAmmo = 0;
    private uint currentAmmo = 0;
    private uint maxAmmo = 0;
    private bool isInfinite = false;
    /// <summary>
    /// Running total changed by deltas in SetHealth and never allowed below zero.
    /// </summary>
    private int totalHealthPacks = 0;

    #endregion

    #region PROPERTIES

    public uint GetId
    {
        get
        {
            return id;
        }
    }

    #endregion

    #region AWAKE

    /// <summary>
    /// Drops references and empties the builders when the object is destroyed.
    /// </summary>
    private void OnDestroy()
    {
        creditsLbl = null;
        maxAmmoStr = null;
        healthString.Length = 0;
        healthString = null;
        ammoString.Length = 0;
        ammoString = null;
        ammoLbl = null;
        grenadesAmmoLbl = null;
        ammoSpriteReplacement = null;
        weaponSpriteReplacement = null;
        weaponSecondarySpriteReplacement = null;
        keysPlayerUis = null;
    }

    #endregion

    #region PUBLIC METHODS

    /// <summary>
    /// isInfinite starts true, so the ammo label shows "/∞" whatever maxAmmo is. This lasts until
    /// SetAmmoType or ChangeWeapon passes false.
    /// </summary>
    public void Init(uint id, uint ammo, uint maxAmmo, uint ammoSecondary, uint credits, 
        string weaponName, string secondaryWeaponName)
    {
        isInfinite = true;
        this.id = id;

        creditsLbl.text = credits.ToString();

        // ChangeAmmoType uses these arrow effects without a null check, so both sprites need an
        // INavigationItemEffect.
        arrowLeftItem = leftArrowSpr.GetComponent<INavigationItemEffect>();
        arrowRightItem = rightArrowSpr.GetComponent<INavigationItemEffect>();

        arrowLeftItem.Init();
        arrowRightItem.Init();


        initialAmmo = ammo;
        initialSecondaryAmmo = ammoSecondary;
        initialMaxAmmo = maxAmmo;

        currentSecondaryAmmo = initialSecondaryAmmo;
        currentAmmo = ammo;

        ammoInfiniteStr = "/∞";
        grenadesAmmoLbl.text = ammoSecondary.ToString();
        maxAmmoStr = "/" + maxAmmo.ToString();
        this.maxAmmo = maxAmmo;

        healthLbl.text = "0";

        weaponSpriteReplacement.spriteName = weaponName;

        // An empty name hides the secondary icon. Otherwise it gets the dimmed blue tint at 0.6
        // scale, which ChangeWeapon also uses for the icon in the background.
        if (string.IsNullOrEmpty(secondaryWeaponName))
        {
            weaponSecondarySpriteReplacement.enabled = false;
        } else
        {
            weaponSecondarySpriteReplacement.spriteName = secondaryWeaponName;
            weaponSecondarySpriteReplacement.color = new Color(5.0f / 255.0f, 91.0f / 255.0f, 210.0f / 255.0f, 200.0f / 255.0f);
            weaponSecondarySpriteReplacement.transform.localScale = new Vector3(0.6f, 0.6f, 0.6f);

            weaponSpriteReplacement.MarkAsChanged();
        }

        grenadeAmmoSpriteReplacement.spriteName = "Panel_StoreInGame_Grenade";
        ammoSpriteReplacement.spriteName = "Panel_StoreInGame_BulletIcon";

        grenadeAmmoSpriteReplacement.MarkAsChanged();
        ammoSpriteReplacement.MarkAsChanged();
        weaponSpriteReplacement.MarkAsChanged();
        weaponSecondarySpriteReplacement.MarkAsChanged();

        for (int i = 0; i < keysPlayerUis.Length; i++)
        {
            keysPlayerUis[i].Hide();
        }

        // Restart resets keys, ammo and health to the initial values just stored. ShowUI then
        // activates the container.
        Restart();
        ShowUI();
    }

    /// <summary>
    /// Reverts to the Init values. Its SetHealth(0) leaves the total at zero but still plays the
    /// health animation.
    /// </summary>
    public void Restart()
    {
        for (int i = 0; i < keysPlayerUis.Length; i++)
        {
            keysPlayerUis[i].Hide();
        }

        grenadesAmmoLbl.text = initialSecondaryAmmo.ToString();
        currentSecondaryAmmo = initialSecondaryAmmo;
        currentAmmo = initialAmmo;
        isInfinite = true;

        // initialMaxAmmo is cast to int here and back to uint inside SetAmmo, which keeps the same
        // value.
        SetAmmo(currentAmmo, (int)initialMaxAmmo);

        totalHealthPacks = 0;

        SetHealth(0);

        healthLbl.transform.localScale = Vector3.one;
        grenadesAmmoLbl.transform.localScale = Vector3.one;

        ammoSpriteReplacement.color = new Color(250f / 255f, 250f / 255f, 250f / 255f, 1);

        ammoSpriteReplacement.MarkAsChanged();
    }

    /// <summary>
    /// Shows the number in the first inactive key slot. When every slot is active the key is not
    /// shown, but the layout is still repositioned.
    /// </summary>
    public void AddKey(int number)
    {
        for (int i = 0; i < keysPlayerUis.Length; i++)
        {
            if (!keysPlayerUis[i].GetIsActive)
            {
                keysPlayerUis[i].Show(number);
                break;
            }
        }
        keysLayout.repositionNow = true;
    }

    /// <summary>
    /// Hides only the first slot whose number matches.
    /// </summary>
    public void HideKey(int number)
    {
        for (int i = 0; i < keysPlayerUis.Length; i++)
        {
            if (keysPlayerUis[i].GetKeyNumber == number)
            {
                keysPlayerUis[i].Hide();
                break;
            }
        }
        keysLayout.repositionNow = true;
    }

    /// <summary>
    /// Keeps the current infinite mode. Called without maxammo, the default -1 becomes 4294967295
    /// as a uint in the default unchecked context, and that becomes the suffix when not infinite.
    /// For example, SetAmmo(12) while infinite gives "12/∞".
    /// </summary>
    public void SetAmmo(uint ammoRemaining, int maxammo = -1)
    {
        SetMaxAmmo((uint)maxammo, isInfinite);

        ammoString.Remove(0, ammoString.Length);
        ammoString.Append(ammoRemaining.ToString());
        ammoString.Append(isInfinite ? ammoInfiniteStr : maxAmmoStr);

        currentAmmo = ammoRemaining;

        ammoLbl.text = ammoString.ToString();
    }

    /// <summary>
    /// Unlike SetAmmo, this sets the mode explicitly. SetAmmoType(5, 30, false) gives "5/30".
    /// </summary>
    public void SetAmmoType(uint ammoRemaining, uint maxammo, bool isInfinite)
    {
        this.isInfinite = isInfinite;
        SetMaxAmmo(maxammo, isInfinite);

        ammoString.Remove(0, ammoString.Length);
        ammoString.Append(ammoRemaining.ToString());
        ammoString.Append(isInfinite ? ammoInfiniteStr : maxAmmoStr);

        currentAmmo = ammoRemaining;

        ammoLbl.text = ammoString.ToString();
    }

    public void SetSecondaryAmmo(uint ammoRemaining)
    {
        // In eltadexMode the stored grenade count is not updated, so the label keeps showing the
        // old value after the animation.
        if (!ValriRix.JSManager.Instance.eltadexMode)
        {
            currentSecondaryAmmo = ammoRemaining;
        }
        // The icon gets a punch tween, and after 0.4 s the label shrinks to zero over 0.7 s.
        // OnFinishSecondaryAmmoAnimation then writes the count and restores the scale.
        grenadeAmmoSpriteReplacement.transform.DOPunchScale(new Vector3(1.2f, 1.2f, 1.0f), 0.4f, 10, 1.0f);

        grenadesAmmoLbl.transform.DOScale(0, 0.7f).SetDelay(0.4f).SetEase(Ease.InOutSine).OnComplete(OnFinishSecondaryAmmoAnimation);
    }

    /// <summary>
    /// When iconName matches the primary sprite, the primary icon comes forward: depth 3, white, y
    /// 7, full scale. The secondary icon drops back to depth 2, blue, y -15, 0.6 scale. Otherwise
    /// the secondary sprite takes iconName and comes forward, and the roles swap. The primary
    /// sprite name is only ever set in Init.
    /// </summary>
    public void ChangeWeapon(string iconName, uint maxAmmunition, bool isInfinite)
    {
        SetMaxAmmo(maxAmmunition, isInfinite);

        if (weaponSpriteReplacement.spriteName.Equals(iconName))
        {
            weaponSecondarySpriteReplacement.color = new Color(5.0f / 255.0f, 91.0f / 255.0f, 210.0f / 255.0f, 200f / 255.0f);
            weaponSecondarySpriteReplacement.transform.DOLocalMoveY(-15f, 0.2f).SetEase(Ease.Linear);
            weaponSecondarySpriteReplacement.transform.DOScale(new Vector3(0.6f, 0.6f, 0.6f), 0.2f).SetEase(Ease.Linear);
            weaponSecondarySpriteReplacement.depth = 2;

            weaponSecondarySpriteReplacement.MarkAsChanged();

            weaponSpriteReplacement.depth = 3;
            weaponSpriteReplacement.color = new Color(1f, 1f, 1f, 1f);
            weaponSpriteReplacement.transform.DOLocalMoveY(7f, 0.2f).SetEase(Ease.Linear);
            weaponSpriteReplacement.transform.DOScale(Vector3.one, 0.2f).SetEase(Ease.Linear);

            weaponSpriteReplacement.MarkAsChanged();
        } else
        {
            weaponSecondarySpriteReplacement.spriteName = iconName;
            weaponSecondarySpriteReplacement.enabled = true;
            weaponSecondarySpriteReplacement.color = new Color(1f, 1f, 1f, 1f);
            weaponSecondarySpriteReplacement.depth = 3;

            weaponSecondarySpriteReplacement.MarkAsChanged();


            weaponSecondarySpriteReplacement.transform.DOLocalMoveY(7f, 0.2f).SetEase(Ease.Linear);
            weaponSecondarySpriteReplacement.transform.DOScale(Vector3.one, 0.2f).SetEase(Ease.Linear);

            weaponSpriteReplacement.color = new Color(5.0f / 255.0f, 91.0f / 255.0f, 210.0f / 255.0f, 200.0f / 255.0f);
            weaponSpriteReplacement.transform.DOLocalMoveY(-15f, 0.2f).SetEase(Ease.Linear);
            weaponSpriteReplacement.transform.DOScale(new Vector3(0.6f, 0.6f, 0.6f), 0.2f).SetEase(Ease.Linear);

            weaponSpriteReplacement.depth = 2;

            weaponSpriteReplacement.MarkAsChanged();
        }
    }

    /// <summary>
    /// Tints the ammo icon by matching the name. Unmatched names get the near-white colour that
    /// Restart also uses. A direction of -1 plays the left arrow effect, 1 plays the right, and any
    /// other value plays neither.
    /// </summary>
    public void ChangeAmmoType(string iconName, int direction)
    {
        if (iconName.Equals(Constants.NakedStrings.Acid))
        {
            ammoSpriteReplacement.color = new Color(204f / 255f, 1f, 0, 1);
        }
        else if (iconName.Equals(Constants.NakedStrings.Explosive))
        {
            ammoSpriteReplacement.color = new Color(1f, 0, 21.0f / 255.0f, 1);
        }
        else if (iconName.Equals(Constants.NakedStrings.Poison))
        {
            ammoSpriteReplacement.color = new Color(11f / 255f, 159f / 255f, 0, 1);
        }
        else if (iconName.Equals(Constants.NakedStrings.Stun))
        {
            ammoSpriteReplacement.color = new Color(1, 198f / 255f, 245f / 255f, 1);
        }
        else if (iconName.Equals(Constants.NakedStrings.SlowDown))
        {
            ammoSpriteReplacement.color = new Color(0, 228f / 255f, 1f, 1);
        }
        else
        {
            ammoSpriteReplacement.color = new Color(250f / 255f, 250f / 255f, 250f / 255f, 1);
        }

        ammoSpriteReplacement.MarkAsChanged();

        if (direction == -1)
        {
            arrowLeftItem.DoItemEffect();
        }
        else if (direction == 1)
        {
            arrowRightItem.DoItemEffect();
        }
    }

    private void OnFinishSecondaryAmmoAnimation()
    {
        grenadesAmmoLbl.text = currentSecondaryAmmo.ToString();
        grenadesAmmoLbl.transform.localScale = Vector3.one;
    }

    /// <summary>
    /// Updates only the fields and does not touch the label. ChangeWeapon calls it without
    /// rebuilding the text, so the new suffix appears on the next SetAmmo or SetAmmoType.
    /// </summary>
    private void SetMaxAmmo(uint maxAmmunition, bool isInfinite)
    {
        this.isInfinite = isInfinite;
        maxAmmo = maxAmmunition;

        if (isInfinite)
        {
            maxAmmoStr = ammoInfiniteStr;
        } else
        {
            maxAmmoStr = "/" + maxAmmo.ToString();
        }
    }

    public void OnSetCredits(Int32 value)
    {
        creditsLbl.text = value.ToString();
    }

    /// <summary>
    /// Adds a delta rather than setting a value. For example, a total of 2 with amount -5 gives -3,
    /// which is clamped to 0. Scales are reset to one before the punch, and the label text is
    /// written only in OnFinishHealthAnimation.
    /// </summary>
    public void SetHealth(int amount)
    {
        totalHealthPacks += amount;

        if (totalHealthPacks < 0)
        {
            totalHealthPacks = 0;
        }

        healthString.Remove(0, healthString.Length);
        healthString.Append(totalHealthPacks.ToString());

        healthSprite.transform.localScale = Vector3.one;
        healthLbl.transform.localScale = Vector3.one;

        healthSprite.transform.DOPunchScale(new Vector3(1.2f, 1.2f, 1.0f), 0.4f, 10, 1.0f);

        healthLbl.transform.DOScale(0, 0.7f).SetDelay(0.4f).SetEase(Ease.InOutSine).OnComplete(OnFinishHealthAnimation);
    }

    private void OnFinishHealthAnimation()
    {
        healthLbl.text = healthString.ToString();
        healthLbl.transform.localScale = Vector3.one;
        healthSprite.transform.localScale = Vector3.one;
    }

    public void HideUI()
    {
        // Only the container is toggled, and the HUD's state is kept.
        containerGO.SetActive(false);
    }

    public void ShowUI()
    {
        containerGO.SetActive(true);
    }
    #endregion
}
