/*
 * The main menu screen. Init asks Steam for the current stats and decides from the current user's
 * level progress whether the Continue button is shown, then moves the bottom decoration to match.
 * D-pad input moves the selection and caches the selected button's name. Action handlers disable
 * controls and play the close sub-animation, and OnSubAnimationsCloseDone turns the selected name
 * into the next screen or a gameplay scene load. Play asks for confirmation through a popup when
 * progress already exists, and Boss Rush stays locked until every level is completed.
 */
using UnityEngine;
using UnityEngine.UI;
using welvalin;
using welvalin.welvalin.audio;
using welvalin.welvalin.ui;
using System;
using welvalin.welvalin.core;
using welvalin.welvalin.data;
using welvalin.welvalin.util;


public class MenuScreen : EG_ScreenGamepad
{

    /// <summary>
    /// Starts true, so the first Init runs the username setup. OnSubAnimationsOpenDone clears it
    /// after scheduling the one-time grid reposition, so that reposition happens only on the first
    /// open.
    /// </summary>
    private bool platformDone = true;
    /// <summary>
    /// Compared in TakeActionBasedOnButton against "ButtonPlay", "ButtonOptions", "ButtonBossRush"
    /// and "ButtonContinue"; any other name leads to no action.
    /// </summary>
    private string buttonSelectedNameId = "";
    /// <summary>
    /// Y positions for the bottom decoration: the Start value is used when Continue is hidden and
    /// the Continue value when it is shown.
    /// </summary>
    private int positionElementPCStart = -110;
    private int positionElementPCContinue = -195;
    private int positionElementConsolesStart = -15;
    private int positionElementConsolesContinue = -105;

    [SerializeField] private GameObject mainBackgroundForMenus;
    [SerializeField] private UIGrid layoutButtons;
    [SerializeField] private UISprite lockBossButtonImg;
    [SerializeField] private UINavItemButtonNGUI buttonContinue;
    [SerializeField] private Transform decorationBottomElement;
    [SerializeField] private TweenedNGUIPositionOpenCloseFX decorationBottomAnimation;
    [SerializeField] private UsernameUI usernameUI;


    [Header("Audio")]
    [SerializeField] private AudioFile buttonActionTrue;
    [SerializeField] private AudioFile buttonActionFalse;
    [SerializeField] private AudioFile onScreenOpenSound;
    [SerializeField] private AudioFile music;



    /// <summary>
    /// Set the first time Init runs, so the username refresh below never repeats on later Init
    /// calls.
    /// </summary>
    private bool platformAdjusted = false;
    private PopupScreen popupScreen;
    /// <summary>
    /// Current y of the bottom decoration. It is written together with its localPosition and the
    /// open position of its animation.
    /// </summary>
    private int positionDynamicSelected = 0;

    [SerializeField] private NewsletterScript newsletterScript;

    public bool gameIntent = false;

    public void DisableBackgrounds()
    {
        mainBackgroundForMenus.SetActive(false);
    }

    public override void InitDefault()
    {
        base.InitDefault();
        // The three sound files are passed to EG_Core.SetId here; music is not.
        EG_Core.GetInstance().SetId(buttonActionTrue);
        EG_Core.GetInstance().SetId(buttonActionFalse);
        EG_Core.GetInstance().SetId(onScreenOpenSound);
    }

    public void RequestCurrentStats()
    {
        // Until SteamManager is initialized, Unity's Invoke calls this method again after 0.5 s,
        // repeating until the check passes. After that it logs the request result once.
        if(SteamManager.Initialized)
        {
            Debug.LogError("REQUEST CURRENT STATS RESUTL: " +Steamworks.SteamUserStats.RequestCurrentStats());
        }
        else
        {
            Invoke("RequestCurrentStats", 0.5f);
        }
    }

    public void Init()
    {
        RequestCurrentStats();
        // Fetched once and cached, because ShowPopupScreen uses it without a null check.
        if (popupScreen == null)
        {
            popupScreen = EG_Core.GetInstance().GetScreen<PopupScreen>("PopupScreen");
        }
        mainBackgroundForMenus.SetActive(true);
        
        
        // Binds A, the d-pad and up/down to their handlers; Button_Y is not in this array.
        navigationGamepad.SetButtonCallbacks(new Action<bool,int>[] { Button_A, Button_DPAD_UP, Button_DPAD_DOWN, Button_UP, Button_DOWN });
        navigation.DeselectAllItems();
        if(!platformAdjusted && platformDone)
        {
            platformDone = true;
            platformAdjusted = true;
            usernameUI.HideSwitchUserGO();
            // The name is cleared first and then set to the current user's name.
            usernameUI.UpdateUsername("");
            usernameUI.UpdateUsername(EG_Core.GetInstance().GetUserName);
            usernameUI.ShowSwitchUserGO();
            usernameUI.HideImage();

            positionDynamicSelected = positionElementPCStart;
        }

        // Continue appears when level data exists and either all levels are completed or the level
        // number is above 1. For example, level 1 uncompleted hides it, and level 3 shows it.
        if (DataDDBB.GetInstance().GetCurrentUserData.GetUser.GetLevel != null && DataDDBB.GetInstance().GetCurrentUserData.GetUser.GetLevel.GetAllLevelsCompleted)
        {
            SetContinueButton();
        }
        else if (DataDDBB.GetInstance().GetCurrentUserData.GetUser.GetLevel != null && DataDDBB.GetInstance().GetCurrentUserData.GetUser.GetLevel.GetLevelNumber > 1)
        {
            SetContinueButton();
        }
        else
        {
            // Hiding Continue also removes it from navigation, so d-pad movement skips it. The
            // decoration then drops to -110, the same value as positionElementPCStart.
            buttonContinue.gameObject.SetActive(false);
            navigation.RemoveItem(buttonContinue);
            positionDynamicSelected = -110;
            decorationBottomElement.localPosition = new Vector3(590f, positionDynamicSelected, 0);
            decorationBottomAnimation.SetOpenPosition(new Vector3(590f, positionDynamicSelected, 0));
            layoutButtons.repositionNow = true;
        }

        // The lock icon uses the inverse of the check in ButtonBossRush: it is shown when there is
        // no level data or not all levels are completed.
        lockBossButtonImg.enabled = DataDDBB.GetInstance().GetCurrentUserData.GetUser.GetLevel == null || !DataDDBB.GetInstance().GetCurrentUserData.GetUser.GetLevel.GetAllLevelsCompleted;

        EG_Core.GetInstance().GetGamepad().InitDefaultControls(false, true);
    }

    /// <summary>
    /// Runs the same steps as the ButtonPlay branch of TakeActionBasedOnButton; the string
    /// parameter is ignored.
    /// </summary>
    public void LoadCharacterSelection(string dummy = "")
    {
        CharacterSelectionScreen screen = EG_Core.GetInstance().GetScreen<CharacterSelectionScreen>();
		screen.Init();
		EG_Core.GetInstance().PushScreen(screen);
    }

    /// <summary>
    /// Drops the serialized references before the base screen tears itself down.
    /// </summary>
    public override void Destroy()
    {
        decorationBottomAnimation = null;
        decorationBottomElement = null;
        usernameUI = null;

        mainBackgroundForMenus = null;
        layoutButtons = null;
        lockBossButtonImg = null;
        buttonContinue = null;
        buttonActionFalse = null;	
        buttonActionTrue = null;
        onScreenOpenSound = null;
        base.Destroy();
    }

    private void SetContinueButton()
    {
        // Init can run again while Continue is already at index 0, so this early return stops it
        // being inserted twice. It assumes navigation holds at least one item.
        if(navigation.GetItem(0).GetName().Equals("ButtonContinue"))
        {
            return;
        }
        positionDynamicSelected = positionElementPCContinue;
        
        buttonContinue.gameObject.SetActive(true);
        // Inserting at index 0 puts Continue at the top. repositionNow below makes the grid lay
        // the buttons out again.
        navigation.AddItemAtPosition(buttonContinue,0);
        decorationBottomElement.localPosition = new Vector3(590f, positionDynamicSelected, 0);
        decorationBottomAnimation.SetOpenPosition(new Vector3(590f, positionDynamicSelected, 0));
        layoutButtons.repositionNow = true;
    }
    

    protected override void OnOpening()
    {
        base.OnOpening();

        EG_Core.GetInstance().PlaySound(onScreenOpenSound, onScreenOpenSound.GetVolume(), false);
    }

    private void RepositionElements()
    {
        layoutButtons.repositionNow = true;
    }

    protected override void OnSubAnimationsOpenDone()
    {
        base.OnSubAnimationsOpenDone();
        EnableControls();

        // An index of -1 means nothing is selected, as after DeselectAllItems in Init. The first
        // item is selected so the cached name below is valid.
        if (navigation.GetIndex() == -1)
        {
            navigation.SelectFirstItem();
        }

        // Cache the selected name now; the close animation later dispatches on this string.
        buttonSelectedNameId = navigation.GetItemSelectedName(navigation.GetIndex());

        if (platformDone)
        {
            platformDone = false;
            // After 0.1 s the timer's Context is cast back to MenuScreen to reposition the grid.
            EG_Core.GetInstance().StartTimer(0.1f, this, (cacheAction) => {
                MenuScreen aux = (cacheAction.Context as MenuScreen);
                aux.RepositionElements();
            });
            
        }
    }

    private void OnChangeUser()
    {
        DisableBackgrounds();
        
    }

    protected override void OnSubAnimationsCloseDone()
    {
        base.OnSubAnimationsCloseDone();

        // Actions run only once the close animation has finished. Every button that should lead
        // somewhere calls PlaySubAnimationsClose, and this callback turns the selected button name
        // into the next screen (a clicked item is selected without going through the d-pad cache).
        buttonSelectedNameId = navigation.GetItemSelectedName();
        TakeActionBasedOnButton();
    }

    protected override void Button_DPAD_UP(bool ispressed, int controllerId)
    {
        if (ispressed)
        {
            // The cached name is refreshed after each move so it always matches the highlighted
            // button.
            navigation.Navigate(EG_Navigation.Buttons.UP);
            buttonSelectedNameId = navigation.GetItemSelectedName(navigation.GetIndex());
        }
    }


    protected override void Button_DPAD_DOWN(bool ispressed, int controllerId)
    {
        if (ispressed)
        {
            navigation.Navigate(EG_Navigation.Buttons.DOWN);
            buttonSelectedNameId = navigation.GetItemSelectedName(navigation.GetIndex());
        }
    }

    protected override void Button_UP(bool ispressed, int controllerId)
    {
        // The non-d-pad up and down inputs forward to the d-pad handlers.
        Button_DPAD_UP(ispressed, controllerId);
    }

    protected override void Button_DOWN(bool ispressed, int controllerId)
    {
        Button_DPAD_DOWN(ispressed, controllerId);
    }

    protected override void Button_A(bool ispressed, int controllerId)
    {
        if (ispressed)
        {
            // The confirm sound plays before the selected item's action runs.
            EG_Core.GetInstance().PlaySound(buttonActionTrue, buttonActionTrue.GetVolume(), false);

            DoActionWithItemSelected();
        }
    }

    /// <summary>
    /// Y plays the confirm sound and starts the user change.
    /// </summary>
    protected override void Button_Y(bool ispressed, int controllerId)
    {
        if (ispressed)
        {
            EG_Core.GetInstance().PlaySound(buttonActionTrue, buttonActionTrue.GetVolume(), false);
            ChangeUser();
        }
    }

    private void ButtonPlay()
    {
        DisableControls();
        // Controls are disabled before the branch, so both popup paths depend on YesButton or
        // NoButton to continue. The two popup branches show the same overwrite warning.
        if (DataDDBB.GetInstance().GetCurrentUserData.GetUser.GetLevel != null && DataDDBB.GetInstance().GetCurrentUserData.GetUser.GetLevel.GetAllLevelsCompleted)
        {
            ShowPopupScreen(-1, EG_Core.GetInstance().GetString(Constants.NakedStrings.Warning), EG_Core.GetInstance().GetString(Constants.NakedStrings.OverwriteGameDescription),
                0.5f, null, new System.Action[] { YesButton, NoButton });
        }
        else if (DataDDBB.GetInstance().GetCurrentUserData.GetUser.GetLevel != null && DataDDBB.GetInstance().GetCurrentUserData.GetUser.GetLevel.GetLevelNumber > 1)
        {
            ShowPopupScreen(-1, EG_Core.GetInstance().GetString(Constants.NakedStrings.Warning), EG_Core.GetInstance().GetString(Constants.NakedStrings.OverwriteGameDescription),
                0.5f, null, new System.Action[] { YesButton, NoButton });
        }
        else
        {
            // With no saved progress, Play goes straight to the close animation, whose callback
            // opens character selection.
            PlaySubAnimationsClose();
        }
    }

    private void ButtonContinue()
    {
        DisableControls();
        PlaySubAnimationsClose();
    }

    private void ButtonOptions()
    {
        DisableControls();
        PlaySubAnimationsClose();
    }

    private void ButtonBossRush()
    {
        if (DataDDBB.GetInstance().GetCurrentUserData.GetUser.GetLevel != null && DataDDBB.GetInstance().GetCurrentUserData.GetUser.GetLevel.GetAllLevelsCompleted)
        {
            DisableControls();
            PlaySubAnimationsClose();
        }
        else
        {
            // While locked, only the reject sound plays and controls stay enabled.
            EG_Core.GetInstance().PlaySound(buttonActionFalse, buttonActionFalse.GetVolume(), false);
        }
    }

    private void ButtonExit()
    {
        DisableControls();

        // Exit skips the close animation, so TakeActionBasedOnButton never runs for it. CloseGame
        // runs after 0.1 s through the timer's Context.
        EG_Core.GetInstance().StartTimer(0.1f, this, (cacheAction) => {
            MenuScreen aux = (cacheAction.Context as MenuScreen);
            aux.CloseGame();
        });
    }

    private void ChangeUser()
    {
        DisableControls();
        // The user-login flow is opened through PortingBridgeController; no method here re-enables
        // controls afterwards.
        PortingBridgeController.GetInstance().OpenUserLogin();
    }

    private void TakeActionBasedOnButton()
    {
        // Play re-initialises character selection, while Options and Boss Rush initialise their
        // screens with null before each push.
        if (buttonSelectedNameId.Equals("ButtonPlay"))
        {
            CharacterSelectionScreen screen = EG_Core.GetInstance().GetScreen<CharacterSelectionScreen>();
            screen.Init();
            EG_Core.GetInstance().PushScreen(screen);
        }
        else if (buttonSelectedNameId.Equals("ButtonOptions"))
        {
            OptionsScreen screen = EG_Core.GetInstance().GetScreen<OptionsScreen>("OptionsScreen");
            screen.Init(null);
            EG_Core.GetInstance().PushScreen(screen);
        }
        else if (buttonSelectedNameId.Equals("ButtonBossRush"))
        {
            BossRushSelectionScreen screen = EG_Core.GetInstance().GetScreen<BossRushSelectionScreen>();
            screen.Init(null);
            EG_Core.GetInstance().PushScreen(screen);
        }
        else if (buttonSelectedNameId.Equals("ButtonContinue"))
        {
            // Continue does not push a screen; it loads the gameplay scene instead.
            LoadGame();
        }
    }

    private void CloseGame()
    {
        DisableControls();
        Application.Quit();
    }

    private void LoadGame(string dummy = "")
    {
        // The custom loading screen must be set before LoadScene fades it in.
        DisableBackgrounds();
        EG_Core.GetInstance().SetLoadingScreen(InspectorStorage.GetInstance().GetCustomLoadingScreen);
        LoadScene();
    }

    private void LoadScene()
    {
        // All screens are popped first. The gameplay scene loads 0.45 s later through the timer.
        EG_Core.GetInstance().PopAllScreens();
        EG_Core.GetInstance().StartTimer(0.45f, this, (cacheAction) => {
            MenuScreen aux = (cacheAction.Context as MenuScreen);
            aux.LoadDelayed();
        });
    }

    private void LoadDelayed()
    {
        // The loading screen fades in with the localized loading text before the new GameplayScene
        // is loaded.
        EG_Core.GetInstance().FadeInLoadingScreen(EG_Core.GetInstance().GetString(Constants.NakedStrings.LoadingText), null, 0.5f, 0f);
        GameplayScene GameScreen = new GameplayScene();
        EG_Core.GetInstance().LoadNewScene(GameScreen);
    }

    private void ShowPopupScreen(int characterIdForGamepad, string aTitle, string aMessage, float delay, UISprite icon, Action[] onpopupClosed)
    {
        // The order Init, Configure, OpenScreen is kept. ButtonPlay passes -1 as the gamepad
        // character id, a 0.5 s delay and no icon.
        popupScreen.Init(false, characterIdForGamepad);
        popupScreen.Configure(characterIdForGamepad, aTitle, aMessage , icon, delay, true, onpopupClosed);
        popupScreen.OpenScreen();
    }

    private void YesButton()
    {
        // Yes plays the close animation; its callback dispatches on the selected name, which is
        // ButtonPlay here, so character selection opens.
        PlaySubAnimationsClose();
    }

    private void NoButton()
    {
        // No only re-enables the controls that ButtonPlay disabled, which leaves the menu as it
        // was.
        EnableControls();
    }
}
