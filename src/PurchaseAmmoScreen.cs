/*
 * Runs an in-game ammo store screen driven by a gamepad, with a list of purchasable ammo packs and
 * a row of the player's weapon ammo slots. Init copies the store packs from the supplied
 * collection, binds them to the store widgets and reads the entity's CombatComponent to fill the
 * slot widgets. Opening the screen refreshes slots and translations, and then selects the first
 * pack and slot 1. Up/down moves through the packs and rewrites the description, left/right moves
 * between slots 1 and 2, and A runs the purchase checks. A purchase charges GameLogic, adds or
 * replaces the pack in the selected slot, plays a label tween and posts messages for currency,
 * controls, achievements and the ammo HUD.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using welvalin.welvalin;
using welvalin;
using welvalin.welvalin.game;
using System.Collections.ObjectModel;
using welvalin.welvalin.data;
using welvalin.welvalin.util;
using welvalin.welvalin.ui;
using welvalin.welvalin.audio;
using DG.Tweening;

public class PurchaseAmmoScreen : EG_ScreenGamepad
{
    /// <summary>
    /// Store widgets; item i shows and sells ammopacksForStoreTmp[i], so the navigation index
    /// doubles as the index into that list.
    /// </summary>
    [SerializeField]
    private AmmoItemUI[] ammoItems;
    [SerializeField]
    private UILabel descriptionLbl;
    [SerializeField]
    private InfoButtonsPanelUI infoPanelUI;
    /// <summary>
    /// One widget per combat slot, indexed like the CombatComponent's slots;
    /// ammopackNavigationItems holds their navigation items in the same order.
    /// </summary>
    [SerializeField]
    private SlotItemUI[] slotItemsUI;
    [SerializeField]
    private Transform pivotMoneyAnimations;
    /// <summary>
    /// Tween targets for the ammo label, indexed by currentSlotSelected - 1, so slot 1 uses entry 0
    /// and slot 2 uses entry 1.
    /// </summary>
    [SerializeField]
    private Transform[] pivotsAmmoAnimations;

    /// <summary>
    /// Easing shared by the ammo and money label tweens in AnimateAmmo.
    /// </summary>
    [SerializeField]
    private Ease easeAnimationType = Ease.Linear;

    /// <summary>
    /// Clones of the store packs, kept in the order they appear in the collection passed to Init,
    /// not in the order of the name checks.
    /// </summary>
    private List<AmmoPack> ammopacksForStoreTmp = new List<AmmoPack>();

    /// <summary>
    /// Message instances are created once and refilled with SetData before each Post.
    /// </summary>
    private EG_MessageUpdateStoreCurrencyUI messageUpdateUI = new EG_MessageUpdateStoreCurrencyUI();
    private EG_MessageDisableControlsUI messageDisableControlsUi = new EG_MessageDisableControlsUI();
    private EG_MessageUpdateAmmoHud messageUpdateAmmo = new EG_MessageUpdateAmmoHud();
    private EG_MessageUpdateAmmoTypeHud messageUpdateAmmoType = new EG_MessageUpdateAmmoTypeHud();

    [Header("Sound")]
    [SerializeField]
    private AudioFile buttonActionTrue;
    [SerializeField]
    private AudioFile buttonActionFalse;
    [SerializeField]
    private AudioFile onScreenOpenSound;

    private GameLogic gameLogic;
    private EntityController entity;
    /// <summary>
    /// Number of unlocked slots, read in Init and again in UpdateSlots; Button_A rejects every
    /// purchase while it is below 2.
    /// </summary>
    private int totalSlots;
    private CombatComponent combatComp;
    private PopupScreen popupScreen;

    private string damage = "";
    private string baseDamage = "";
    private string duration = "";
    private string seconds = "";
    private string ammoperPack = "";
    private string movement = "";
    private string shield = "";
    private string stun= "";
    private string radius = "";
    private string meters = "";
    private string effects = "";
    /// <summary>
    /// Selected slot widget; Init leaves it at 1 and the left/right handlers clamp it to the range
    /// 1..2.
    /// </summary>
    private int currentSlotSelected = 1;
    private List<AmmoPack> currentAmmopacksTmp = new List<AmmoPack>();
    private List<EG_NavigationItem> ammopackNavigationItems = new List<EG_NavigationItem>();

    /// <summary>
    /// Store index of the pack being animated, read back by AnimateLabelsCompleted when the tween
    /// ends.
    /// </summary>
    private int ammoPurchaseSelectedId;
    private Vector3 initialPositionMoney = Vector3.zero;
    private Vector3 initialPositionAmmo = Vector3.zero;
    /// <summary>
    /// Store index remembered while the overwrite popup is open; YesButton buys this pack, and -1
    /// means no overwrite is pending.
    /// </summary>
    private int indexSelectedForPurchase = -1;
    /// <summary>
    /// Label values written by Init, saved so AnimateLabelsCompleted can remove the "+"/"-" prefix
    /// by rewriting the plain numbers.
    /// </summary>
    private int originalMoneyAmount;
    private int originalAmmoAmount;

    private EG_MessageAchievementUnlocked messageAchievementUnlocked = new EG_MessageAchievementUnlocked();

    /// <summary>
    /// Passes each of the three sound assets to the core's SetId before the screen plays them.
    /// </summary>
    public override void InitDefault()
    {
        base.InitDefault();
        EG_Core.GetInstance().SetId(buttonActionFalse);
        EG_Core.GetInstance().SetId(buttonActionTrue);
        EG_Core.GetInstance().SetId(onScreenOpenSound);
    }

    /// <summary>
    /// Must run before the screen opens, because OnOpening and OnOpenFinished use combatComp, the
    /// store list and the slot navigation items that it fills.
    /// </summary>
    public void Init(GameLogic gameLogic, ReadOnlyCollection<AmmoPack> ammopacks, EntityController entity)
    {
        // Prepared once here and posted again after each successful DoPurchase.
        messageAchievementUnlocked.SetData(0, Constants.NakedStrings.PurchaseItemAchievement, Constants.NakedStrings.None);

        currentSlotSelected = 0;

        this.entity = entity;
        this.gameLogic = gameLogic;

        if (popupScreen == null)
        {
            popupScreen = EG_Core.GetInstance().GetScreen<PopupScreen>(typeof(PopupScreen).Name);
        }

        // Binds the input handlers; LEFT/RIGHT forward to the D-pad handlers, and UP/DOWN repeat
        // the D-pad logic.
        navigationGamepad.SetButtonCallbacks(new Action<bool,int>[] {  Button_DPAD_LEFT,  Button_DPAD_RIGHT, Button_DPAD_UP, Button_DPAD_DOWN
        , Button_UP, Button_DOWN, Button_LEFT, Button_RIGHT, Button_A});

        // Keeps only packs whose NameId matches one of five kinds, cloning each so that store data
        // is not shared with the source collection.
        for (int i = 0; i < ammopacks.Count; i++)
        {
            if (ammopacks[i].NameId.Equals(Constants.NakedStrings.Explosive))
            {
                ammopacksForStoreTmp.Add(ammopacks[i].Clone());
            }

            if (ammopacks[i].NameId.Equals(Constants.NakedStrings.SlowDown))
            {
                ammopacksForStoreTmp.Add(ammopacks[i].Clone());
            }

            if (ammopacks[i].NameId.Equals(Constants.NakedStrings.Acid))
            {
                ammopacksForStoreTmp.Add(ammopacks[i].Clone());
            }

            if (ammopacks[i].NameId.Equals(Constants.NakedStrings.Stun))
            {
                ammopacksForStoreTmp.Add(ammopacks[i].Clone());
            }

            if (ammopacks[i].NameId.Equals(Constants.NakedStrings.Poison))
            {
                ammopacksForStoreTmp.Add(ammopacks[i].Clone());
            }
        }
        
        // Assumes at least ammoItems.Length packs matched above; the icon sprite name is built
        // from the pack's ClassName.
        for (int i = 0; i < ammoItems.Length; i++)
        {
            string name = EG_Core.GetInstance().GetString(ammopacksForStoreTmp[i].ClassName);
            ammoItems[i].Init(ammopacksForStoreTmp[i].NumInitialBullets.ToString(), ammopacksForStoreTmp[i].Cost.ToString(), name, "Panel_StoreInGame_" + ammopacksForStoreTmp[i].ClassName + "Icon", ammopacksForStoreTmp[i].ClassName);
        }

        damage = EG_Core.GetInstance().GetString(Constants.NakedStrings.Damage);
        baseDamage = EG_Core.GetInstance().GetString(Constants.NakedStrings.BaseDamage);
        duration = EG_Core.GetInstance().GetString(Constants.NakedStrings.Duration);
        // The leading space separates the number from the unit, e.g. TimeActive 3 gives "3
        // seconds" in UpdatePackInfo.
        seconds = " " + EG_Core.GetInstance().GetString(Constants.NakedStrings.Seconds);
        ammoperPack = EG_Core.GetInstance().GetString(Constants.NakedStrings.AmmoPerPack);
        movement = EG_Core.GetInstance().GetString(Constants.NakedStrings.Movement);
        shield = EG_Core.GetInstance().GetString(Constants.NakedStrings.Shield);
        stun = EG_Core.GetInstance().GetString(Constants.NakedStrings.Stun);
        radius = EG_Core.GetInstance().GetString(Constants.NakedStrings.RadiusExplosion);
        meters = EG_Core.GetInstance().GetString(Constants.NakedStrings.Meters);
        effects = EG_Core.GetInstance().GetString(Constants.NakedStrings.Effects);

        // Scans the entity's components for the first CombatComponent and stops at the break once
        // one is handled.
        for (int i = 0; i < entity.GetIComponents.Count; i++)
        {
            CombatComponent comp = entity.GetIComponents[i] as CombatComponent;
            if (comp != null)
            {
                combatComp = comp;

                // UnlockSlot runs before GetTotalSlots, so in eltadexMode the slot count read
                // below already includes its effect.
                if (ValriRix.JSManager.Instance.eltadexMode)
                {
                    combatComp.UnlockSlot();
                }

                totalSlots = combatComp.GetTotalSlots();

                for (int j = 0;j < slotItemsUI.Length; j++)
                {
                    // Slots below totalSlots are unlocked and filled; the rest keep their locked
                    // state, which CheckPurchase tests.
                    if (totalSlots > j)
                    {
                        AmmoPack ammopack = combatComp.GetAmmopack(j);
                        // An empty slot shows 0 over the first store pack's TotalMaxAmmo, e.g.
                        // "0/120" if that pack's TotalMaxAmmo is 120.
                        string ammoStr = ammopack != null ? ammopack.MaxAmmo + "/" + ammopack.TotalMaxAmmo : "0/" + ammopacksForStoreTmp[0].TotalMaxAmmo;
                        slotItemsUI[j].Unlock();
                        slotItemsUI[j].Init(ammoStr, combatComp.GetAmmopackName(j));
                        currentAmmopacksTmp.Add(combatComp.GetAmmopack(j));
                    }
                    else
                    {
                        // Locked slots get the same "0/…" text with the icon name "Degradado".
                        slotItemsUI[j].Init("0/" + ammopacksForStoreTmp[0].TotalMaxAmmo, "Degradado");
                    }

                    // Navigation items are collected for every slot, locked or not, so their
                    // indices match slotItemsUI.
                    ammopackNavigationItems.Add(slotItemsUI[j].GetComponent<EG_NavigationItem>());
                }

                break;
            }
        }

        for (int i = 0; i < ammopackNavigationItems.Count; i++)
        {
            ammopackNavigationItems[i].Init();
        }
        // Slot 0 is skipped as a target: selection starts at 1 and the D-pad keeps it at 1 or 2.
        currentSlotSelected = 1;
    }

    public override void Destroy()
    {
        ammopacksForStoreTmp.Clear();
        base.Destroy();
    }

    /// <summary>
    /// Clears the per-session state and nulls combatComp, so Init must run again before this screen
    /// is reopened.
    /// </summary>
    public override void DisableScreen()
    {
        for (int i = 0; i < slotItemsUI.Length; i++)
        {
            slotItemsUI[i].ResetData();
        }

        ammopacksForStoreTmp.Clear();
        ammopackNavigationItems.Clear();
        combatComp = null;
        base.DisableScreen();
    }

    /// <summary>
    /// Clears both the store selection and every slot highlight before OnOpenFinished sets the
    /// defaults.
    /// </summary>
    protected override void OnOpening()
    {
        base.OnOpening();
        navigation.DeselectAllItems();

        for (int i = 0; i < ammopackNavigationItems.Count; i++)
        {
            ammopackNavigationItems[i].UnSelectItem();
        }

        // UpdateSlots re-reads the slot count and ammo so changes made since Init show up;
        // UpdateTranslations picks up the current language.
        UpdateSlots();
        UpdateTranslations();

        EG_Core.GetInstance().PlaySound(onScreenOpenSound, onScreenOpenSound.GetVolume());
    }

    /// <summary>
    /// Repeats the string lookup from Init on every opening, so labels built later by
    /// UpdatePackInfo use the current language.
    /// </summary>
    private void UpdateTranslations()
    {
        damage = EG_Core.GetInstance().GetString(Constants.NakedStrings.Damage);
        baseDamage = EG_Core.GetInstance().GetString(Constants.NakedStrings.BaseDamage);
        duration = EG_Core.GetInstance().GetString(Constants.NakedStrings.Duration);
        seconds = " " + EG_Core.GetInstance().GetString(Constants.NakedStrings.Seconds);
        ammoperPack = EG_Core.GetInstance().GetString(Constants.NakedStrings.AmmoPerPack);
        movement = EG_Core.GetInstance().GetString(Constants.NakedStrings.Movement);
        shield = EG_Core.GetInstance().GetString(Constants.NakedStrings.Shield);
        stun = EG_Core.GetInstance().GetString(Constants.NakedStrings.Stun);
        radius = EG_Core.GetInstance().GetString(Constants.NakedStrings.RadiusExplosion);
        meters = EG_Core.GetInstance().GetString(Constants.NakedStrings.Meters);
        effects = EG_Core.GetInstance().GetString(Constants.NakedStrings.Effects);
    }

    /// <summary>
    /// Default selection: the first store pack and slot 1, with slot 2 explicitly unhighlighted;
    /// UpdatePackInfo(0) matches the pack that SelectFirstItem highlights.
    /// </summary>
    protected override void OnOpenFinished()
    {
        base.OnOpenFinished();
        infoPanelUI.Refresh();
        navigation.SelectFirstItem();
        ammopackNavigationItems[2].UnSelectItem();
        ammopackNavigationItems[1].SelectItem();
        UpdatePackInfo(0);
        EnableControls();
    }

    /// <summary>
    /// Set only by DoPurchase and cleared when closing finishes; it decides whether OnClosening
    /// posts an ammo HUD update.
    /// </summary>
    private bool havePurchased = false;

    protected override void OnCloseFinished()
    {
        base.OnCloseFinished();
        havePurchased = false;
        DisableControls();
    }

    /// <summary>
    /// Skips the HUD message when nothing was bought during this session.
    /// </summary>
    protected override void OnClosening()
    {
        base.OnClosening();
        if (havePurchased == false)
        {
            return;
        }

        // Posts the current weapon's ammo and maximum so the HUD reflects ammo added while the
        // store was open.
        int maxAmmoInWeapon = combatComp.GetCurrentAmmoFromWeapon();
        messageUpdateAmmo.SetData(entity.IGetId, (uint)maxAmmoInWeapon, combatComp.GetMaxAmmoAmountFromWeapon(), (uint)combatComp.GetCurrentWeaponId);
        EG_MessagesController<EG_MessageUpdateAmmoHud>.Post((int)GameEnums.MessageTypes.UpdateAmmoUI, messageUpdateAmmo);
    }

    /// <summary>
    /// Only press events act; releases return at once in this and every handler below.
    /// </summary>
    protected override void Button_A(bool ispressed, int controllerId)
    {
        if (ispressed == false)
        {
            return;
        }

        // With fewer than 2 unlocked slots neither selectable slot (1 or 2) is open, so the press
        // only plays the reject sound.
        if (totalSlots < 2)
        {
            EG_Core.GetInstance().PlaySound(buttonActionFalse, buttonActionFalse.GetVolume());
            return;
        }

        // The store navigation index is the store pack index passed on to CheckPurchase.
        int index = navigation.GetIndex();
        CheckPurchase(index);
    }

    /// <summary>
    /// Moves the slot highlight one step left, clamped at 1; e.g. pressing left at slot 1
    /// unhighlights and rehighlights slot 1.
    /// </summary>
    protected override void Button_DPAD_LEFT(bool ispressed, int controllerId)
    {
        if (ispressed == false)
        {
            return;
        }

        ammopackNavigationItems[currentSlotSelected].UnSelectItem();
        currentSlotSelected--;

        if (currentSlotSelected < 1)
        {
            currentSlotSelected = 1;
        }

        ammopackNavigationItems[currentSlotSelected].SelectItem();
    }

    /// <summary>
    /// Moves the slot highlight one step right, clamped at 2; the locked state is checked only at
    /// purchase time.
    /// </summary>
    protected override void Button_DPAD_RIGHT(bool ispressed, int controllerId)
    {
        if (ispressed == false)
        {
            return;
        }

        ammopackNavigationItems[currentSlotSelected].UnSelectItem();
        currentSlotSelected++;

        if (currentSlotSelected >= 2)
        {
            currentSlotSelected = 2;
        }

        ammopackNavigationItems[currentSlotSelected].SelectItem();
    }

    /// <summary>
    /// Shoulder or stick input reuses the D-pad logic so both inputs behave the same.
    /// </summary>
    protected override void Button_LEFT(bool ispressed, int controllerId)
    {
        Button_DPAD_LEFT(ispressed, controllerId);
    }

    protected override void Button_RIGHT(bool ispressed, int controllerId)
    {
        Button_DPAD_RIGHT(ispressed, controllerId);
    }

    /// <summary>
    /// After each move the description is rebuilt for the pack now selected.
    /// </summary>
    protected override void Button_DPAD_UP(bool ispressed, int controllerId)
    {
        if (ispressed == false)
        {
            return;
        }

        navigation.Navigate(EG_Navigation.Buttons.UP);
        UpdatePackInfo(navigation.GetIndex());
    }

    protected override void Button_DPAD_DOWN(bool ispressed, int controllerId)
    {
        if (ispressed == false)
        {
            return;
        }

        navigation.Navigate(EG_Navigation.Buttons.DOWN);
        UpdatePackInfo(navigation.GetIndex());
    }

    protected override void Button_UP(bool ispressed, int controllerId)
    {
        if (ispressed == false)
        {
            return;
        }

        navigation.Navigate(EG_Navigation.Buttons.UP);
        UpdatePackInfo(navigation.GetIndex());
    }

    protected override void Button_DOWN(bool ispressed, int controllerId)
    {
        if (ispressed == false)
        {
            return;
        }

        navigation.Navigate(EG_Navigation.Buttons.DOWN);
        UpdatePackInfo(navigation.GetIndex());
    }

   

    #region SLOTS
    /// <summary>
    /// Refreshes only the unlocked slots; unlike Init it does not touch navigation items or locked
    /// slots.
    /// </summary>
    private void UpdateSlots()
    {
        totalSlots = combatComp.GetTotalSlots();
        for (int j = 0; j < slotItemsUI.Length; j++)
        {
            if (totalSlots > j)
            {
                AmmoPack ammopack = combatComp.GetAmmopack(j);
                string ammoStr = ammopack != null ? ammopack.MaxAmmo + "/" + ammopack.TotalMaxAmmo : "0/" + ammopacksForStoreTmp[0].TotalMaxAmmo;
                slotItemsUI[j].Unlock();
                slotItemsUI[j].Init(ammoStr, combatComp.GetAmmopackName(j));
            }
        }
    }

    /// <summary>
    /// Builds the description for store pack index: localized text, base damage, an effects list
    /// with only the lines that apply, then ammo per pack.
    /// </summary>
    private void UpdatePackInfo(int index)
    {
        // A duration line appears only for TimeActive of 2 or more; e.g. 1 gives no line and 5
        // gives "Duration: 5 seconds".
        string duration = ammopacksForStoreTmp[index].Data.Modifier.GetData.TimeActive == 0 || ammopacksForStoreTmp[index].Data.Modifier.GetData.TimeActive < 2 ? "" : this.duration + ": " + ammopacksForStoreTmp[index].Data.Modifier.GetData.TimeActive + seconds;
        // Health modifiers show their absolute value, so a Value of -15 reads "Damage: 15".
        string damage = ammopacksForStoreTmp[index].Data.Modifier.GetData.AttrType == GameEnums.AttributeType.HealthAttr ? this.damage +": "+ Mathf.Abs(ammopacksForStoreTmp[index].Data.Modifier.GetData.Value) : "";
        // Movement and shield values are shown as percentages, e.g. a Value of -30 reads
        // "Movement: -30%".
        string movement = ammopacksForStoreTmp[index].Data.Modifier.GetData.AttrType == GameEnums.AttributeType.MovementSpeedAttr ? this.movement+ ": "+ ammopacksForStoreTmp[index].Data.Modifier.GetData.Value + "%" : "";
        string shield = ammopacksForStoreTmp[index].Data.Modifier.GetData.AttrType == GameEnums.AttributeType.ShieldAttr ? this.shield +": "+ ammopacksForStoreTmp[index].Data.Modifier.GetData.Value + "%" : "";
        // The radius line appears only when RadiusCollision is above 0, followed by the localized
        // meters unit.
        string radius = ammopacksForStoreTmp[index].Data.RadiusCollision > 0 ? this.radius +": "+ ammopacksForStoreTmp[index].Data.RadiusCollision + " " + meters : "";
        string stun = ammopacksForStoreTmp[index].Data.Modifier.GetModifierEffect is StunModifierEffect ? this.stun : "";
        // A stun effect replaces the movement line, so a stun pack lists "Stun" rather than its
        // speed change.
        if (string.IsNullOrEmpty(stun) == false)
        {
            movement = "";
        }

        // The description key is the pack's ClassName with the Description suffix; the base damage
        // is shown as an absolute value.
        string finalText = EG_Core.GetInstance().GetString(ammopacksForStoreTmp[index].ClassName + Constants.NakedStrings.Description) + "\n\n" + baseDamage +": "+ Mathf.Abs(ammopacksForStoreTmp[index].Data.Damage) + "\n\n" + effects + ": ";
        if (string.IsNullOrEmpty(duration) == false)
        {
            finalText += "\n" + duration;
        }

        if (string.IsNullOrEmpty(damage) == false)
        {
            finalText += "\n" + damage;
        }

        if (string.IsNullOrEmpty(movement) == false)
        {
            finalText += "\n" + movement;
        }

        if (string.IsNullOrEmpty(shield) == false)
        {
            finalText += "\n" + shield;
        }

        if (string.IsNullOrEmpty(radius) == false)
        {
            finalText += "\n" + radius;
        }

        if (string.IsNullOrEmpty(stun) == false)
        {
            finalText += "\n" + stun;
        }

        // Ammo per pack shows MaxAmmo, while the store widget label shows NumInitialBullets from
        // Init.
        finalText += "\n\n" + ammoperPack + ": " + ammopacksForStoreTmp[index].MaxAmmo;
        descriptionLbl.text = finalText;
    }


    #endregion

    #region CONTROL BUY
    /// <summary>
    /// Purchase flow: reject a locked slot or unaffordable cost; otherwise allow it if the slot has
    /// no first pack yet or can take more ammo, then either ask to overwrite or buy at once.
    /// </summary>
    private void CheckPurchase(int index)
    {
        if (slotItemsUI[currentSlotSelected].GetIsLocked())
        {
            EG_Core.GetInstance().PlaySound(buttonActionFalse, buttonActionFalse.GetVolume());
            return;
        }

        if (gameLogic.CheckIfCanBuy(ammopacksForStoreTmp[index].Cost))
        {
            // A slot that has not received its first pack skips the CheckIfCanAddMoreAmmo test.
            if (combatComp.CheckFirstAmmoPackAdded(currentSlotSelected) == false)
            {
                // Controls are disabled before buying; they come back when the label tween ends or
                // when the popup's No is chosen.
                DisableControls();
                messageDisableControlsUi.SetData(0, false);
                EG_MessagesController<EG_MessageDisableControlsUI>.Post((int)GameEnums.MessageTypes.DisableControlsUI, messageDisableControlsUi);
                // When the overwrite popup opens, the purchase waits for YesButton and no money is
                // taken here.
                if (DoOverwritePurchase(index) == false)
                {
                    DoPurchase(index);
                }
                return;
            }

            if (combatComp.CheckIfCanAddMoreAmmo(currentSlotSelected))
            {
                DisableControls();
                messageDisableControlsUi.SetData(0, false);
                EG_MessagesController<EG_MessageDisableControlsUI>.Post((int)GameEnums.MessageTypes.DisableControlsUI, messageDisableControlsUi);
                if (DoOverwritePurchase(index) == false)
                {
                    DoPurchase(index);
                }
            }
            else
            {
                EG_Core.GetInstance().PlaySound(buttonActionFalse, buttonActionFalse.GetVolume());
            }
        }
        else
        {
            EG_Core.GetInstance().PlaySound(buttonActionFalse, buttonActionFalse.GetVolume());
        }
    }

    /// <summary>
    /// Asks for confirmation only when the slot holds a pack of another class that still has
    /// MaxBulletsPerClip above 0; same-class packs and empty slots buy directly.
    /// </summary>
    private bool DoOverwritePurchase(int index)
    {
        AmmoPack ammopack = combatComp.GetAmmopack(currentSlotSelected);
        if(ammopack != null && !ammopacksForStoreTmp[index].ClassName.Equals(ammopack.ClassName) && ammopack.MaxBulletsPerClip > 0)
        { 
            DisableControls();
            indexSelectedForPurchase = index;
            // YesButton and NoButton are handed to the popup as its close actions; the popup waits
            // 0.5 seconds as its delay.
            ShowPopupScreen(EG_Core.GetInstance().GetGamepad().GetFirstActiveControllerId(), EG_Core.GetInstance().GetString(Constants.NakedStrings.Warning),
                EG_Core.GetInstance().GetString(Constants.NakedStrings.OverwriteAmmoPack), .5f, null, new Action[] { YesButton, NoButton });
            return true;
        }
        // Resets the pending index so a later YesButton cannot reuse an earlier choice.
        indexSelectedForPurchase = -1;
        return false;
    }
    /// <summary>
    /// Charges the cost, starts the label tween and adds the pack to the selected slot; the HUD
    /// update waits for OnClosening.
    /// </summary>
    private void DoPurchase(int index)
    {
        havePurchased = true;
        gameLogic.Buy(ammopacksForStoreTmp[index].Cost);
        AnimateAmmo(index);
        combatComp.AddAmmoPack(ammopacksForStoreTmp[index], currentSlotSelected);
        EG_Core.GetInstance().PlaySound(buttonActionTrue, buttonActionTrue.GetVolume());
        // The achievement message prepared in Init is posted on every direct purchase.
        EG_MessagesController<EG_MessageAchievementUnlocked>.Post((int)GameEnums.MessageTypes.AchievementUnlock, messageAchievementUnlocked);
    }

    /// <summary>
    /// Disables other UI controls via message, then initializes, configures and opens the shared
    /// popup for the given controller.
    /// </summary>
    private void ShowPopupScreen(int characterIdForGamepad, string aTitle, string aMessage, float delay, UISprite icon, Action[] onpopupClosed)
    {
        messageDisableControlsUi.SetData(0, false);
        EG_MessagesController<EG_MessageDisableControlsUI>.Post((int)GameEnums.MessageTypes.DisableControlsUI, messageDisableControlsUi);
        popupScreen.Init(true, characterIdForGamepad);
        popupScreen.Configure(characterIdForGamepad, aTitle, aMessage, icon, delay, true, onpopupClosed);
        popupScreen.OpenScreen(null);
    }

    /// <summary>
    /// Confirms the overwrite: pays for the remembered pack, replaces the slot's pack and posts the
    /// new ammo type to the HUD at once.
    /// </summary>
    private void YesButton()
    {
        gameLogic.Buy(ammopacksForStoreTmp[indexSelectedForPurchase].Cost);
        AnimateAmmo(indexSelectedForPurchase);
        combatComp.ReplaceAmmoPack(ammopacksForStoreTmp[indexSelectedForPurchase], currentSlotSelected);
        // Read after ReplaceAmmoPack so the HUD gets the values of the replaced pack.
        int currentAmmoFromSelectedWeapon = combatComp.GetCurrentAmmoFromWeapon();

        messageUpdateAmmoType.SetData(entity.IGetId, (uint)currentAmmoFromSelectedWeapon, (uint)combatComp.GetMaxAmmoAmountFromWeapon(), combatComp.GetAmmopackName(), 
            combatComp.GetAmmoIsInfinite(), 0);
        EG_MessagesController<EG_MessageUpdateAmmoTypeHud>.Post((int)GameEnums.MessageTypes.UpdateAmmoTypeUI, messageUpdateAmmoType);
    }

    /// <summary>
    /// Declining leaves money and slot untouched and re-enables the controls that CheckPurchase
    /// disabled.
    /// </summary>
    private void NoButton()
    {
        EnableControls();
        messageDisableControlsUi.SetData(0, true);
        EG_MessagesController<EG_MessageDisableControlsUI>.Post((int)GameEnums.MessageTypes.DisableControlsUI, messageDisableControlsUi);
    }
    #endregion

    #region ANIMATIONS
    /// <summary>
    /// Turns the bought pack's ammo and cost labels into "+"/"-" tags and moves them toward the
    /// slot and the money pivots.
    /// </summary>
    private void AnimateAmmo(int index)
    {
        ammoPurchaseSelectedId = index;

        // Start positions are saved so AnimateLabelsCompleted can put the labels back after the
        // move.
        initialPositionMoney = ammoItems[index].GetMoneyLabel.cachedTransform.position;
        initialPositionAmmo = ammoItems[index].GetAmmoLabel.cachedTransform.position;

        originalAmmoAmount = ammopacksForStoreTmp[index].NumInitialBullets;
        originalMoneyAmount = ammopacksForStoreTmp[index].Cost;

        ammoItems[ammoPurchaseSelectedId].GetAmmoLabel.text = "+" + ammoItems[ammoPurchaseSelectedId].GetAmmoLabel.text;
        ammoItems[ammoPurchaseSelectedId].GetAmmoLabel.color = Color.green;
        // The 0.35 s ammo tween carries the completion callback; the 0.3 s money tween ends first
        // and has none.
        ammoItems[ammoPurchaseSelectedId].GetAmmoLabel.transform.DOMove(pivotsAmmoAnimations[currentSlotSelected - 1].transform.position, .35f, false).SetEase(easeAnimationType).OnComplete(AnimateLabelsCompleted);

        ammoItems[ammoPurchaseSelectedId].GetMoneyLabel.text = "-" + ammoItems[ammoPurchaseSelectedId].GetMoneyLabel.text;
        ammoItems[ammoPurchaseSelectedId].GetMoneyLabel.color = Color.red;
        ammoItems[ammoPurchaseSelectedId].GetMoneyLabel.transform.DOMove(pivotMoneyAnimations.transform.position, .3f, false).SetEase(easeAnimationType);
    }

    /// <summary>
    /// Runs when the ammo tween ends: updates currency and the slot widget, restores both labels
    /// and re-enables controls.
    /// </summary>
    private void AnimateLabelsCompleted()
    {
        messageUpdateUI.SetData(0, ammopacksForStoreTmp[ammoPurchaseSelectedId].Cost);
        EG_MessagesController<EG_MessageUpdateStoreCurrencyUI>.Post((int)GameEnums.MessageTypes.UpdateCoinsUI, messageUpdateUI);

        // The slot icon and amount change only now, so the slot updates as the label arrives.
        slotItemsUI[currentSlotSelected].SetSlotIcon(ammopacksForStoreTmp[ammoPurchaseSelectedId].ClassName);

        // The amount is read from the slot after the add or replace, over the store pack's
        // TotalMaxAmmo, e.g. "60/120".
        int ammoSelected = combatComp.GetMaxAmmoAmountFromWeaponInSlot(currentSlotSelected);
        slotItemsUI[currentSlotSelected].SetAmount(ammoSelected + "/" + ammopacksForStoreTmp[ammoPurchaseSelectedId].TotalMaxAmmo);

        // Rewriting the saved numbers removes the "+"/"-" prefix added in AnimateAmmo.
        ammoItems[ammoPurchaseSelectedId].GetAmmoLabel.text = originalAmmoAmount.ToString();
        ammoItems[ammoPurchaseSelectedId].GetMoneyLabel.text = originalMoneyAmount.ToString();
        ammoItems[ammoPurchaseSelectedId].GetAmmoLabel.color = Color.white;
        ammoItems[ammoPurchaseSelectedId].GetMoneyLabel.color = Color.white;

        ammoItems[ammoPurchaseSelectedId].GetAmmoLabel.cachedTransform.position = initialPositionAmmo;
        ammoItems[ammoPurchaseSelectedId].GetMoneyLabel.cachedTransform.position = initialPositionMoney;

        // Re-enabling here ends the input lock begun in CheckPurchase for both direct and
        // confirmed purchases.
        AnimateLabelsBackCompleted();
    }

    /// <summary>
    /// Re-enables this screen's controls and tells other UI, via the message, that controls are
    /// enabled again.
    /// </summary>
    private void AnimateLabelsBackCompleted()
    {
        EnableControls();
        messageDisableControlsUi.SetData(0, true);
        EG_MessagesController<EG_MessageDisableControlsUI>.Post((int)GameEnums.MessageTypes.DisableControlsUI, messageDisableControlsUi);
    }
    #endregion
}
