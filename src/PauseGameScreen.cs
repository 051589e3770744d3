/*
 * Pauses the game and shows a menu with a minimap of the current level; the D-pad moves the
 * selection, A acts on it and B resumes. Init binds buttons to the first active controller and,
 * only when no minimap exists, builds one from the level's prefab and subscribes to the objective
 * and level-complete messages that drive it. Going to options parks the close callback in a
 * temporary field, and the callback is restored when ReopenScreen pushes this screen back. A level
 * completion or exit destroys the minimap and its subscriptions.
 */
using System;
using welvalin;
using welvalin.welvalin;
using welvalin.welvalin.audio;
using welvalin.welvalin.data;
using welvalin.welvalin.game;
using welvalin.welvalin.ui;
using welvalin.welvalin.util;
using UnityEngine;

public class PauseGameScreen : EG_ScreenGamepad
{
	//------------------------------------------------------------
	// UI References
	//------------------------------------------------------------
	[SerializeField]
	private InfoButtonsPanelUI infoPanelUI = null;

	//Minimap
	[SerializeField]
	private Transform mapPivotTr = null;
	[SerializeField]
	private UITable layoutMapLegend = null;
	
	//---------------------------
	// Audio
	//---------------------------
	[Header("Audio")]
	[SerializeField] private AudioFile buttonActionTrue = null;
	[SerializeField] private AudioFile onScreenOpenSound = null;

	//------------------------------------------------------------
	// Fields
	//------------------------------------------------------------
	private Action onScreenCloseDoneTmp;
	
	private GameplayController gameplayController = null;
	
	private Minimap minimap = null;

	/// <summary>
	/// One A press and one B press are accepted per opening; OnOpenFinished re-arms both.
	/// </summary>
	private bool canPressA = false;
	private bool canPressB = false;
	
	//---------------------------
	// Public functions
	//---------------------------
	public override void InitDefault()
	{
		base.InitDefault();
		EG_Core.GetInstance().SetId(buttonActionTrue);
		EG_Core.GetInstance().SetId(onScreenOpenSound);
	}

	public void Init(GameplayController gameplaycontroller, Action onCloseCallback)
	{
		onScreenCloseDoneCustomAction = onCloseCallback;	
		
		navigationGamepad.SetButtonCallbacks(Button_B, Button_A, Button_DPAD_UP, Button_DPAD_DOWN, Button_RIGHT, Button_LEFT);
		// Binds to the first active controller id as returned, without a default-controller
		// fallback.
		navigationGamepad.SetNavigationExclusive(true, EG_Core.GetInstance().GetGamepad().GetFirstActiveControllerId());
		
		gameplayController = gameplaycontroller;
		
		//------------------------------------------------------------
		// Mini-map
		//------------------------------------------------------------
		if (minimap == null)
		{
			// Subscriptions are tied to minimap creation: they are added only when a new minimap
			// is built and removed with it in OnNewLevelLoaded. Repeated Init calls on the same
			// level therefore neither rebuild the map nor subscribe twice.
			EG_MessagesController<EG_MessageMissionObjectiveAdded>.AddObserver((int) GameEnums.MessageTypes.MissionObjectiveAdded, OnObjectiveReceived);
			EG_MessagesController<EG_MessageMissionObjectiveCompleted>.AddObserver((int) GameEnums.MessageTypes.MissionObjectiveCompleted, OnObjectiveCompleted);
			
			EG_MessagesController<EG_MessageLevelComplete>.AddObserver((int) GameEnums.MessageTypes.LevelComplete, OnNewLevelLoaded);
			
			int currentLevel 			 = gameplayController.GetCurrentLevelNumber;
			// The map prefab is chosen by the current level number and instantiated as a child of
			// mapPivotTr.
			GameObject levelMapPrefab	 = EG_Singleton<InspectorStorage>.GetInstance().GetMapPrefab(currentLevel);
			GameObject go				 = NGUITools.AddChild(mapPivotTr.gameObject, levelMapPrefab);
			minimap						 = go.GetComponent<Minimap>();
			
			// The minimap tracks the transform of the first character in the controller's list.
			Transform player = gameplaycontroller.GetCharacters[0].IGetTransform;
			minimap.Init(player, gameplaycontroller.GetMapCenterPointTr, gameplaycontroller.GetMapEndPointTr);
		}
	}
	
	public override void Destroy()
	{
		EG_MessagesController<EG_MessageMissionObjectiveAdded>.RemoveObserver((int) GameEnums.MessageTypes.MissionObjectiveAdded, OnObjectiveReceived);
		EG_MessagesController<EG_MessageMissionObjectiveCompleted>.RemoveObserver((int) GameEnums.MessageTypes.MissionObjectiveCompleted, OnObjectiveCompleted);
		EG_MessagesController<EG_MessageLevelComplete>.RemoveObserver((int) GameEnums.MessageTypes.LevelComplete, OnNewLevelLoaded);
		
		onScreenCloseDoneTmp = null;
		onScreenCloseDoneCustomAction = null;
		
		base.Destroy();
	}

	//---------------------------
	// Protected functions
	//---------------------------
	protected override void OnOpening()
	{
		base.OnOpening();
		// Sets the global pause flag as soon as opening begins; nothing in this class clears it.
		EG_Core.GetInstance().GamePaused = true;
		EG_Core.GetInstance().PlaySound(onScreenOpenSound, onScreenOpenSound.GetVolume());
		
		minimap.UpdateMap();
		
		// Center Minimap Legend
		layoutMapLegend.Reposition();
	}

	protected override void OnOpenFinished()
	{
		base.OnOpenFinished();
		
		infoPanelUI.Refresh();
		
		EnableControls();
		
		navigation.SelectFirstItem();
		
		minimap.UpdateMap();
		
		canPressA = true;
		canPressB = true;
		
		// On return from options, the close callback is null because ButtonOptions parked it, so
		// it is restored from the temporary field here.
		if (onScreenCloseDoneCustomAction == null && onScreenCloseDoneTmp != null)
		{
			onScreenCloseDoneCustomAction = onScreenCloseDoneTmp;
		}
	}
	
	protected override void OnCloseFinished()
	{
		if (onScreenCloseDoneCustomAction != null)
		{
			onScreenCloseDoneCustomAction.Invoke();
		}
		
		base.OnCloseFinished();
	}

	protected override void Button_DPAD_UP(bool ispressed, int controllerId)
	{
		if (ispressed == false)
		{
			return;
		}
		
		navigation.Navigate(EG_Navigation.Buttons.UP);
	}
	
	protected override void Button_DPAD_DOWN(bool ispressed, int controllerId)
	{
		if (ispressed == false)
		{
			return;
		}
		
		navigation.Navigate(EG_Navigation.Buttons.DOWN);
	}
	
	protected override void Button_UP(bool ispressed, int controllerId)
	{
		if (ispressed == false)
		{
			return;
		}
		
		navigation.Navigate(EG_Navigation.Buttons.UP);
	}
	
	protected override void Button_DOWN(bool ispressed, int controllerId)
	{
		if (ispressed == false)
		{
			return;
		}
		
		navigation.Navigate(EG_Navigation.Buttons.DOWN);
	}
	
	protected override void Button_B(bool ispressed, int controllerId)
	{
		if (ispressed == false) return;
		// Clearing canPressB after ButtonContinue limits B to one resume per opening, until
		// OnOpenFinished re-arms it.
		if (!canPressB) return;
		ButtonContinue();
		canPressB = false;
	}
	
	protected override void Button_A(bool ispressed, int controllerId)
	{
		if (ispressed == false)
		{
			return;
		}
		if (!canPressA) return;
		DoActionWithItemSelected();
		canPressA = false;
	}
	
	//---------------------------
	// Private functions
	//---------------------------
	private void ButtonContinue()
	{
		if (!controlsEnabled) return;
		
		EG_Core.GetInstance().PlaySound(buttonActionTrue, buttonActionTrue.GetVolume());
		
		DisableControls();
		
		// Restores a callback parked by ButtonOptions, so this pop runs the caller's close action.
		if (onScreenCloseDoneTmp != null)
		{
			onScreenCloseDoneCustomAction = onScreenCloseDoneTmp;
		}
		EG_Core.GetInstance().PopScreen();
	}

	public override void DisableScreen()
	{
		onScreenCloseDoneTmp = null;
		onScreenCloseDoneCustomAction = null;
		// After this, LoadScene needs Init to set the controller again before it can reach
		// ExitGameToMenu.
		gameplayController = null;
		base.DisableScreen();
	}

	private void ButtonOptions()
	{
		DisableControls();

		OptionsScreen options = EG_Core.GetInstance().GetScreen<OptionsScreen>("OptionsInGameScreen");
		options.Init(ReopenScreen);
		
		// Parks the close callback and nulls it, so closing this screen to show options runs
		// nothing. ReopenScreen, given to the options screen, pushes this screen back, and
		// OnOpenFinished then restores the callback.
		onScreenCloseDoneTmp = onScreenCloseDoneCustomAction;
		Debug.LogError(onScreenCloseDoneTmp);
		onScreenCloseDoneCustomAction = null;
		
		EG_Core.GetInstance().PushScreen(options);
	}

	private void ButtonExit()
	{
		ExitGame();
	}

	private void ReopenScreen()
	{
		EG_Core.GetInstance().PushScreen(this);
	}
	
	private void ExitGame()
	{
		DisableControls();
		LoadScene();
	}

	private void LoadScene()
	{
		EG_Core.GetInstance().StopAllTimers();
		// Passing null reuses the level-complete teardown, whose handler ignores its message: it
		// destroys the minimap and removes the subscriptions before the game returns to the menu.
		OnNewLevelLoaded(null);
		gameplayController.ExitGameToMenu();
	}

	private void OnNewLevelLoaded(EG_MessageLevelComplete message)
	{
		// A minimap must exist here; once it is nulled, the next Init builds a new one for the
		// then-current level number.
		Destroy(minimap.gameObject);
		minimap = null;
			
		EG_MessagesController<EG_MessageMissionObjectiveAdded>.RemoveObserver((int) GameEnums.MessageTypes.MissionObjectiveAdded, OnObjectiveReceived);
		EG_MessagesController<EG_MessageMissionObjectiveCompleted>.RemoveObserver((int) GameEnums.MessageTypes.MissionObjectiveCompleted, OnObjectiveCompleted);
		EG_MessagesController<EG_MessageLevelComplete>.RemoveObserver((int) GameEnums.MessageTypes.LevelComplete, OnNewLevelLoaded);
	}
	
	private void OnObjectiveReceived(EG_MessageMissionObjectiveAdded message)
	{
		minimap.ShowObjective((int) message.MissionNumber);
	}
	
	private void OnObjectiveCompleted(EG_MessageMissionObjectiveCompleted message)
	{
		minimap.HideObjective((int) message.MissionNumber);
	}
	
	public void Restart()
	{
		// The minimap is null after a level completion or exit, so in that case Restart does
		// nothing.
		if (minimap != null)
		{
			minimap.HideAllObjectives();
		}
	}
}
