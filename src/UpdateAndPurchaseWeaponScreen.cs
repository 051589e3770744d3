/*
 * Runs an in-game store screen where the player buys locked weapons, equips one as the secondary
 * weapon and buys stat upgrades for the selected weapon. Init must run before the screen opens: it
 * finds the entity's CombatComponent, replays saved upgrades onto the live main and secondary
 * weapons, and fills the four-slot weapons array with the main weapon plus upgraded clones of the
 * Plasma, Shotgun and HeavyPlasma data. Left and right switch the shared navigation between the
 * weapon list and the stat list, and up and down change the selection inside the current list.
 * Purchases, equips and upgrades run DOTween animation chains with controls disabled, and the last
 * callback in each chain turns controls back on. Equip and upgrade results reach the
 * CombatComponent only in OnClosening, and OnCloseFinished saves the user data only when something
 * changed.
 */
using System;
using UnityEngine;
using welvalin;
using welvalin.welvalin.util;
using welvalin.welvalin.audio;
using welvalin.welvalin.ui;
using welvalin.welvalin.game;
using welvalin.welvalin.data;
using DG.Tweening;

public class UpdateAndPurchaseWeaponScreen : EG_ScreenGamepad
{
	#region Data

	/// <summary>
	/// Navigation items for the weapon list; Init and Button_DPAD_LEFT load them into navigation in
	/// this order, so an item's position is used as its index into weapons and weaponsUI.
	/// </summary>
	[SerializeField] private EG_NavigationItem[] weaponsNavigation;
	/// <summary>
	/// Navigation items for the stat list; Button_DPAD_RIGHT loads them, and the navigation index
	/// is then used as an index into statsUI.
	/// </summary>
	[SerializeField] private EG_NavigationItem[] statsNavigation;
	[SerializeField] private UILabel buttonUpdateLbl;		
	[SerializeField] private UILabel buttonUpdateEquipLbl;
	[SerializeField] private UILabel weaponSelectedDescriptionLbl;
	[SerializeField] private UILabel statSelectedLbl;
	[SerializeField] private UISprite weaponSelectedSpr;
	[SerializeField] private Ease easeAnimationType = Ease.Linear;
	[SerializeField] private InfoButtonsPanelUI infoPanelUI;
	[SerializeField] private WeaponItemUI[] weaponsUI;
	[SerializeField] private StatUIElement[] statsUI;
	/// <summary>
	/// Equipped-slot widgets. Slot 0 shows the main weapon, and slot 1 shows the secondary weapon
	/// and is the target of the equip animation.
	/// </summary>
	[SerializeField] private WeaponSlotUI[] weaponSlotUis;
	[SerializeField] private GameObject panelWeaponsGO;
    [SerializeField] private GameObject panelForAnimationsGO;
	[SerializeField] private Transform pivotMoneyAnimations;

	[Header("Audio")]
	[SerializeField] private AudioFile buttonActionTrue;
	[SerializeField] private AudioFile buttonActionFalse;
	[SerializeField] private AudioFile onScreenOpenSound;
	[SerializeField] private AudioFile equipWeaponSound;
	[SerializeField] private AudioFile purchaseWeaponSound;
	[SerializeField] private AudioFile updateWeaponSound;

	/// <summary>
	/// The message objects are created once and reused. Each post first calls SetData on the same
	/// instance with fresh values.
	/// </summary>
	private EG_MessageUpdateStoreCurrencyUI messageUpdateUI = new EG_MessageUpdateStoreCurrencyUI();
	private EG_MessageDisableControlsUI messageDisableControlsUi = new EG_MessageDisableControlsUI();
	private EG_MessageChangeWeaponUI messageChangeWeaponUi = new EG_MessageChangeWeaponUI();
	private EG_MessageUpdateAmmoHud messageUpdateAmmo = new EG_MessageUpdateAmmoHud();
			
	/// <summary>
	/// Set by any equip, purchase or upgrade. OnCloseFinished saves the user data only when it is
	/// true.
	/// </summary>
	private bool dataWasUpdated = false;

	private GameLogic gameLogic;
	private BaseWeapon currentWeapon = null;
	private BaseWeapon secondaryWeapon = null;
	/// <summary>
	/// Slot 0 holds the live main weapon taken from the CombatComponent, not a copy. Slots 1 to 3
	/// hold clones filled by FillInWeapon in the order the weapon data is found.
	/// </summary>
	private BaseWeapon[] weapons = new BaseWeapon[4];
	private CombatComponent combatComp;

	/// <summary>
	/// Index of the highlighted weapon on the weapon list. The stat-list handlers also read it to
	/// learn which weapon is being upgraded or whether it is locked.
	/// </summary>
	private int lastWeaponSelectedId = 0;
	/// <summary>
	/// Slot index of the weapon currently in the secondary slot. It is -1 when none of the filled
	/// slots matches the equipped secondary weapon.
	/// </summary>
	private int lastWeaponEquippedId = -1;
	private Vector3 initialPositionWeapon = Vector3.zero;
	/// <summary>
	/// These two flags are read only in OnClosening, to decide whether the combat component's
	/// secondary weapon must be replaced.
	/// </summary>
	private bool weaponWasEquipped = false;
	private bool secondaryWeaponWasModified = false;
	/// <summary>
	/// Weapon slot being bought. It is kept in a field because the purchase animation callbacks
	/// take no arguments.
	/// </summary>
	private int weaponPurchaseSelectedId = 0;

	private EntityController entityController;

	/// <summary>
	/// 0 means navigation holds the weapon list and 1 means it holds the stat list. No other value
	/// is kept: the left and right handlers clamp it to that range.
	/// </summary>
	private int currentNavigationListId = 0;
	private EG_MessageAchievementUnlocked messageAchievementUnlocked = new EG_MessageAchievementUnlocked();

	private Vector3 equippedWeaponInitialPosition = Vector3.zero;

	private int lastStatSelectedId = 0;
	private Vector3 statMoneyInitialPosition = Vector3.zero;
	/// <summary>
	/// These three fields carry state from AnimateStatMoney to its completion callback: the
	/// upgraded stat, the cost label's start position and the cost text to restore.
	/// </summary>
	private int originalStatCostAmount = 0;

	#endregion
	/// <summary>
	/// Passes each of the six audio files to EG_Core.SetId at default initialisation, before the
	/// screen plays any of them through PlaySound.
	/// </summary>
	public override void InitDefault()
	{
		base.InitDefault();

		EG_Core.GetInstance().SetId(this.buttonActionFalse);
		EG_Core.GetInstance().SetId(this.buttonActionTrue);
		EG_Core.GetInstance().SetId(this.onScreenOpenSound);
		EG_Core.GetInstance().SetId(this.equipWeaponSound);
		EG_Core.GetInstance().SetId(this.purchaseWeaponSound);
		EG_Core.GetInstance().SetId(this.updateWeaponSound);
	}

	public void Init(GameLogic gamelogic, EntityController entity)
	{
		// The achievement message is configured once here and then posted unchanged on every stat
		// upgrade in IncreaseAttribute.
		this.messageAchievementUnlocked.SetData((uint)(0), Constants.NakedStrings.PurchaseItemAchievement, Constants.NakedStrings.None, false);

		this.entityController = entity;

		this.lastWeaponSelectedId = 0;
		this.gameLogic = gamelogic;
		
		// The callback order in this array follows the button order the gamepad navigation
		// expects. Left/right/up/down simply forward to their DPAD versions.
		this.navigationGamepad.SetButtonCallbacks(new Action<bool, int>[]{ Button_DPAD_RIGHT, Button_DPAD_LEFT, Button_DPAD_UP, Button_DPAD_DOWN,Button_LEFT, Button_RIGHT, Button_UP, Button_DOWN,
			Button_A, Button_X});
		this.dataWasUpdated = false;
		this.secondaryWeaponWasModified = false;
		this.weaponWasEquipped = false;

		// Clears whatever list was loaded last, so the screen always starts on the weapon list
		// with navigation id 0.
		this.navigation.DeselectAllItems();
		this.navigation.RemoveAllItems();

		for(int i = 0; i < this.weaponsNavigation.Length; i++)
		{
			this.navigation.AddItem(this.weaponsNavigation[i]);
		}

		this.currentNavigationListId = 0;

		// Keeps the first CombatComponent among the entity's components. FillInMainWeapons reads
		// from it straight away, so the entity is expected to have one.
		for(int i = 0; i < entity.GetIComponents.Count; i++)
		{
			CombatComponent com = entity.GetIComponents[i] as CombatComponent;
			if(com != null)
			{
				this.combatComp = com;
				break;
			}
		}

		// Must run before the slot-0 setup and before FillInWeapon, because it sets currentWeapon
		// and secondaryWeapon, and FillInWeapon compares each store weapon against
		// secondaryWeapon.
		FillInMainWeapons();

		this.weapons[0] = this.currentWeapon;
		// The main weapon is never locked and costs nothing, so its UI row is built with locked
		// false and cost 0.
		this.weaponsUI[0].Init(0u, this.currentWeapon.WeaponStats.MaxBullets, this.currentWeapon.WeaponStats.MaxBullets, false, 0,
			"Panel_" + currentWeapon.WeaponName + "Icon", EG_Core.GetInstance().GetString(currentWeapon.WeaponName));
		this.weaponSelectedDescriptionLbl.text = EG_Core.GetInstance().GetString(currentWeapon.WeaponName + "Description");
		this.weaponSelectedSpr.spriteName = "Panel_StoreInGame_" + this.currentWeapon.WeaponName;

		this.weaponSlotUis[0].SetSlotIcon("Panel_StoreInGame_" + this.currentWeapon.WeaponName);

		// Slot 1 starts empty. FillInWeapon unlocks it and sets its icon only when one of the
		// store weapons matches the currently equipped secondary weapon.
		this.weaponSlotUis[1].ResetData();

		// FillInWeapon advances this counter for each weapon whose data exists. If Plasma data
		// were missing, Shotgun would land in slot 1 and HeavyPlasma in slot 2.
		int idWeaponFilled = 1;
		//fill in plasma data
		var plasma = EG_Singleton<DataDDBB>.GetInstance().GetWeaponData("Plasma");
		if(plasma != null)
		{
			FillInWeapon(ref idWeaponFilled, plasma.WeaponName, plasma);
		}

        //fill in shotgun data
        var shotgun = EG_Singleton<DataDDBB>.GetInstance().GetWeaponData("Shotgun");
        if (shotgun != null)
        {
            FillInWeapon(ref idWeaponFilled, shotgun.WeaponName, shotgun);
        }

        //fill in heavy plasma
        var hplasma = EG_Singleton<DataDDBB>.GetInstance().GetWeaponData("HeavyPlasma");
		if(hplasma != null)
		{
			FillInWeapon(ref idWeaponFilled, hplasma.WeaponName, hplasma);
		}
	}

	/// <summary>
	/// Releases the screen's references before the base teardown. After this the screen cannot be
	/// reused without being built again.
	/// </summary>
	public override void Destroy()
	{
		this.secondaryWeapon = null;

		this.weaponsNavigation = null;
		this.statsNavigation = null;

		this.weaponsUI = null;
		this.statsUI = null;
		this.weaponSlotUis = null;
		this.weapons = null;
		this.messageChangeWeaponUi = null;
		this.messageDisableControlsUi = null;
		this.messageUpdateUI = null;
		this.messageUpdateAmmo = null;

		base.Destroy();
	}

	/// <summary>
	/// Clears both equipped-slot widgets and drops the CombatComponent and secondary weapon, so
	/// Init must run again before the next open.
	/// </summary>
	public override void DisableScreen()
	{
		for(int i = 0; i < this.weaponSlotUis.Length; i++)
		{
			this.weaponSlotUis[i].ResetData();
		}

		this.combatComp = null;
		this.secondaryWeapon = null;

		base.DisableScreen();
	}

	/// <summary>
	/// Resets the change flags and returns the selection to the main weapon. UpdatePackInfo(0)
	/// shows only the main weapon's arrow and hides the equip/purchase label.
	/// </summary>
	protected override void OnOpenFinished()
	{
		this.lastWeaponSelectedId = 0;
		this.weaponWasEquipped = false;
		this.dataWasUpdated = false;
		this.secondaryWeaponWasModified = false;
				
			
		base.OnOpenFinished();

		this.infoPanelUI.Refresh();

		this.navigation.SelectFirstItem();

		this.UpdatePackInfo(0);
		this.UpdateButtonInfo(0);
	}
	
	protected override void OnOpening()
	{
		base.OnOpening();

		// Fills the stat rows from currentWeapon, which Init or a previous visit has set.
		this.UpdateStatsData();

		EG_Core.GetInstance().PlaySound(onScreenOpenSound, onScreenOpenSound.GetVolume(), false);
	}

	protected override void OnCloseFinished()
	{
		base.OnCloseFinished();

		// Nothing is written to storage when the player only browsed without buying or equipping
		// anything.
		if(this.dataWasUpdated)
		{
			EG_Singleton<DataDDBB>.GetInstance().SaveData(this.gameLogic);	
		}
	}

	protected override void OnClosening()
	{
		base.OnClosening();

		// Any equip replaces the combat component's secondary weapon. Because Equip stores a
		// weapons entry directly, an upgraded secondary is first swapped for a fresh clone of the
		// matching weapons entry, so the combat component gets its own object.
		if(this.weaponWasEquipped)
		{
			this.combatComp.RemoveWeapon();
			
			if(this.secondaryWeaponWasModified)
			{
				for(int i = 0; i < this.weapons.Length; i++)
				{
					if(this.weapons[i].WeaponName.Equals(this.secondaryWeapon.WeaponName))
					{
						this.secondaryWeapon = this.weapons[i].Clone();
						break;
					}
				}
			}

			// The order matters: the old weapon is removed, the new one is added at the entity's
			// transform, then the current weapon is switched before the ammo HUD reads the current
			// ammo.
			this.combatComp.AddWeapon(this.secondaryWeapon, this.entityController.IGetTransform);
			
			this.combatComp.ChangeCurrentWeapon();

			this.messageUpdateAmmo.SetData(this.entityController.IGetId, (uint)this.combatComp.GetCurrentAmmoFromWeapon(),
				this.combatComp.GetMaxAmmoAmountFromWeapon(), (uint)this.combatComp.GetCurrentWeaponId);
			EG_MessagesController<EG_MessageUpdateAmmoHud>.Post((int)GameEnums.MessageTypes.ReloadAmmoUI, this.messageUpdateAmmo);

			// Records the weapon both on the entity's data and as equipped in the store data, so
			// the choice survives the next save.
			this.entityController.GetData.AddWeapon(this.secondaryWeapon.WeaponName);
			EG_Singleton<DataDDBB>.GetInstance().GetCurrentUserData.GetUser.GetStoreData.Equip(this.secondaryWeapon.WeaponName, true);

			// The HUD weapon message uses the ammo pack in the weapon's current pack slot for its
			// maximum ammo and infinite-ammo flag.
			this.messageChangeWeaponUi.SetData(this.entityController.IGetId, this.secondaryWeapon.WeaponName,
				(uint)this.secondaryWeapon.AmmoPacks[secondaryWeapon.CurrentPackSlot].MaxAmmo,
				this.secondaryWeapon.AmmoPacks[secondaryWeapon.CurrentPackSlot].InfiniteAmmo);

			EG_MessagesController<EG_MessageChangeWeaponUI>.Post((int)GameEnums.MessageTypes.ChangeWeaponUI, this.messageChangeWeaponUi);

		}
		else if(this.secondaryWeaponWasModified)
		{
			this.combatComp.RemoveWeapon();
			for(int i = 0; i < this.weapons.Length; i++)
			{
				if(this.weapons[i].WeaponName.Equals(this.secondaryWeapon.WeaponName))
				{
					this.secondaryWeapon = this.weapons[i].Clone();
					break;
				}
			}			

			this.combatComp.AddWeapon(this.secondaryWeapon, this.entityController.IGetTransform);
			
			this.combatComp.ChangeCurrentWeapon();

			this.messageUpdateAmmo.SetData(this.entityController.IGetId, (uint)this.combatComp.GetCurrentAmmoFromWeapon(),
				this.combatComp.GetMaxAmmoAmountFromWeapon(), (uint)this.combatComp.GetCurrentWeaponId);
			EG_MessagesController<EG_MessageUpdateAmmoHud>.Post((int)GameEnums.MessageTypes.ReloadAmmoUI, this.messageUpdateAmmo);

			this.entityController.GetData.AddWeapon(this.secondaryWeapon.WeaponName);
			EG_Singleton<DataDDBB>.GetInstance().GetCurrentUserData.GetUser.GetStoreData.Equip(this.secondaryWeapon.WeaponName, true);

			this.messageChangeWeaponUi.SetData(this.entityController.IGetId, this.secondaryWeapon.WeaponName,
				(uint)this.secondaryWeapon.AmmoPacks[secondaryWeapon.CurrentPackSlot].MaxAmmo,
				this.secondaryWeapon.AmmoPacks[secondaryWeapon.CurrentPackSlot].InfiniteAmmo);

			EG_MessagesController<EG_MessageChangeWeaponUI>.Post((int)GameEnums.MessageTypes.ChangeWeaponUI, this.messageChangeWeaponUi);
		}
	}

	/// <summary>
	/// Only acts on press, not release. On the weapon list, an unlocked slot other than the main
	/// weapon is equipped unless it is already the equipped one, in which case nothing happens.
	/// Locked slots and the main weapon go to DoActionWithItemSelected instead.
	/// </summary>
	protected override void Button_A(bool ispressed, int controllerId)
	{
        if (!ispressed) { return; }

        int id = this.navigation.GetIndex();

		// The stat list ignores A; stat upgrades are triggered through X.
		if(this.currentNavigationListId == 1)
		{
			return;
		}

		if(!this.weaponsUI[id].GetIsLocked && id != 0)
		{
			if(id != this.lastWeaponEquippedId)
			{
				Equip(id);
			}
		}
		else
		{
			this.DoActionWithItemSelected();
		}
	}

	/// <summary>
	/// X is refused with a sound on the weapon list. On the stat list it runs the selected item's
	/// action.
	/// </summary>
	protected override void Button_X(bool ispressed, int controllerId)
	{
        if (!ispressed) { return; }

        this.navigation.GetIndex();

		if(this.currentNavigationListId == 0)
		{
			EG_Core.GetInstance().PlaySound(buttonActionFalse, buttonActionFalse.GetVolume(), false);
		}
		else
		{
			this.DoActionWithItemSelected();
		}
	}

	/// <summary>
	/// Returns from the stat list to the weapon list. Because navigation is rebuilt and reset to
	/// the first item, the previous weapon selection is restored by pressing down repeatedly.
	/// </summary>
	protected override void Button_DPAD_LEFT(bool ispressed, int controllerId)
	{
        if (!ispressed) { return; }

        if(this.currentNavigationListId == 0)
		{
			return;
		}

		this.currentNavigationListId--;

		if(this.currentNavigationListId < 0)
		{
			this.currentNavigationListId = 0;
		}
		
		this.navigation.DeselectAllItems();
		this.navigation.RemoveAllItems();

		for(int i = 0; i < this.weaponsNavigation.Length; i++)
		{
			this.navigation.AddItem(this.weaponsNavigation[i]);
		}

		this.navigation.SelectFirstItem();

		int id = this.navigation.GetIndex();

		if(id != this.lastWeaponSelectedId)
		{
			// For example, lastWeaponSelectedId 2 and first index 0 give aux 2, so down is pressed
			// twice. Each press goes through the list-0 branch, which updates lastWeaponSelectedId
			// and the weapon panel again.
			int aux = this.lastWeaponSelectedId - id;
			for(int i = 0; i < aux; i++)
			{
				this.Button_DPAD_DOWN(true, 0);
			}
		}
		
		// Reads the index again after the simulated presses, because id still holds the first
		// item's index.
		int id2 = this.navigation.GetIndex();

		this.UpdateButtonInfo(id2);
		this.UpdatePackInfo(id2);

		this.currentWeapon = this.weapons[id2];
		this.UpdateStatsData();
	}
	
	/// <summary>
	/// Moves from the weapon list to the stat list. A locked weapon blocks this, so stats can only
	/// be viewed and bought for weapons the player owns.
	/// </summary>
	protected override void Button_DPAD_RIGHT(bool ispressed, int controllerId)
	{
        if (!ispressed) { return; }

        if (this.weaponsUI[this.lastWeaponSelectedId].GetIsLocked)
		{
			return;
		}

		if(this.currentNavigationListId == 1)
		{
			return;
		}
		this.currentNavigationListId++;

		if(this.currentNavigationListId > 1)
		{
			this.currentNavigationListId = 1;
		}

		// The weapon arrow is hidden while the stat list is focused. Button_DPAD_LEFT and the
		// up/down handlers show it again through UpdatePackInfo.
		this.weaponsUI[this.lastWeaponSelectedId].HideArrow();

		this.navigation.DeselectAllItems();
		this.navigation.RemoveAllItems();

		for(int i = 0; i < this.statsNavigation.Length; i++)
		{
			this.navigation.AddItem(this.statsNavigation[i]);
		}

		this.navigation.SelectFirstItem();

		int id = this.navigation.GetIndex();
		this.UpdateButtonInfo(id);

		// Refreshes the cost and level of every stat row before showing the first stat's
		// description.
		this.UpdateStatsData();
		this.UpdateStatData(id);

		this.UpdateButtonInfoForStats(id);
	}
	
	protected override void Button_DPAD_UP(bool ispressed, int controllerId)
	{
        if (!ispressed) { return; }

        this.navigation.Navigate(EG_Navigation.Buttons.UP);

		int id = this.navigation.GetIndex();

		// On the weapon list, moving the selection changes which weapon every stat view and button
		// label refers to. On the stat list, only the stat description and button labels change.
		switch(this.currentNavigationListId)
		{
		case 0:
			// The arrow is hidden on the old row before lastWeaponSelectedId changes;
			// UpdatePackInfo then shows it on the new row if that weapon is unlocked.
			this.weaponsUI[this.lastWeaponSelectedId].HideArrow();
			this.lastWeaponSelectedId = id;

			this.UpdatePackInfo(id);
			this.currentWeapon = this.weapons[id];
			this.UpdateWeaponSelectedInfo();

			this.UpdateStatsData();
			this.UpdateButtonInfo(id);
			break;

		case 1:
			// UPGRADE STATS

			this.UpdateButtonInfoForStats(id);
			this.UpdateStatData(id);
			break;
		}
	}
	
	protected override void Button_DPAD_DOWN(bool ispressed, int controllerId)
	{
        if (!ispressed) { return; }

        // Same as Button_DPAD_UP but moving down. Button_DPAD_LEFT also calls this directly to
        // restore the weapon selection.
        this.navigation.Navigate(EG_Navigation.Buttons.DOWN);

		int id = this.navigation.GetIndex();

		switch(this.currentNavigationListId)
		{
		case 0:
			this.weaponsUI[this.lastWeaponSelectedId].HideArrow();
			this.lastWeaponSelectedId = id;

			this.UpdatePackInfo(id);
			this.currentWeapon = this.weapons[id];
			this.UpdateWeaponSelectedInfo();

			this.UpdateStatsData();
			this.UpdateButtonInfo(id);
			break;

		case 1:
			// UPGRADE STATS

			this.UpdateButtonInfoForStats(id);
			this.UpdateStatData(id);
			break;
		}
	}

	protected override void Button_DOWN(bool ispressed, int controllerId)
	{
        this.Button_DPAD_DOWN(ispressed, controllerId);
	}
	
	protected override void Button_UP(bool ispressed, int controllerId)
	{
        this.Button_DPAD_UP(ispressed, controllerId);
	}
	
	protected override void Button_LEFT(bool ispressed, int controllerId)
	{
        this.Button_DPAD_LEFT(ispressed, controllerId);
	}
	
	protected override void Button_RIGHT(bool ispressed, int controllerId)
	{
        this.Button_DPAD_RIGHT(ispressed, controllerId);
	}

	/// <summary>
	/// Sets currentWeapon to the combat component's slot-0 weapon and brings it, and any slot-1
	/// secondary weapon, up to the upgrade counts stored for their names. Both are changed in place
	/// rather than cloned.
	/// </summary>
	private void FillInMainWeapons()
	{
		// A weapon whose name is missing from the stored weapon states leaves wep null, so the
		// stored states are expected to list the equipped weapons.
		this.currentWeapon = this.combatComp.GetWeapon(0);
		WeaponStateStorage wep = null;
		for(int i2 = 0; i2 < EG_Singleton<DataDDBB>.GetInstance().GetCurrentUserData.GetUser.GetStoreData.GetWeaponsState.Count; i2++)
		{
			WeaponStateStorage aux = EG_Singleton<DataDDBB>.GetInstance().GetCurrentUserData.GetUser.GetStoreData.GetWeaponsState[i2];
			if(aux.Name.Equals(this.currentWeapon.WeaponName))
			{
				wep = aux;
				break;
			}
		}

		// Replays the saved upgrade counts onto the live weapon. If stat j has 3 saved upgrades,
		// UpdateWeapon(j) runs until the weapon holds three, counting upgrades it already has.
		for(int j = 0; j < wep.GetTotalStatsUpdates; j++)
		{
			int numUpdates = wep.GetCurrentUpdateNumber(j);
			for(int i = this.currentWeapon.WeaponStats.CurrentStatsUpdates[j]; i < numUpdates; i++)
			{
				this.currentWeapon.UpdateWeapon(j);
			}
		}

		// The live secondary weapon becomes secondaryWeapon. FillInWeapon later places a clone of
		// it in the matching store slot.
		var weaponAux = this.combatComp.GetWeapon(1);
		if(weaponAux != null)
		{
			secondaryWeapon = weaponAux;
			WeaponStateStorage wep2 = null;
			for(int i2 = 0; i2 < EG_Singleton<DataDDBB>.GetInstance().GetCurrentUserData.GetUser.GetStoreData.GetWeaponsState.Count; i2++)
			{
				WeaponStateStorage aux = EG_Singleton<DataDDBB>.GetInstance().GetCurrentUserData.GetUser.GetStoreData.GetWeaponsState[i2];
				if(aux.Name.Equals(secondaryWeapon.WeaponName))
				{
					wep2 = aux;
					break;
				}
			}

			for(int j = 0; j < wep2.GetTotalStatsUpdates; j++)
			{
				int numUpdates = wep2.GetCurrentUpdateNumber(j);
				// Like the main weapon, this counts upgrades the live secondary already has, so a
				// count that is already applied adds nothing.
				for(int i = secondaryWeapon.WeaponStats.CurrentStatsUpdates[j]; i < numUpdates; i++)
				{
					secondaryWeapon.UpdateWeapon(j);
				}
			}
		}
	}

	/// <summary>
	/// Shows the large sprite and the localised description for currentWeapon. Both keys are built
	/// from the weapon name.
	/// </summary>
	private void UpdateWeaponSelectedInfo()
	{
		this.weaponSelectedSpr.spriteName = "Panel_StoreInGame_" + this.currentWeapon.WeaponName;
		this.weaponSelectedDescriptionLbl.text = EG_Core.GetInstance().GetString(currentWeapon.WeaponName + "Description");
	}

	/// <summary>
	/// Puts one store weapon into slot idWeaponFilled and then advances the counter. The matching
	/// stored state decides its upgrades, lock state and displayed cost.
	/// </summary>
	private void FillInWeapon(ref int idWeaponFilled, string name, BaseWeapon wep)
	{
		WeaponStateStorage wepState = null;
		for(int i = 0; i < EG_Singleton<DataDDBB>.GetInstance().GetCurrentUserData.GetUser.GetStoreData.GetWeaponsState.Count; i++)
		{
			WeaponStateStorage aux = EG_Singleton<DataDDBB>.GetInstance().GetCurrentUserData.GetUser.GetStoreData.GetWeaponsState[i];
			if(aux.Name.Equals(wep.WeaponName))
			{
				wepState = aux;
				break;
			}
		}

		// With no secondary weapon, or a different one, the slot gets a clone of the data weapon
		// with its saved upgrades replayed from zero.
		if(this.secondaryWeapon == null)
		{
			this.weapons[idWeaponFilled] = wep.Clone();
			this.UpdateWeaponStats(wepState, idWeaponFilled);
		}
		else
		{
			if(!this.secondaryWeapon.WeaponName.Equals(name))
			{
				this.weapons[idWeaponFilled] = wep.Clone();
				this.UpdateWeaponStats(wepState, idWeaponFilled);
			}
			else
			{
				// The equipped secondary is cloned instead, because it already carries its
				// upgrades from FillInMainWeapons. Its slot is marked as equipped so Button_A will
				// not equip it again.
				this.weapons[idWeaponFilled] = this.secondaryWeapon.Clone();
				this.weaponSlotUis[1].Unlock();
				this.weaponSlotUis[1].SetSlotIcon("Panel_StoreInGame_" + secondaryWeapon.WeaponName);
				this.lastWeaponEquippedId = idWeaponFilled;
			}
		}

		// Owned weapons show a price of 0; only locked ones show the weapon's Cost.
		int cost = wepState.Locked ? wep.Cost : 0;
		this.weaponsUI[idWeaponFilled].Init((uint)idWeaponFilled, wep.WeaponStats.MaxBullets, wep.WeaponStats.MaxBullets, wepState.Locked, cost, "Panel_" + wep.WeaponName + "Icon", EG_Core.GetInstance().GetString(wep.WeaponName));
		
		idWeaponFilled++;
	}

	/// <summary>
	/// Applies each stat's saved upgrade count to weapons[index], always starting from zero, so it
	/// expects a fresh clone. Saved counts [2, 1] give UpdateWeapon(0) twice and UpdateWeapon(1)
	/// once.
	/// </summary>
	private void UpdateWeaponStats(WeaponStateStorage wepState, int index)
	{
		for(int j = 0; j < wepState.GetTotalStatsUpdates; j++)
		{
			int numUpdates = wepState.GetCurrentUpdateNumber(j);
			for(int i = 0; i < numUpdates; i++)
			{
				this.weapons[index].UpdateWeapon(j);
			}
		}
	}

	/// <summary>
	/// Sets the weapon-list labels for slot index. Index 0 hides the equip/purchase label and
	/// leaves the arrow only on the main weapon. A locked slot shows "Purchase" without an arrow,
	/// and an unlocked one shows an arrow and "Equip", but the label is hidden if that slot is
	/// already equipped.
	/// </summary>
	private void UpdatePackInfo(int index)
	{
		if(index == 0)
		{
			this.buttonUpdateEquipLbl.gameObject.SetActive(false);
			this.weaponsUI[0].ShowArrow();
			for(int i = 1; i < this.weaponsUI.Length; i++)
			{
				this.weaponsUI[i].HideArrow();
			}
		}
		else
		{
			this.buttonUpdateEquipLbl.gameObject.SetActive(true);
		}

		if(this.weaponsUI[index].GetIsLocked && index != 0)
		{
			this.weaponsUI[index].HideArrow();
			this.buttonUpdateEquipLbl.gameObject.SetActive(true);
			// The localised text is assigned only when it differs from the current text, so a
			// label that already reads Purchase is left as it is.
			if(!this.buttonUpdateEquipLbl.text.Equals(EG_Core.GetInstance().GetString(Constants.NakedStrings.Purchase)))
			{
				this.buttonUpdateEquipLbl.text = EG_Core.GetInstance().GetString(Constants.NakedStrings.Purchase);
			}
		}
		else if(!this.weaponsUI[index].GetIsLocked && index != 0)
		{
			this.weaponsUI[index].ShowArrow();
			this.buttonUpdateEquipLbl.gameObject.SetActive(this.lastWeaponEquippedId != index);
			if(!this.buttonUpdateEquipLbl.text.Equals(EG_Core.GetInstance().GetString(Constants.NakedStrings.Equip)))
			{
				this.buttonUpdateEquipLbl.text = EG_Core.GetInstance().GetString(Constants.NakedStrings.Equip);
			}
		}

		// The stat-upgrade label is always hidden while a weapon row is selected.
		this.buttonUpdateLbl.gameObject.SetActive(false);

		this.infoPanelUI.Refresh();
	}

	/// <summary>
	/// Shows the upgrade label on the stat list only when the weapon being viewed is owned, and
	/// then hides the equip label so the two never appear together.
	/// </summary>
	private void UpdateButtonInfoForStats(int index)
	{
		if(this.weaponsUI[this.lastWeaponSelectedId].GetIsLocked)
		{
			this.buttonUpdateLbl.gameObject.SetActive(false);
		}
		else
		{
			this.buttonUpdateLbl.gameObject.SetActive(true);
			this.buttonUpdateEquipLbl.gameObject.SetActive(false);
		}

		this.infoPanelUI.Refresh();
	}

	private void UpdateButtonInfo(int index)
	{
		// Indexes 0 to 3 are weapon slots, because weapons has four entries. Only an index of 4 or
		// more is handled as a stat panel.
		if(index >= this.weapons.Length)
		{
			// index is a stat panel
			if(this.weaponsUI[this.lastWeaponSelectedId].GetIsLocked)
			{
				this.buttonUpdateLbl.gameObject.SetActive(false);
			}
			else
			{
				this.buttonUpdateLbl.gameObject.SetActive(true);
				this.buttonUpdateEquipLbl.gameObject.SetActive(false);
			}
		}
		else
		{
			this.buttonUpdateLbl.gameObject.SetActive(false);
		}

		this.infoPanelUI.Refresh();
	}

	/// <summary>
	/// Controls are enabled only after the open sub-animations finish, so input cannot arrive while
	/// the screen is still animating in.
	/// </summary>
	protected override void OnSubAnimationsOpenDone()
	{
		this.EnableControls();
	}

	// HARD BUTTONS
	private void ButtonWeapon1()
	{
		EG_Core.GetInstance().PlaySound(buttonActionFalse, buttonActionFalse.GetVolume(), false);
	}

	/// <summary>
	/// Buys slot 1 if it is still locked and affordable. An already owned weapon returns silently,
	/// while a shortage of money plays the refusal sound. ButtonWeapon3 and ButtonWeapon4 do the
	/// same for slots 2 and 3.
	/// </summary>
	private void ButtonWeapon2()
	{
		if(!this.weaponsUI[1].GetIsLocked)
		{
			return;
		}

		if(this.gameLogic.CheckIfCanBuy(this.weapons[1].Cost))
		{
			this.DisableControls();
			this.DoPurchaseWeapon(1);
		}
		else
		{
			EG_Core.GetInstance().PlaySound(buttonActionFalse, buttonActionFalse.GetVolume(), false);
		}
	}

	private void ButtonWeapon3()
	{
		if(!this.weaponsUI[2].GetIsLocked)
		{
			return;
		}

		if(this.gameLogic.CheckIfCanBuy(this.weapons[2].Cost))
		{
			this.DisableControls();
			this.DoPurchaseWeapon(2);
		}
		else
		{
			EG_Core.GetInstance().PlaySound(buttonActionFalse, buttonActionFalse.GetVolume(), false);
		}
	}

	private void ButtonWeapon4()
	{
		if(!this.weaponsUI[3].GetIsLocked)
		{
			return;
		}

		if(this.gameLogic.CheckIfCanBuy(this.weapons[3].Cost))
		{
			this.DisableControls();
			this.DoPurchaseWeapon(3);
		}
		else
		{
			EG_Core.GetInstance().PlaySound(buttonActionFalse, buttonActionFalse.GetVolume(), false);
		}
	}

	/// <summary>
	/// Buys one attack-rate upgrade for the selected weapon. It needs the weapon unlocked, both the
	/// stat row and the weapon allowing another upgrade, and enough money for UpdateCost. Any
	/// failure plays the refusal sound.
	/// </summary>
	private void StatAttackRateButton()
	{
		if(this.weaponsUI[this.lastWeaponSelectedId].GetIsLocked)
		{
			EG_Core.GetInstance().PlaySound(buttonActionFalse, buttonActionFalse.GetVolume(), false);
			return;
		}

		for(int i = 0; i < this.statsUI.Length; i++)
		{
			if(this.statsUI[i].GetName == GameEnums.AttributeType.AttackRateAttr)
			{
				if(this.statsUI[i].CheckIfCanUpdate && this.currentWeapon.CanUpdate(i))
				{
					if(this.gameLogic.CheckIfCanBuy(this.currentWeapon.UpdateCost))
					{
						this.statsUI[i].IncreaseStat(1, null);
						// Attack rate is stored as stat number 0 in the weapon and store data,
						// whatever position its row has in statsUI.
						this.IncreaseAttribute(this.currentWeapon.UpdateCost, 0);
					}
					else
					{
						EG_Core.GetInstance().PlaySound(buttonActionFalse, buttonActionFalse.GetVolume(), false);
					}
				}
				else
				{
					EG_Core.GetInstance().PlaySound(buttonActionFalse, buttonActionFalse.GetVolume(), false);
				}
				break;
			}
		}
	}
	/// <summary>
	/// The same flow as StatAttackRateButton, but for the attack-power row, which is stored as stat
	/// number 1.
	/// </summary>
	private void StatPowerButton()
	{
		if(this.weaponsUI[this.lastWeaponSelectedId].GetIsLocked)
		{
			EG_Core.GetInstance().PlaySound(buttonActionFalse, buttonActionFalse.GetVolume(), false);
			return;
		}

		for(int i = 0; i < this.statsUI.Length; i++)
		{
			if(this.statsUI[i].GetName == GameEnums.AttributeType.AttackPowerAttr)
			{
				if(this.statsUI[i].CheckIfCanUpdate && this.currentWeapon.CanUpdate(i))
				{
					if(this.gameLogic.CheckIfCanBuy(this.currentWeapon.UpdateCost))
					{
						this.statsUI[i].IncreaseStat(1, null);
						this.IncreaseAttribute(this.currentWeapon.UpdateCost, 1);
					}
					else
					{
						EG_Core.GetInstance().PlaySound(buttonActionFalse, buttonActionFalse.GetVolume(), false);
					}
				}
				else
				{
					EG_Core.GetInstance().PlaySound(buttonActionFalse, buttonActionFalse.GetVolume(), false);
				}
				break;
			}
		}
	}

	/// <summary>
	/// Makes weapons[index] the pending secondary weapon without cloning it. It clears that
	/// weapon's ammo packs and copies in every pack of the main weapon except pack 0. For example,
	/// a main weapon with packs 0, 1 and 2 gives the secondary packs 1 and 2 in slots 1 and 2.
	/// </summary>
	private void Equip(int index)
	{
		// Posts a disable-controls message with false before the animation starts.
		// AnimateEquipWeaponCompleted posts it again with true.
		this.messageDisableControlsUi.SetData(0, false);
		EG_MessagesController<EG_MessageDisableControlsUI>.Post((int)GameEnums.MessageTypes.DisableControlsUI, this.messageDisableControlsUi);

		this.secondaryWeapon = this.weapons[index];
		this.secondaryWeapon.RemoveAllAmmoPacks();
		for(int i = 0; i < this.weapons[0].AmmoPacks.Count; i++)
		{
			if(i != 0)
			{
				this.secondaryWeapon.AddAmmoPack(this.weapons[0].AmmoPacks[i], i);
			}
		}


		this.DisableControls();

		this.AnimateEquipWeapon();

		// The combat component is not touched here. These flags make OnClosening install the
		// weapon and OnCloseFinished save the data.
		this.lastWeaponEquippedId = index;
		this.weaponWasEquipped = true;
		this.dataWasUpdated = true;

		EG_Core.GetInstance().PlaySound(equipWeaponSound, equipWeaponSound.GetVolume(), false);
	}

	/// <summary>
	/// The money is taken and the purchase is stored at once. The coin display is only updated when
	/// the money animation finishes, through AnimateMoneyWeaponPurchasedCompleted.
	/// </summary>
	private void DoPurchaseWeapon(int index)
	{
		this.gameLogic.Buy(this.weapons[index].Cost);

		this.messageDisableControlsUi.SetData(0, false);
		EG_MessagesController<EG_MessageDisableControlsUI>.Post((int)GameEnums.MessageTypes.DisableControlsUI, this.messageDisableControlsUi);

		EG_Singleton<DataDDBB>.GetInstance().GetCurrentUserData.GetUser.GetStoreData.Purchase(this.weapons[index].WeaponName);
		this.dataWasUpdated = true;
		this.DisableControls();
		this.AnimateWeapon(index);

		EG_Core.GetInstance().PlaySound(purchaseWeaponSound, purchaseWeaponSound.GetVolume(), false);
	}

	/// <summary>
	/// Charges value for one upgrade of statNumber on currentWeapon, which is a clone in weapons
	/// (or the live main weapon in slot 0). It then stores the new upgrade count in the store data.
	/// The achievement message is posted on every upgrade.
	/// </summary>
	private void IncreaseAttribute(int value, int statNumber)
	{
		EG_MessagesController<EG_MessageAchievementUnlocked>.Post((int)GameEnums.MessageTypes.AchievementUnlock, this.messageAchievementUnlocked);
		
		this.gameLogic.Buy(value);
		// Must be set before AnimateStatMoney, which uses it to pick which cost label to animate.
		this.lastStatSelectedId = statNumber;
		this.currentWeapon.UpdateWeapon(statNumber);
		if(this.secondaryWeapon != null)
		{
			// Upgrading a clone of the equipped secondary does not change the combat component's
			// copy. This flag makes OnClosening replace that copy with a fresh clone.
			if(this.currentWeapon.WeaponName.Equals(this.secondaryWeapon.WeaponName))
			{
				this.secondaryWeaponWasModified = true;
			}
		}

		this.AnimateStatMoney();

		EG_Core.GetInstance().PlaySound(updateWeaponSound, updateWeaponSound.GetVolume(), false);
		this.dataWasUpdated = true;
		EG_Singleton<DataDDBB>.GetInstance().GetCurrentUserData.GetUser.GetStoreData.UpdateWeapon(this.currentWeapon.WeaponName, statNumber, this.currentWeapon.WeaponStats.CurrentStatsUpdates[statNumber]);
	}

	/// <summary>
	/// Every stat row shows the same price, the weapon's UpdateCost, next to that weapon's current
	/// level for the row's index. The selected-stat description is cleared until a stat is picked.
	/// </summary>
	private void UpdateStatsData()
	{
		for(int i = 0; i < this.statsUI.Length; i++)
		{
			this.statsUI[i].Init(this.currentWeapon.UpdateCost.ToString(), this.currentWeapon.GetCurrentUpdate(i));
		}

		this.statSelectedLbl.text = "";
	}

	private void UpdateStatData(int statId)
	{
		// Builds the text from the localised description of the stat's name followed by " %" and
		// the weapon's UpdateLevels value for that index. A value of 10 appends " %10".
		string textInfo = EG_Core.GetInstance().GetString(statsUI[statId].GetName + Constants.NakedStrings.Description);
		textInfo += (" %" + this.currentWeapon.WeaponStats.UpdateLevels[statId].Value);
		this.statSelectedLbl.text = textInfo;
	}

	/// <summary>
	/// Starts the purchase animation chain. The duplicated icon grows to 3.5 times its size while
	/// it moves to world origin in 0.8 s, then AnimateWeaponCompleted runs. The start position is
	/// saved so AnimateMoneyWeaponPurchasedCompleted can send the icon back.
	/// </summary>
	private void AnimateWeapon(int index)
	{
		this.weaponPurchaseSelectedId = index;
		this.initialPositionWeapon = weaponsUI[index].GetDuplicatedIcon.cachedTransform.position;
		this.weaponsUI[index].GetDuplicatedIcon.enabled = true;
		this.weaponsUI[index].GetDuplicatedIcon.transform.DOMove(Vector3.zero, 0.8f).SetEase(easeAnimationType).OnComplete(this.AnimateWeaponCompleted);
		this.weaponsUI[index].GetDuplicatedIcon.transform.DOScale(new Vector3(3.5f, 3.5f, 3.5f), 0.7f);
    }

	private void AnimateWeaponCompleted()
	{
		// Turns the price label into a red negative amount, such as "-500" for a label reading
		// "500", before it flies toward the money pivot.
		this.weaponsUI[this.weaponPurchaseSelectedId].GetMoneyLabel.text  = "-" + this.weaponsUI[this.weaponPurchaseSelectedId].GetMoneyLabel.text;
		this.weaponsUI[this.weaponPurchaseSelectedId].GetMoneyLabel.color = Color.red;

		// Moves the label under the animation panel and tells NGUI its parent changed, so the
		// label is drawn by that panel while it moves outside the weapon panel.
		this.weaponsUI[this.weaponPurchaseSelectedId].GetMoneyLabel.transform.SetParent(this.panelForAnimationsGO.transform);
        NGUITools.MarkParentAsChanged(this.panelForAnimationsGO);

        this.weaponsUI[this.weaponPurchaseSelectedId].GetMoneyLabel.transform.DOScale(new Vector3(1.9f,1.9f,1.9f), 0.45f).SetEase(Ease.OutQuad);
		this.weaponsUI[this.weaponPurchaseSelectedId].GetMoneyLabel.transform.DOMove(this.pivotMoneyAnimations.transform.position, 0.8f).SetEase(Ease.OutQuad).OnComplete(this.AnimateMoneyWeaponPurchasedCompleted);
	}

	/// <summary>
	/// Runs once the price has reached the money pivot. It unlocks the row, posts the coin update
	/// with the weapon's cost and clears the label, then returns the icon to its start after a 0.5
	/// s delay.
	/// </summary>
	private void AnimateMoneyWeaponPurchasedCompleted()
	{
		this.weaponsUI[this.weaponPurchaseSelectedId].Unlock();
		this.messageUpdateUI.SetData(0, this.weapons[this.weaponPurchaseSelectedId].Cost);
		EG_MessagesController<EG_MessageUpdateStoreCurrencyUI>.Post((int)GameEnums.MessageTypes.UpdateCoinsUI, this.messageUpdateUI);
		this.weaponsUI[this.weaponPurchaseSelectedId].GetMoneyLabel.text  = "";
		this.weaponsUI[this.weaponPurchaseSelectedId].GetMoneyLabel.color = Color.white;
		this.weaponsUI[this.weaponPurchaseSelectedId].DisableMoney();
		this.weaponsUI[this.weaponPurchaseSelectedId].GetDuplicatedIcon.transform.DOMove(this.initialPositionWeapon, 0.4f).SetDelay(0.5f).SetEase(Ease.OutQuad).OnComplete(this.AnimateWeaponBackCompleted);
		this.weaponsUI[this.weaponPurchaseSelectedId].GetDuplicatedIcon.transform.DOScale(Vector3.one, 0.35f).SetDelay(0.45f).SetEase(Ease.Linear);
	}

	/// <summary>
	/// Ends the purchase chain. The label goes back under the weapon panel and input is re-enabled.
	/// The row's labels are refreshed, so the new owned weapon now offers "Equip".
	/// </summary>
	private void AnimateWeaponBackCompleted()
	{
		this.weaponsUI[this.weaponPurchaseSelectedId].GetMoneyLabel.transform.SetParent(this.panelWeaponsGO.transform);
        NGUITools.MarkParentAsChanged(this.panelWeaponsGO);

		this.EnableControls();
		this.UpdatePackInfo(this.weaponPurchaseSelectedId);
		this.UpdateButtonInfo(this.weaponPurchaseSelectedId);
		this.messageDisableControlsUi.SetData(0, true);
		EG_MessagesController<EG_MessageDisableControlsUI>.Post((int)GameEnums.MessageTypes.DisableControlsUI, this.messageDisableControlsUi);
	}

	/// <summary>
	/// Flies the selected row's duplicated icon to equipped slot 1 in 0.6 s while it shrinks to 0.7
	/// scale, and keeps its start position for the completion callback.
	/// </summary>
	private void AnimateEquipWeapon()
	{
		this.equippedWeaponInitialPosition = weaponsUI[this.lastWeaponSelectedId].GetDuplicatedIcon.cachedTransform.position;
		this.weaponsUI[this.lastWeaponSelectedId].GetDuplicatedIcon.enabled = true;
		this.weaponsUI[this.lastWeaponSelectedId].GetDuplicatedIcon.transform.DOMove(this.weaponSlotUis[1].transform.position, 0.6f).SetEase(easeAnimationType).OnComplete(this.AnimateEquipWeaponCompleted);
		this.weaponsUI[this.lastWeaponSelectedId].GetDuplicatedIcon.transform.DOScale(new Vector3(0.7f, 0.7f, 0.7f), 0.5f);
    }

	/// <summary>
	/// Hides the flying icon, puts it back at its start and shows the new weapon in slot 1. It then
	/// re-enables input and posts the weapon-change message so the HUD shows the new secondary
	/// weapon straight away. The combat component itself is only changed when the screen closes.
	/// </summary>
	private void AnimateEquipWeaponCompleted()
	{
		this.weaponSlotUis[1].Unlock();
		this.weaponsUI[this.lastWeaponSelectedId].GetDuplicatedIcon.enabled = false;
		this.weaponsUI[this.lastWeaponSelectedId].GetDuplicatedIcon.cachedTransform.position = this.equippedWeaponInitialPosition;
		this.weaponSlotUis[1].SetSlotIcon("Panel_StoreInGame_" + this.secondaryWeapon.WeaponName);
		this.UpdatePackInfo(this.lastWeaponSelectedId);
		this.UpdateButtonInfo(this.lastWeaponSelectedId);
		this.messageDisableControlsUi.SetData(0, true);
		EG_MessagesController<EG_MessageDisableControlsUI>.Post((int)GameEnums.MessageTypes.DisableControlsUI, this.messageDisableControlsUi);
		this.EnableControls();

		this.messageChangeWeaponUi.SetData(this.entityController.IGetId, this.secondaryWeapon.WeaponName,
			(uint)this.secondaryWeapon.AmmoPacks[secondaryWeapon.CurrentPackSlot].MaxAmmo,
			this.secondaryWeapon.AmmoPacks[secondaryWeapon.CurrentPackSlot].InfiniteAmmo);

		EG_MessagesController<EG_MessageChangeWeaponUI>.Post((int)GameEnums.MessageTypes.ChangeWeaponUI, this.messageChangeWeaponUi);
	}

	/// <summary>
	/// Starts the money animation for an upgrade. UpdateCost is read here, after IncreaseAttribute
	/// has already applied the upgrade, and kept so the label can show it again once the animation
	/// ends.
	/// </summary>
	private void AnimateStatMoney()
	{
		this.DisableControls();
		this.statMoneyInitialPosition = this.statsUI[this.lastStatSelectedId].GetCostLabel.cachedTransform.position;
		this.originalStatCostAmount = this.currentWeapon.UpdateCost;
		// The label is changed to a red negative amount, which AnimateStatMoneyCompleted turns
		// back into the stored cost in white.
		this.statsUI[this.lastStatSelectedId].GetCostLabel.text  = "-" + this.statsUI[this.lastStatSelectedId].GetCostLabel.text;
		this.statsUI[this.lastStatSelectedId].GetCostLabel.color = Color.red;
		this.statsUI[this.lastStatSelectedId].GetCostLabel.transform.DOMove(this.pivotMoneyAnimations.transform.position, 0.3f).SetEase(easeAnimationType).OnComplete(this.AnimateStatMoneyCompleted);
	}

	/// <summary>
	/// Puts the cost label back where it started with the stored amount and posts a coin update
	/// with currentWeapon.UpdateCost. Controls are re-enabled only here, so another upgrade cannot
	/// start while the label is moving.
	/// </summary>
	private void AnimateStatMoneyCompleted()
	{
		this.statsUI[this.lastStatSelectedId].GetCostLabel.text  = this.originalStatCostAmount.ToString();
		this.statsUI[this.lastStatSelectedId].GetCostLabel.color = Color.white;
		this.statsUI[this.lastStatSelectedId].GetCostLabel.cachedTransform.position = this.statMoneyInitialPosition;
		this.messageUpdateUI.SetData(0, this.currentWeapon.UpdateCost);
		EG_MessagesController<EG_MessageUpdateStoreCurrencyUI>.Post((int)GameEnums.MessageTypes.UpdateCoinsUI, this.messageUpdateUI);
		this.EnableControls();
	}
}
