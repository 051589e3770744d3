/*
 * Shows the player's coin count and hosts two store tabs: one screen for buying and upgrading
 * weapons and one for buying ammo. Init stores the caller's close callback, fetches and
 * initialises each tab once, binds RB, LB and B, and subscribes to coin-update and control-toggle
 * messages. The bumpers push one tab, but input is blocked while the other tab is mid-transition.
 * B pops every screen and then closes this one, which runs the close callback. DisableScreen and
 * Destroy drop the tab references and observers, so the next Init rebuilds them.
 */
using System;
using System.Collections.ObjectModel;
using System.Reflection;
using welvalin;
using welvalin.welvalin;
using welvalin.welvalin.audio;
using welvalin.welvalin.data;
using welvalin.welvalin.game;
using welvalin.welvalin.ui;
using welvalin.welvalin.util;
using UnityEngine;

public class HubWeaponsScreen : EG_ScreenGamepad
{
	//------------------------------------------------------------
	[SerializeField]
	private UILabel coinsLbl = null;
	
	//---------------------------
	// Sounds
	//---------------------------
	[Header("Sound")]
	[SerializeField] private AudioFile buttonActionTrue = null;
	[SerializeField] private AudioFile buttonActionFalse = null;

	//------------------------------------------------------------
	// TABS
	//------------------------------------------------------------
	private PurchaseAmmoScreen purchaseAmmoScreen = null;
	/// <summary>
	/// Both tab references stay null until Init and are reset to null by Destroy and DisableScreen.
	/// The bumper, B and UpdateStoreControllerChanges handlers all dereference them, so they assume
	/// Init has run.
	/// </summary>
	private UpdateAndPurchaseWeaponScreen updateWeaponScreen = null;

	//------------------------------------------------------------
	// Common references
	//------------------------------------------------------------
	private GameplayController gameplayController = null;
	private EntityController entityController = null;
	private GameHudScreen gameHudScreen = null;
	
	//---------------------------
	// Public functions
	//---------------------------
	public override void InitDefault()
	{
		base.InitDefault();
		EG_Core.GetInstance().SetId(buttonActionFalse);
		EG_Core.GetInstance().SetId(buttonActionTrue);
	}

	public void Init(ReadOnlyCollection<AmmoPack> ammopacks, GameplayController gameplaycontroller, EntityController entity, Action onCloseCallback)
	{
		// Stored in the base field that OnCloseFinished invokes once closing ends.
		onScreenCloseDoneCustomAction = onCloseCallback;
			
		gameplayController = gameplaycontroller;
		entityController = entity;
		
		if (gameHudScreen == null)
		{
			gameHudScreen = EG_Core.GetInstance().GetScreen<GameHudScreen>();
		}
		
		//---------------------------
		// Ammo Purchase
		//---------------------------
		if (purchaseAmmoScreen == null)
		{
			// The null check means each tab is fetched and initialised only on the first Init
			// after construction, DisableScreen or Destroy. Later Init calls reuse the existing
			// tab with the ammo packs and entity it was first given.
			purchaseAmmoScreen = EG_Core.GetInstance().GetScreen<PurchaseAmmoScreen>();
			purchaseAmmoScreen.Init(gameplaycontroller.GetGameLogic, ammopacks, entity);
			// Restricts the tab's navigation to this entity's gamepad id, so only that controller
			// drives the store.
			purchaseAmmoScreen.SetNavigationExclusive(true, entity.GetData.GetGamepadId);
		}
		
		//---------------------------
		// Weapon Purchase
		//---------------------------
		if (updateWeaponScreen == null)
		{	
			updateWeaponScreen = EG_Core.GetInstance().GetScreen<UpdateAndPurchaseWeaponScreen>();
			updateWeaponScreen.Init(gameplaycontroller.GetGameLogic, entity);
			updateWeaponScreen.SetNavigationExclusive(true, entity.GetData.GetGamepadId);
		}

		navigationGamepad.SetButtonCallbacks(Button_RB, Button_LB, Button_B);
		
		// These subscriptions are removed in both Destroy and DisableScreen, and each Init after
		// either of those adds them again.
		EG_MessagesController<EG_MessageUpdateStoreCurrencyUI>.AddObserver((int) GameEnums.MessageTypes.UpdateCoinsUI, OnUpdateUI);
		EG_MessagesController<EG_MessageDisableControlsUI>.AddObserver((int) GameEnums.MessageTypes.DisableControlsUI, OnDisableControlsUI);
		
		// Seeds the label here; later coin changes reach it through OnUpdateUI.
		coinsLbl.text = gameplayController.GetGameLogic.GetCoins.ToString();
		
	}

	public override void Destroy()
	{
		entityController = null;
		onScreenCloseDoneCustomAction = null;
		
		EG_MessagesController<EG_MessageUpdateStoreCurrencyUI>.RemoveObserver((int) GameEnums.MessageTypes.UpdateCoinsUI, OnUpdateUI);
		EG_MessagesController<EG_MessageDisableControlsUI>.RemoveObserver((int) GameEnums.MessageTypes.DisableControlsUI, OnDisableControlsUI);
		
		updateWeaponScreen = null;
		purchaseAmmoScreen = null;
		gameHudScreen = null;;
		
		base.Destroy();
	}

	public override void DisableScreen()
	{
		if (purchaseAmmoScreen != null)
		{
			purchaseAmmoScreen.DisableScreen();
		}

		if (updateWeaponScreen != null)
		{
			updateWeaponScreen.DisableScreen();
		}
		
		// Cleared so OnCloseFinished runs no callback until the next Init stores one.
		onScreenCloseDoneCustomAction = null;
		
		EG_MessagesController<EG_MessageUpdateStoreCurrencyUI>.RemoveObserver((int) GameEnums.MessageTypes.UpdateCoinsUI, OnUpdateUI);
		EG_MessagesController<EG_MessageDisableControlsUI>.RemoveObserver((int) GameEnums.MessageTypes.DisableControlsUI, OnDisableControlsUI);
		
		updateWeaponScreen = null;
		purchaseAmmoScreen = null;
		gameHudScreen = null;;
		
		base.DisableScreen();
	}

	//---------------------------
	// Protected functions
	//---------------------------
	protected override void OnOpenFinished()
	{
		base.OnOpenFinished();
		navigation.SelectFirstItem();	
		// Starts a 0.06-second timer whose callback reaches this screen through the timer's
		// Context and runs CheckButtonPressed. That may open a tab, and then controls are enabled.
		EG_Core.GetInstance().StartTimer(0.06f, true, this, cacheAction =>
		{
			(cacheAction.Context as HubWeaponsScreen).CheckButtonPressed();
		});
	}
	
	protected override void OnCloseFinished()
	{
		if (onScreenCloseDoneCustomAction != null)
		{
			onScreenCloseDoneCustomAction.Invoke();
		}
		
		base.OnCloseFinished();
	}

	protected override void Button_LB(bool ispressed, int controllerId)
	{
		if (ispressed == false) 
		{
			return;
		}
		
		// Refuses to open the weapon tab while it is already open or opening, or while the ammo
		// tab is opening or closing. A refusal plays the false sound and leaves the navigation
		// selection where it was.
		if (updateWeaponScreen.IsOpen || updateWeaponScreen.IsOpening || purchaseAmmoScreen.IsOpening || purchaseAmmoScreen.IsClosing)
		{
			EG_Core.GetInstance().PlaySound(buttonActionFalse, buttonActionFalse.GetVolume(), false);
			return;
		}
		
		navigation.Navigate(EG_Navigation.Buttons.LEFT);	
		EG_Core.GetInstance().PlaySound(buttonActionTrue, buttonActionTrue.GetVolume(), false);
		// TabWeaponButton repeats the same guard, which matters when it is reached through
		// CheckButtonPressed instead of the bumper.
		TabWeaponButton();
	}

	protected override void Button_RB(bool ispressed, int controllerId)
	{
		if (ispressed == false) 
		{
			return;
		}
		
		// This is the LB guard with the roles swapped: the ammo tab must not already be open or
		// opening, and the weapon tab must not be opening or closing.
		if (purchaseAmmoScreen.IsOpen || purchaseAmmoScreen.IsOpening || updateWeaponScreen.IsOpening || updateWeaponScreen.IsClosing)
		{
			EG_Core.GetInstance().PlaySound(buttonActionFalse, buttonActionFalse.GetVolume(), false);
			return;
		}
		
		navigation.Navigate(EG_Navigation.Buttons.RIGHT);
		EG_Core.GetInstance().PlaySound(buttonActionTrue, buttonActionTrue.GetVolume(), false);
		TabAmmoButton();
	}

	protected override void Button_B(bool ispressed, int controllerId)
	{
		if (!ispressed) return;
		
		// B is ignored without a sound while either tab is opening or closing, so the pop-all
		// never starts during a tab transition.
		if (updateWeaponScreen.IsOpening || purchaseAmmoScreen.IsOpening || updateWeaponScreen.IsClosing || purchaseAmmoScreen.IsClosing)
		{
			return;
		}
		
		Close();
	}

	protected override void Button_A(bool ispressed, int controllerId)
	{
		if (ispressed == false) 
		{
			return;
		}

		DoActionWithItemSelected();
	}

	//---------------------------
	// Private functions
	//---------------------------
	private void CheckButtonPressed()
	{
		// Looks up a non-public instance method declared on this class whose name equals the
		// selected navigation item's name. For example, a selected item named TabAmmoButton runs
		// TabAmmoButton and pushes the ammo tab. No arguments are passed, so the name must match a
		// parameterless method. When no name matches, nothing runs, and controls are enabled
		// either way.
		MethodInfo method = typeof(HubWeaponsScreen).GetMethod(navigation.GetItemSelectedName(), BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
		if (method != null) 
		{
			method.Invoke(this, null);
		}

		EnableControls();
	}

	private void TabWeaponButton()
	{
		if (updateWeaponScreen.IsOpen || updateWeaponScreen.IsOpening || purchaseAmmoScreen.IsOpening || purchaseAmmoScreen.IsClosing)
		{
			return;
		}
		
		EG_Core.GetInstance().PushScreen(updateWeaponScreen);
	}

	private void TabAmmoButton()
	{
		if (purchaseAmmoScreen.IsOpen || purchaseAmmoScreen.IsOpening || updateWeaponScreen.IsOpening || updateWeaponScreen.IsClosing)
		{
			return;
		}
		
		EG_Core.GetInstance().PushScreen(purchaseAmmoScreen);
	}

	private void Close()
	{
		DisableControls();
		// Controls stay disabled while every pushed screen, including any open tab, is popped. The
		// callback then closes this screen through CloseScreen.
		EG_Core.GetInstance().PopAllScreens(GoBackToGameHud);
	}

	private void GoBackToGameHud()
	{
		CloseScreen(null);
	}

	private void OnUpdateUI(EG_MessageUpdateStoreCurrencyUI message)
	{
		coinsLbl.text = gameplayController.GetGameLogic.GetCoins.ToString();
		
		// Keeps the in-game HUD credits in step with the store label, using the same coin value.
		gameHudScreen.UpdateCredits(gameplayController.GetGameLogic.GetCoins);
	}
	
	private void OnDisableControlsUI(EG_MessageDisableControlsUI message)
	{
		if (message.Value)
		{
			EnableControls();
		}
		else
		{
			DisableControls();
		}
	}

	/// <summary>
	/// Moves exclusive navigation of this screen and both tabs to a new controller id. Init must
	/// already have set the tab references.
	/// </summary>
	public void UpdateStoreControllerChanges(int id)
	{
		SetNavigationExclusive(true, id);
		purchaseAmmoScreen.SetNavigationExclusive(true, id);
		updateWeaponScreen.SetNavigationExclusive(true, id);
	}
}
