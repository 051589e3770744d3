/*
 * Lists the current user's bosses as lockable entries and starts a boss rush on the one picked.
 * Init locks each entry whose boss is not completed. Picking an unlocked entry stores the choice
 * in the user's boss progression and in bossSelected. If the user has no character data, the
 * screen pushes CharacterSelectionBossRushScreen, which later reads the choice back through
 * GetBossSelected. Otherwise it pops every screen and, 0.45 seconds later, fades in the loading
 * screen and loads a BossRushScene.
 */
using System;
using welvalin.welvalin.core;
using welvalin.welvalin.data;
using welvalin.welvalin.ui;

public class BossRushSelectionScreen : welvalin.welvalin.ui.EG_ScreenGamepad
{
	/// <summary>
	/// CharacterSelectionBossRushScreen reads this when it loads the boss scene, so it must still
	/// hold the last index stored by BossAction.
	/// </summary>
	public int GetBossSelected => bossSelected;

	[UnityEngine.SerializeField] private ProfileBossRushUI[] profileBossUis;
	[UnityEngine.SerializeField] private InfoButtonsPanelUI infoPanelUI;

	[UnityEngine.Header("Audio")] 
	[UnityEngine.SerializeField]
	private welvalin.welvalin.audio.AudioFile buttonActionTrue;
	[UnityEngine.SerializeField] 
	private welvalin.welvalin.audio.AudioFile buttonActionFalse;
	[UnityEngine.SerializeField] 
	private welvalin.welvalin.audio.AudioFile onScreenOpenSound;
	
	/// <summary>
	/// Index into the user's boss list, 0 to 3 through the four boss handlers. It stays 0 until a
	/// boss is chosen.
	/// </summary>
	private int bossSelected;
	
	public override void InitDefault()
	{
		base.InitDefault();

		welvalin.welvalin.util.EG_Singleton<welvalin.EG_Core>.GetInstance().SetId(buttonActionFalse);
		welvalin.welvalin.util.EG_Singleton<welvalin.EG_Core>.GetInstance().SetId(buttonActionTrue);
		welvalin.welvalin.util.EG_Singleton<welvalin.EG_Core>.GetInstance().SetId(onScreenOpenSound);
	}

	public void Init (Action onclosed = null)
	{
		onScreenCloseDoneCustomAction = onclosed;
		
		navigationGamepad.SetButtonCallbacks(Button_A, Button_B, Button_DPAD_LEFT,
			Button_DPAD_RIGHT, Button_UP,Button_DOWN);
		
		navigation.DeselectAllItems();
		
		// Each boss in the user's progression gets one entry, so profileBossUis needs at least
		// that many elements. An entry is locked while its boss is not completed and takes the
		// boss number as its id.
		for (int i = 0; i < welvalin.welvalin.util.EG_Singleton<DataDDBB>.GetInstance()
			.GetCurrentUserData.GetUser.GetBossProgression.GetAllBosses().Count; i++)
		{
			profileBossUis[i].SetLock(!welvalin.welvalin.util.EG_Singleton<DataDDBB>.GetInstance()
				.GetCurrentUserData.GetUser.GetBossProgression.GetAllBosses()[i].GetIsCompleted);
			profileBossUis[i].SetId(welvalin.welvalin.util.EG_Singleton<DataDDBB>.GetInstance()
				.GetCurrentUserData.GetUser.GetBossProgression.GetAllBosses()[i].GetNumber);
		}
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

		EnableControls();
		infoPanelUI.Refresh();
		// Input is enabled and the first entry selected only after the open transition has
		// finished.
		navigation.SelectFirstItem();
	}

	protected override void OnCloseFinished()
	{
		base.OnCloseFinished();

		if (onScreenCloseDoneCustomAction != null)
		{
			onScreenCloseDoneCustomAction();
			onScreenCloseDoneCustomAction = null;
		}
	}

	#region GAMEPAD_CONTROLS 
	protected override void Button_DPAD_LEFT(bool ispressed, int controllerId)
	{
		if(!ispressed)return;

		navigation.Navigate(welvalin.welvalin.ui.EG_Navigation.Buttons.LEFT);
	}

	protected override void Button_DPAD_RIGHT(bool ispressed, int controllerId)
	{
		if(!ispressed)return;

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
		if(!ispressed) return;
		
		welvalin.welvalin.util.EG_Singleton<welvalin.EG_Core>.GetInstance().PlaySound(buttonActionTrue,
			buttonActionTrue.GetVolume());
		
		DoActionWithItemSelected();
	}

	protected override void Button_B(bool ispressed, int controllerId)
	{
		if (!ispressed) return;

		welvalin.welvalin.util.EG_Singleton<welvalin.EG_Core>.GetInstance().PlaySound(buttonActionFalse,
			buttonActionFalse.GetVolume());
		DisableControls();
		// The screen leaves by popping itself rather than through CloseScreen. Input is disabled
		// first so no further press acts during the pop.
		welvalin.welvalin.util.EG_Singleton<welvalin.EG_Core>.GetInstance().PopScreen();
	}
	#endregion

	#region BUTTONS_CALLBACKS
	private void ButtonBoss1()
	{
		// Each handler checks the entry matching its fixed index, 0 to 3. A locked entry only
		// plays the refusal sound and leaves input on. An unlocked entry disables input before
		// BossAction, so a second press cannot start it again.
		if (!profileBossUis[0].GetLocked)
		{
			DisableControls();
			BossAction(0);
		}
		else
		{
			welvalin.welvalin.util.EG_Singleton<welvalin.EG_Core>.GetInstance().PlaySound(buttonActionFalse,
				buttonActionFalse.GetVolume());
		}
	}

	private void ButtonBoss2()
	{
		if (!profileBossUis[1].GetLocked)
		{
			DisableControls();
			BossAction(1);
		}
		else
		{
			welvalin.welvalin.util.EG_Singleton<welvalin.EG_Core>.GetInstance().PlaySound(buttonActionFalse,
				buttonActionFalse.GetVolume());
		}
	}
	
	private void ButtonBoss3()
	{
		if (!profileBossUis[2].GetLocked)
		{
			DisableControls();
			BossAction(2);
		}
		else
		{
			welvalin.welvalin.util.EG_Singleton<welvalin.EG_Core>.GetInstance().PlaySound(buttonActionFalse,
				buttonActionFalse.GetVolume());
		}
	}
	
	private void ButtonBoss4()
	{
		if (!profileBossUis[3].GetLocked)
		{
			DisableControls();
			BossAction(3);
		}
		else
		{
			welvalin.welvalin.util.EG_Singleton<welvalin.EG_Core>.GetInstance().PlaySound(buttonActionFalse,
				buttonActionFalse.GetVolume());
		}
	}
	#endregion

	#region LOAD_GAME_METHODS
	/// <summary>
	/// Looks up the character data for the current user's character id. BossAction treats a null
	/// result as "no character yet" and sends the player to character selection.
	/// </summary>
	private EntityData IsNewProfile()
	{
		return welvalin.welvalin.util.EG_Singleton<DataDDBB>.GetInstance()
			.GetCharacterData(welvalin.welvalin.util.EG_Singleton<DataDDBB>.GetInstance().GetCurrentUserData.GetUser.GetCharacterId);
	}

	private void BossAction(int bossNumber)
	{
		var user = IsNewProfile();
		
		welvalin.welvalin.util.EG_Singleton<welvalin.welvalin.data.DataDDBB>.GetInstance().GetCurrentUserData.GetUser.GetBossProgression.Set(
			welvalin.welvalin.util.EG_Singleton<welvalin.welvalin.data.DataDDBB>.GetInstance().GetCurrentUserData.GetUser.GetBossProgression.GetAllBosses()[bossNumber]);
		
		// Stored before either branch, because the character selection path reads it back later
		// through GetBossSelected.
		bossSelected = bossNumber;
		
		if (user == null)
		{
			// This screen's sub-animations close before the character screen is initialised and
			// pushed on top.
			PlaySubAnimationsClose();
			
			var screen = welvalin.welvalin.util.EG_Singleton<welvalin.EG_Core>.GetInstance().GetScreen<CharacterSelectionBossRushScreen>();
			screen.Init();
		
			welvalin.welvalin.util.EG_Singleton<welvalin.EG_Core>.GetInstance().PushScreen(screen);
		}
		else
		{
			EntityData tempUser = user.Clone();
			tempUser.SetUniqueId(0);
			tempUser.SetControllerId(0);
			
			// Chooses which loading screen the core shows. LoadDelayedBoss fades it in later.
			welvalin.welvalin.util.EG_Singleton<welvalin.EG_Core>.GetInstance().SetLoadingScreen(welvalin.welvalin.util.EG_Singleton<InspectorStorage>.GetInstance().GetLoadingScreen);

			LoadSceneBoss();
		}
	}
	
	private void LoadSceneBoss()
	{
		welvalin.welvalin.util.EG_Singleton<welvalin.EG_Core>.GetInstance().GetScreen<MenuScreen>().DisableBackgrounds();
		
		welvalin.welvalin.util.EG_Singleton<welvalin.EG_Core>.GetInstance().PopAllScreens();
		
		// The scene load waits 0.45 seconds after every screen is popped. The callback reaches
		// this instance through the timer's Context, which is the this passed here.
		welvalin.welvalin.util.EG_Singleton<welvalin.EG_Core>.GetInstance().StartTimer(0.45f, this, cacheAction =>
		{
			(cacheAction.Context as BossRushSelectionScreen).LoadDelayedBoss();
		});
	}
	
	private void LoadDelayedBoss()
	{
		// The loading screen fades in with the localized loading text before the new BossRushScene
		// is handed to the core.
		welvalin.welvalin.util.EG_Singleton<welvalin.EG_Core>.GetInstance().FadeInLoadingScreen(
			welvalin.welvalin.util.EG_Singleton<welvalin.EG_Core>.GetInstance().GetString(Constants.NakedStrings.LoadingText),
			null, 0.5f, 0f);

		var bossRushScene = new BossRushScene();
		
		welvalin.welvalin.util.EG_Singleton<welvalin.EG_Core>.GetInstance().LoadNewScene(bossRushScene);
	}
	#endregion
}
