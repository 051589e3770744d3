/*
 * Lets the player pick one of the first two Players-group characters before a normal game. The
 * flow matches the boss rush version. Init rebuilds the list and shows the first character, and
 * directions choose panel 0 or 1. B pops the screen after 0.1 seconds. A pops every screen and,
 * 0.45 seconds later, creates the user and loads a GameplayScene. Unlike the boss rush path, it
 * uses the custom loading screen and sets no boss.
 */
using System;
using System.Collections.Generic;
using welvalin.welvalin.audio;
using welvalin.welvalin.core;
using welvalin.welvalin.data;
using welvalin.welvalin.ui;

public class CharacterSelectionScreen : welvalin.welvalin.ui.EG_ScreenGamepad
{
	[UnityEngine.SerializeField] 
	private InfoButtonsPanelUI infoPanelUI;
	[UnityEngine.SerializeField] private CharacterUIPanelElement[] charactersUI;
	
	[UnityEngine.Header("Sound")]
	[UnityEngine.SerializeField] private AudioFile buttonActionTrue;
	[UnityEngine.SerializeField] private AudioFile buttonActionFalse;
	[UnityEngine.SerializeField] private AudioFile onScreenOpenSound;
	
	/// <summary>
	/// Index of the chosen character, 0 or 1, used for both characters and charactersUI.
	/// </summary>
	private int charSelectedId;
	/// <summary>
	/// The controller behind the last A, B or direction press. LoadGame gives it to the new user.
	/// </summary>
	private int controllerId;

	private List<EntityData> characters = new List<EntityData>();
	
	public override void InitDefault()
	{
		base.InitDefault();

		welvalin.welvalin.util.EG_Singleton<welvalin.EG_Core>.GetInstance().SetId(buttonActionFalse);
		welvalin.welvalin.util.EG_Singleton<welvalin.EG_Core>.GetInstance().SetId(buttonActionTrue);
		welvalin.welvalin.util.EG_Singleton<welvalin.EG_Core>.GetInstance().SetId(onScreenOpenSound);
	}
	
	public void Init ()
	{
		navigation.DeselectAllItems();
		
		navigationGamepad.SetButtonCallbacks(Button_A, Button_B,
			Button_DPAD_LEFT, Button_DPAD_RIGHT, Button_LEFT, Button_RIGHT);

		characters.Clear();

		// Keeps only the Players group, in data order. At least two heroes must exist, since panel
		// indices 0 and 1 are used.
		for (int i = 0; i < welvalin.welvalin.util.EG_Singleton<DataDDBB>.GetInstance().GetCharactersData.Count; i++)
		{
			if (welvalin.welvalin.util.EG_Singleton<DataDDBB>.GetInstance()
				.GetCharactersData[i].GetGroupType == GameEnums.GroupTypes.Players)
			{
				characters.Add(welvalin.welvalin.util.EG_Singleton<DataDDBB>.GetInstance()
					.GetCharactersData[i]);
			}
		}
		
		// The first character's name and its description, keyed by class name plus the Description
		// suffix, go into panel 0, and the selection resets to 0.
		var text = welvalin.welvalin.util.EG_Singleton<welvalin.EG_Core>.GetInstance().GetString(characters[0].GetClassName);
		var desc = welvalin.welvalin.util.EG_Singleton<welvalin.EG_Core>.GetInstance().GetString(
			characters[0].GetClassName + Constants.NakedStrings.Description);
		
		charactersUI[0].Init(text, desc);
		charSelectedId = 0;

		DeselectCurrentItem();
	}
	
	public override void Destroy()
	{
		base.Destroy();

		characters.Clear();

		if (charactersUI != null)
		{
			Array.Clear(charactersUI, 0, charactersUI.Length);
		}

		// Init and the panel handlers index charactersUI, so they must not run after this.
		charactersUI = null;
	}

	protected override void OnOpening()
	{
		base.OnOpening();
		
		welvalin.welvalin.util.EG_Singleton<welvalin.EG_Core>.GetInstance().PlaySound(onScreenOpenSound,
			onScreenOpenSound.GetVolume());
	}

	protected override void OnOpenFinished()
	{
		base.OnOpenFinished();
		
		infoPanelUI.Refresh();
		navigation.SelectFirstItem();
	}
	
	protected override void OnSubAnimationsOpenDone()
	{
		base.OnSubAnimationsOpenDone();

		// Input comes on only when the sub-animations end, not when the open transition finishes.
		EnableControls();
	}

	#region GAMEPAD_METHODS
	protected override void Button_DPAD_LEFT(bool ispressed, int controllerId)
	{
		if(!ispressed) return;

		this.controllerId = controllerId;

		// The selected panel changes first, then the navigation highlight moves.
		SelectCharacter(-1);
		
		navigation.Navigate(welvalin.welvalin.ui.EG_Navigation.Buttons.LEFT);
	}

	protected override void Button_DPAD_RIGHT(bool ispressed, int controllerId)
	{
		if(!ispressed) return;

		this.controllerId = controllerId;

		SelectCharacter(1);
		
		navigation.Navigate(welvalin.welvalin.ui.EG_Navigation.Buttons.RIGHT);
	}

	protected override void Button_LEFT(bool ispressed, int controllerId)
	{
		Button_DPAD_LEFT(ispressed, controllerId);
	}

	protected override void Button_RIGHT(bool ispressed, int controllerId)
	{
		Button_DPAD_RIGHT(ispressed, controllerId);
	}

	protected override void Button_A(bool ispressed, int controllerId)
	{
		if(!ispressed)return;

		this.controllerId = controllerId;
		
		ButtonOkCharacter();
	}

	protected override void Button_B(bool ispressed, int controllerId)
	{
		if(!ispressed)return;
		
		this.controllerId = controllerId;
		
		ButtonBackToClose();
	}
	#endregion

	#region BUTTONS_CALLBACKS
	private void CharacterPanel1Button()
	{
		charSelectedId = 0;
		
		var text = welvalin.welvalin.util.EG_Singleton<welvalin.EG_Core>.GetInstance().GetString(characters[charSelectedId].GetClassName);
		var desc = welvalin.welvalin.util.EG_Singleton<welvalin.EG_Core>.GetInstance().GetString(
			characters[charSelectedId].GetClassName + Constants.NakedStrings.Description);
		
		// Rewrites only the chosen panel; the other panel keeps its previous text.
		charactersUI[charSelectedId].Init(text, desc);
	}

	private void CharacterPanel2Button()
	{
		charSelectedId = 1;
		
		var text = welvalin.welvalin.util.EG_Singleton<welvalin.EG_Core>.GetInstance().GetString(characters[charSelectedId].GetClassName);
		var desc = welvalin.welvalin.util.EG_Singleton<welvalin.EG_Core>.GetInstance().GetString(
			characters[charSelectedId].GetClassName + Constants.NakedStrings.Description);
		
		charactersUI[charSelectedId].Init(text, desc);
	}

	private void ButtonOkCharacter()
	{
		PrepareToLoad();
	}
	
	private void ButtonBackToClose()
	{
		DisableControls();
		
		// Input is disabled immediately, and the pop follows 0.1 seconds later through the timer's
		// Context.
		welvalin.welvalin.util.EG_Singleton<welvalin.EG_Core>.GetInstance().StartTimer(0.1f, this, cacheAction =>
		{
			(cacheAction.Context as CharacterSelectionScreen).CloseScreenButton();
		});
	}
	#endregion
	
	private void SelectCharacter(int direction)
	{
		// Mathf.Sign gives 1 for 0 as well as for positives, so only negative directions select
		// panel 0.
		if (UnityEngine.Mathf.Sign(direction) == 1)
		{
			charSelectedId = 1;
			CharacterPanel2Button();
			return;
		}
		
		charSelectedId = 0;
		CharacterPanel1Button();
	}
	
	private void CloseScreenButton()
	{
		DisableControls();
		DeselectCurrentItem();
		
		welvalin.welvalin.util.EG_Singleton<welvalin.EG_Core>.GetInstance().PopScreen();
	}

	private void DeselectCurrentItem()
	{
		navigation.DeselectItem();
	}

	private void PrepareToLoad()
	{
		DisableControls();
		ShowCounterToLoadGame();
	}

	private void ShowCounterToLoadGame()
	{
		DeselectCurrentItem();

		welvalin.welvalin.util.EG_Singleton<welvalin.EG_Core>.GetInstance().PlaySound(buttonActionTrue,
			buttonActionTrue.GetVolume());
		
		// The custom loading screen is set here, unlike the boss rush flow, which uses the plain
		// one.
		welvalin.welvalin.util.EG_Singleton<welvalin.EG_Core>.GetInstance().SetLoadingScreen(welvalin.welvalin.util.EG_Singleton<InspectorStorage>.GetInstance().GetCustomLoadingScreen);
		
		DisableAll();
	}
	
	private void DisableAll()
	{
		welvalin.welvalin.util.EG_Singleton<welvalin.EG_Core>.GetInstance().GetScreen<MenuScreen>().DisableBackgrounds();
		
		welvalin.welvalin.util.EG_Singleton<welvalin.EG_Core>.GetInstance().PopAllScreens();
		
		// All screens are popped before the 0.45 second wait. The callback then reaches this
		// instance via Context.
		welvalin.welvalin.util.EG_Singleton<welvalin.EG_Core>.GetInstance().StartTimer(0.45f, this, cacheAction =>
		{
			(cacheAction.Context as CharacterSelectionScreen).LoadGame();
		});
	}
	
	private void LoadGame()
	{
		// The chosen entry takes its panel index as unique id and the last pressing controller
		// before it is passed to CreateUser.
		characters[charSelectedId].SetUniqueId((uint) charSelectedId);
		characters[charSelectedId].SetControllerId(controllerId);
        
		welvalin.welvalin.util.EG_Singleton<DataDDBB>.GetInstance().CreateUser(
			characters[charSelectedId]);

		LoadScene();
	}
	
	private void LoadScene()
	{
		// The loading screen fades in with the localized loading text, then the gameplay scene is
		// loaded.
		welvalin.welvalin.util.EG_Singleton<welvalin.EG_Core>.GetInstance().FadeInLoadingScreen(
			welvalin.welvalin.util.EG_Singleton<welvalin.EG_Core>.GetInstance().GetString(Constants.NakedStrings.LoadingText),
			null, .6f, .1f);

		var gameplayScene = new GameplayScene();
        
		welvalin.welvalin.util.EG_Singleton<welvalin.EG_Core>.GetInstance().LoadNewScene(gameplayScene);
	}
}
