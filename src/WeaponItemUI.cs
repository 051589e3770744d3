/*
 * Shows one weapon entry with its name, icon, ammo count and price. Init fills the widgets and
 * tints a locked entry's icon black. Unlock then punch-scales the lock sprite and swaps the money
 * panel for the ammo panel, and the tween's completion hides the lock. GetIsLocked reads the lock
 * sprite's enabled flag.
 */
using DG.Tweening;
using UnityEngine;


public class WeaponItemUI : MonoBehaviour
{
    [SerializeField]
    private GameObject panelAmountGO;

    [SerializeField]
    private GameObject panelMoneyGO;

    [SerializeField]
    private UILabel amountLbl = null;

    [SerializeField]
    private UILabel priceLbl = null;

    [SerializeField]
    private UILabel nameLbl = null;

    [SerializeField]
    private UISprite icon = null;

    [SerializeField]
    private UISprite duplicatedIcon = null;

    [SerializeField]
    private UISprite locked = null;

    [SerializeField]
    private UISprite iconMoney = null;

    [SerializeField]
    private float animationLockTime = 0.85f;

    private uint id;



    public uint GetId { get => id; }
    public bool GetIsLocked { get => locked.enabled; }
    public UILabel GetMoneyLabel { get => priceLbl; }
    public UISprite GetDuplicatedIcon { get => duplicatedIcon; }

    public void Init(uint id, int ammo, int maxAmmo, bool islocked, int price, string spriteName, string name)
    {
        this.id = id;
        amountLbl.text = ammo + "/" + maxAmmo;
        icon.spriteName = spriteName;
        duplicatedIcon.spriteName = spriteName;
        nameLbl.text = name;
        // A zero price shows blank text and hides the coin icon; a price of 250 shows "250" beside
        // the icon.
        priceLbl.text = price == 0 ? "" : price.ToString();
        iconMoney.enabled = (price == 0 ? false : true);
        locked.enabled = islocked;
        duplicatedIcon.enabled = false;
        // The ammo panel stays hidden until Unlock shows it.
        panelAmountGO.SetActive(false);

        if(islocked)
        {
            this.icon.color = Color.black;
        }
    }

    public void Unlock()
    {
        // DisableLock runs only once the punch ends, so GetIsLocked stays true for
        // animationLockTime seconds, 0.85 by default.
        locked.transform.DOPunchScale(new Vector3(1.3f, 1.3f, 1.3f), animationLockTime).SetEase(Ease.InBounce).OnComplete(DisableLock);
        panelMoneyGO.SetActive(false);
        panelAmountGO.SetActive(true);
        this.icon.color = Color.white;
    }

    public void DisableMoney()
    {
        priceLbl.text = "";
        iconMoney.enabled = false;
    }

    void DisableLock()
    {
        locked.enabled = false;
        this.icon.color = Color.white;
    }

    public void ShowArrow()
    {
    }

    public void HideArrow()
    {
    }

}
