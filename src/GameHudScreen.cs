/*
 * Runs the in-game HUD. Init builds one PlayerUI per player under the pivot transforms, seeds each
 * with ammo, weapon names and coins from the weapon database, hooks up the pause and armory
 * screens, and subscribes to message-bus events. Each incoming message goes either to the PlayerUI
 * whose id matches the message's sender or target id, or to a shared panel such as missions, game
 * messages or boss bars. Opening pause or the armory disables HUD input and hides the player
 * panels. ReEnableControlsDelayed is the close callback given to both screens; it restores input,
 * clears the pause flags and shows the panels again. Destroy and DisableScreen unsubscribe and
 * tear down the spawned panels.
 */
using System;
using System.Collections.Generic;
using welvalin;
using welvalin.welvalin.ui;
using welvalin.welvalin.util;
using welvalin.welvalin.data;
using UnityEngine;
using welvalin.welvalin.game;

public class GameHudScreen : EG_ScreenGamepad
{
    /// <summary>
    /// Prefab instantiated once per player in Init; its root must carry a PlayerUI component,
    /// because GetComponent&lt;PlayerUI&gt;() is called on it directly.
    /// </summary>
    [SerializeField]
    GameObject PlayerUIPrefab;
    /// <summary>
    /// Player i's panel goes under pivot i, so there must be at least as many pivots as players.
    /// Each pivot also needs a UITable, which Init reads to force a reposition.
    /// </summary>
    [SerializeField]
    Transform[] playerUIPivots;

    [Header("UIs")]
    [SerializeField]
    GameMessagesUI gameMessagesUI;
    [SerializeField]
    MissionsUI missionsUI;
    [SerializeField]
    IntroMessagesUI introMessagesUi;
    [SerializeField]
    GameoverUI gameoverUi;
    [SerializeField]
    BossGameUI bossGameUi;
    [SerializeField]
    BossKilledUI bossKilledUi;

    /// <summary>
    /// Panels in player order, so index 0 is the first player's panel, and UpdateCredits relies on
    /// that. Only Init adds to this list; Destroy and DisableScreen empty it.
    /// </summary>
    List<PlayerUI> playerUIs = new List<PlayerUI>();

    GameplayController gameplayController;
    HubWeaponsScreen storeScreen;
    PauseGameScreen pauseGameScreen;

    /// <summary>
    /// One instance reused for every CloseArmoryUI post; SetData refills it before each post.
    /// </summary>
    EG_MessageOpenCloseArmory messageOpenCloseArmory = new EG_MessageOpenCloseArmory();

    /// <summary>
    /// Resets every sub-panel and the existing player panels for a new attempt without rebuilding
    /// them. pauseGameScreen is assigned in Init, so Init must have run first.
    /// </summary>
    public void Restart()
    {
        missionsUI.IOnRestart();
        gameMessagesUI.IOnRestart();
        introMessagesUi.IOnRestart();
        gameoverUi.Hide();
        gameoverUi.IOnRestart();
        bossGameUi.ResetUi();
        bossKilledUi.IOnRestart();
        pauseGameScreen.Restart();
        RestartPlayersUI();
    }

    /// <summary>
    /// Subscribes to messages and shows the pivots before anything else. Each call appends new
    /// panels without clearing playerUIs, so Destroy or DisableScreen has to run between two calls.
    /// </summary>
    public void Init(GameplayController gameplaycontroller, List<EntityData> playersData, string secondWeapon)
    {
        EnableMessages();
        ShowPlayersUI();

        gameplayController = gameplaycontroller;

        navigation.SelectFirstItem();

        for (int i = 0; i < playersData.Count; i++)
        {
            PlayerUI playerUI = NGUITools.AddChild(playerUIPivots[i].gameObject, PlayerUIPrefab).GetComponent<PlayerUI>();
            uint weaponAmmo = 0;
            uint weaponTotal = 0;
            uint secondAmmo = 0;
            string firstWeaponName = "";
            string secondWeaponName = "";

            // The primary weapon is Weapons[0], and only its first ammo pack feeds the HUD. If the
            // database returns null, the panel starts with zero ammo and an empty name.
            BaseWeapon bw = EG_Singleton<DataDDBB>.GetInstance().GetWeaponData(playersData[i].Weapons[0]);
            if (bw != null)
            {
                weaponAmmo = (uint)bw.AmmoPacks[0].CurrentAmmo;
                weaponTotal = (uint)bw.AmmoPacks[0].MaxAmmo;
                firstWeaponName = bw.WeaponName;
            }
            // Secondary ammo comes from each player's own secondary slot 0, but the secondary name
            // below comes from the shared secondWeapon argument. All players therefore show the
            // same secondary name.
            BaseWeapon bs = EG_Singleton<DataDDBB>.GetInstance().GetWeaponData(playersData[i].GetSecondaryWeapon(0));
            if (bs != null)
            {
                secondAmmo = (uint)bs.AmmoPacks[0].CurrentAmmo;
            }
            if (!String.IsNullOrEmpty(secondWeapon))
            {
                BaseWeapon bss = EG_Singleton<DataDDBB>.GetInstance().GetWeaponData(secondWeapon);
                if (bss != null)
                {
                    secondWeaponName = bss.WeaponName;
                }
            }
            // Coins come from the shared game logic and are cast to uint, so every player's panel
            // starts with the same value.
            playerUI.Init(playersData[i].GetUniqueId, weaponAmmo, weaponTotal, secondAmmo, (uint)gameplaycontroller.GetGameLogic.GetCoins, firstWeaponName, secondWeaponName);
            playerUIs.Add(playerUI);
        }

        for (int i = 0; i < playerUIPivots.Length; i++)
        {
            // Repositions every pivot's table, including pivots left empty when there are fewer
            // players than pivots.
            playerUIPivots[i].GetComponent<UITable>().repositionNow = true;
        }

        // START opens pause and L3 toggles the missions panel; both handlers are overridden below.
        navigationGamepad.SetButtonCallbacks(Button_START, Button_L3);

        missionsUI.Hide();
        gameMessagesUI.Hide();
        gameoverUi.Hide();
        bossGameUi.ResetUi();
        bossKilledUi.Hide();

        // The pause and store screens are taken from the core. Each receives
        // ReEnableControlsDelayed as its close callback, and navigation is made exclusive to the
        // first player's gamepad.
        pauseGameScreen = EG_Singleton<EG_Core>.GetInstance().GetScreen<PauseGameScreen>();
        pauseGameScreen.Init(gameplaycontroller, ReEnableControlsDelayed);
        pauseGameScreen.SetNavigationExclusive(true, playersData[0].GetGamepadId);

        storeScreen = EG_Singleton<EG_Core>.GetInstance().GetScreen<HubWeaponsScreen>();
        // The store is bound to GetAllAlivePlayers()[0], so at least one player must be alive when
        // Init runs.
        storeScreen.Init(EG_Singleton<DataDDBB>.GetInstance().GetPacksData, gameplaycontroller, gameplaycontroller.GetAllAlivePlayers()[0], ReEnableControlsDelayed);
        storeScreen.SetNavigationExclusive(true, playersData[0].GetGamepadId);

        navigationGamepad.SetNavigationExclusive(true, playersData[0].GetGamepadId);
    }

    /// <summary>
    /// Unsubscribes first so that no handler touches panels being destroyed. Destroying the panel
    /// GameObjects and then clearing the list keeps no stale references; base.Destroy runs last.
    /// </summary>
    public override void Destroy()
    {
        DisableMessages();
        introMessagesUi.IOnRestart();
        gameMessagesUI.IOnRestart();
        gameoverUi.IOnRestart();
        missionsUI.IOnRestart();
        bossKilledUi.IOnRestart();

        for (int i = playerUIs.Count - 1; i > -1; i--)
        {
            UnityEngine.Object.Destroy(playerUIs[i].gameObject);
        }
        playerUIs.Clear();

        base.Destroy();
    }

    /// <summary>
    /// Input is turned off before the base close logic runs.
    /// </summary>
    protected override void OnClosening()
    {
        DisableControls();

        base.OnClosening();
    }

    /// <summary>
    /// Input is enabled separately from Init, so the HUD ignores buttons until InitGame is called.
    /// </summary>
    public void InitGame()
    {
        EnableControls();
    }

    #region BUTTONS FUNCTIONS

    /// <summary>
    /// Acts only on press, not release. It is ignored while GetGameCannotBePaused is true, and both
    /// this method and OnOpenArmory set that flag, so a second START cannot push pause twice.
    /// ReEnableControlsDelayed clears the flag.
    /// </summary>
    protected override void Button_START(bool ispressed, int controllerId)
    {
        if (!ispressed)
            return;
        if (gameplayController.GetGameCannotBePaused)
            return;

        DisableControls();
        gameplayController.SetGameCannotBePaused(true);
        EG_Singleton<EG_Core>.GetInstance().PushScreen(pauseGameScreen);
        HidePlayersUI();
    }

    /// <summary>
    /// Uses the same guard as pause, so missions cannot be toggled while pause or the armory holds
    /// the game. Show(false) passes false for autoclose, so the panel stays open until L3 is
    /// pressed again.
    /// </summary>
    protected override void Button_L3(bool ispressed, int controllerId)
    {
        if (!ispressed)
            return;
        if (gameplayController.GetGameCannotBePaused)
            return;

        if (missionsUI.GetIsOpen)
        {
            missionsUI.Hide();
        }
        else if (!missionsUI.GetIsOpen)
        {
            missionsUI.Show(false);
        }
    }

    /// <summary>
    /// Disables input and hands onCompleted to the panel; nothing here re-enables controls
    /// afterwards.
    /// </summary>
    public void ShowGameOver(Action onCompleted)
    {
        DisableControls();
        gameoverUi.Show(onCompleted);
    }

    public void ShowBossKilled(Action onCompleted)
    {
        DisableControls();
        bossKilledUi.Show(onCompleted);
    }
    #endregion

    #region EVENTS

    void OnPickedUpObject(EG_MessagePickedUpObject message)
    {
        // The localized object name is wrapped between Constants.GreenColor and the closing
        // "[-][/c]" markup. Only the name is colored, not the localized prefix.
        string name = Constants.GreenColor + EG_Singleton<EG_Core>.GetInstance().GetString(message.Name) + "[-][/c]";
        gameMessagesUI.Show(EG_Singleton<EG_Core>.GetInstance().GetString(Constants.NakedStrings.PickedUpObject) + " " + name, 0F);
    }

    /// <summary>
    /// Matches by TargetId and updates the first matching panel only; a message for an unknown id
    /// still shows the text but changes no panel.
    /// </summary>
    void OnPickedUpKey(EG_MessagePickedUpKey message)
    {
        gameMessagesUI.Show(EG_Singleton<EG_Core>.GetInstance().GetString(Constants.NakedStrings.PickedUpKey), 0F);
        for (int i = 0; i < playerUIs.Count; i++)
        {
            if (playerUIs[i].GetId == message.TargetId)
            {
                playerUIs[i].AddKey((int)message.Value);
                break;
            }
        }
    }

    /// <summary>
    /// UsedKeyUI, OpenPanelDoorUI and GenericObjectUsed all carry EG_MessageObjectUsed, so the
    /// subscription id, not the payload type, decides which handler runs.
    /// </summary>
    void OnUsedKey(EG_MessageObjectUsed message)
    {
        gameMessagesUI.Show(EG_Singleton<EG_Core>.GetInstance().GetString(Constants.NakedStrings.OpenDoorWithKey), message.Time);
        for (int i = 0; i < playerUIs.Count; i++)
        {
            if (playerUIs[i].GetId == message.TargetId)
            {
                playerUIs[i].HideKey((int)message.Value);
                break;
            }
        }
    }

    void OnGenericUsedObject(EG_MessageObjectUsed message)
    {
        // message.Value is compared with MessageTypes enum values. Any value not listed below
        // shows nothing.
        switch (message.Value)
        {
            case (int)GameEnums.MessageTypes.ClearGas:
                gameMessagesUI.Show(EG_Singleton<EG_Core>.GetInstance().GetString(Constants.NakedStrings.ClearGas), message.Time);
                break;
            case (int)GameEnums.MessageTypes.LowerBridge:
                gameMessagesUI.Show(EG_Singleton<EG_Core>.GetInstance().GetString(Constants.NakedStrings.LowerBridge), message.Time);
                break;
            case (int)GameEnums.MessageTypes.UsedExplosive:
                gameMessagesUI.Show(EG_Singleton<EG_Core>.GetInstance().GetString(Constants.NakedStrings.UseExplosive), message.Time);
                break;
            case (int)GameEnums.MessageTypes.HackedComputerUI:
                gameMessagesUI.Show(EG_Singleton<EG_Core>.GetInstance().GetString(Constants.NakedStrings.HackingTerminal), message.Time);
                break;
        }
    }

    void OnUsedPanelSwitch(EG_MessageObjectUsed message)
    {
        gameMessagesUI.Show(EG_Singleton<EG_Core>.GetInstance().GetString(Constants.NakedStrings.OpenPanelDoor), message.Time);
    }

    /// <summary>
    /// Health and ammo updates match by SenderId, while key messages match by TargetId.
    /// </summary>
    void OnUpdateHealthPack(EG_MessageUpdateHealthHud message)
    {
        for (int i = 0; i < playerUIs.Count; i++)
        {
            if (playerUIs[i].GetId == message.SenderId)
            {
                playerUIs[i].SetHealth(message.Value);
                break;
            }
        }
    }

    void OnUpdateAmmo(EG_MessageUpdateAmmoHud message)
    {
        for (int i = 0; i < playerUIs.Count; i++)
        {
            if (playerUIs[i].GetId == message.SenderId)
            {
                playerUIs[i].SetAmmo(message.Value, message.MaxValue);
                break;
            }
        }
    }

    /// <summary>
    /// Handled exactly like OnUpdateAmmo; it is kept separate because it is subscribed under the
    /// ReloadAmmoUI id.
    /// </summary>
    void OnReloadAmmo(EG_MessageUpdateAmmoHud message)
    {
        for (int i = 0; i < playerUIs.Count; i++)
        {
            if (playerUIs[i].GetId == message.SenderId)
            {
                playerUIs[i].SetAmmo(message.Value, message.MaxValue);
                break;
            }
        }
    }

    void OnUpdateSecondaryAmmo(EG_MessageUpdateAmmoHud message)
    {
        for (int i = 0; i < playerUIs.Count; i++)
        {
            if (playerUIs[i].GetId == message.SenderId)
            {
                playerUIs[i].SetSecondaryAmmo(message.Value);
                break;
            }
        }
    }

    void OnUpdateAmmoType(EG_MessageUpdateAmmoTypeHud message)
    {
        for (int i = 0; i < playerUIs.Count; i++)
        {
            if (playerUIs[i].GetId == message.SenderId)
            {
                // ChangeAmmoType runs before SetAmmoType, so the new type is set before its counts
                // and infinite flag are applied.
                playerUIs[i].ChangeAmmoType(message.AmmoTypeName, message.Direction);
                playerUIs[i].SetAmmoType(message.Value, message.MaxValue, message.IsInfinite);
                break;
            }
        }
    }

    void OnChangeWeapon(EG_MessageChangeWeaponUI message)
    {
        for (int i = 0; i < playerUIs.Count; i++)
        {
            if (playerUIs[i].GetId == message.SenderId)
            {
                playerUIs[i].ChangeWeapon(message.WeaponName, message.MaxAmmo, message.IsInfinite);
                break;
            }
        }
    }

    public void AddMission(string message, uint id, uint maxAmount)
    {
        missionsUI.AddMission(message, id, maxAmount);
    }

    public void AddSecondaryMission(string message, uint id, uint maxAmount)
    {
        missionsUI.AddSecondaryMission(message, id, maxAmount);
    }

    public void MissionCompleted(uint id)
    {
        missionsUI.MissionCompleted(id);
    }

    public void MissionUpdate(uint id, uint value)
    {
        missionsUI.MissionUpdate(id, value);
    }

    public void ShowMissions(bool autoclose = false)
    {
        missionsUI.Show(autoclose);
    }

    public void HideMissions()
    {
        missionsUI.Hide();
    }

    /// <summary>
    /// Credits only reach the first player's panel, so Init must have created at least one panel.
    /// </summary>
    public void UpdateCredits(int value)
    {
        playerUIs[0].OnSetCredits(value);
    }
    #endregion

    #region PLAYER UI

    void RestartPlayersUI()
    {
        for (int i = 0; i < playerUIs.Count; i++)
        {
            playerUIs[i].Restart();
        }
    }

    /// <summary>
    /// Deactivates the pivots rather than destroying panels, so panel state survives while pause or
    /// the armory is open.
    /// </summary>
    public void HidePlayersUI()
    {
        for (int i = 0; i < playerUIPivots.Length; i++)
        {
            playerUIPivots[i].gameObject.SetActive(false);
        }
    }

    public void ShowPlayersUI()
    {
        for (int i = 0; i < playerUIPivots.Length; i++)
        {
            playerUIPivots[i].gameObject.SetActive(true);
        }
    }
    #endregion

    #region BOSS
    void OnUpdateBossUI(EG_MessageUpdateBossHealthUI message)
    {
        // Health is passed through Helpers.Map01 with 0.01F as the lower bound and MaxValue as the
        // upper before it reaches the boss bar; null is given as the third argument.
        float val = Helpers.Map01(message.Value, 0.01F, message.MaxValue);
        bossGameUi.UpdateHealth(val, message.SenderId, null);
    }

    void OnUpdateBossShieldUI(EG_MessageUpdateBossShieldUI message)
    {
        float val = Helpers.Map01(message.Value, 0.01F, message.MaxValue);
        bossGameUi.UpdateShield(val, message.SenderId);
    }

    void OnOpenCloseBossUI(EG_MessageOpenCloseBossUI message)
    {
        if (message.IsActive)
        {
            bossGameUi.Show(message.BossName, message.BossImg, message.SenderId);
        }
        else
        {
            // A close message with SenderId 0 hides every boss bar; any other id hides only that
            // boss's bar.
            if (message.SenderId == 0)
            {
                bossGameUi.HideAll();
            }
            else
            {
                bossGameUi.Hide(message.SenderId);
            }
        }
    }

    void OnSetBossUI(EG_MessageSetBossUI message)
    {
        bossGameUi.Init(message.BossNumber, message.BossesId);
    }
    #endregion

    /// <summary>
    /// Same steps as opening pause, but it also sets the global GamePaused flag;
    /// ReEnableControlsDelayed clears both flags.
    /// </summary>
    void OnOpenArmory(EG_MessageOpenCloseArmory message)
    {
        DisableControls();
        gameplayController.SetGameCannotBePaused(true);
        EG_Singleton<EG_Core>.GetInstance().GamePaused = true;
        storeScreen.OpenScreen(null);
        HidePlayersUI();
    }

    public void ShowIntroMessage(string description)
    {
        introMessagesUi.Show(description);
    }

    public void ShowGameMessage(string description, float timeToclose = 0F)
    {
        gameMessagesUI.Show(description, timeToclose);
    }

    void OnControllerChangeState(EG_MessageControllerChangedState message)
    {
        // Moves exclusive navigation of the HUD, pause and store to the newly active controller,
        // so all three stay bound to the same pad.
        navigationGamepad.SetNavigationExclusive(true, message.Id);
        pauseGameScreen.SetNavigationExclusive(true, message.Id);
        storeScreen.UpdateStoreControllerChanges(message.Id);
    }

    void ReEnableControlsDelayed()
    {
        // Returns input to whichever other screen is still open, found by excluding the name
        // "GameHudScreen", and falls back to the HUD itself. The lookup depends on that name
        // matching how the core registers this screen.
        EG_ScreenBase sb = EG_Singleton<EG_Core>.GetInstance().GetOpenScreenButThisOne("GameHudScreen");
        if (sb != null)
        {
            sb.EnableControls();
        }
        else
        {
            EnableControls();
        }

        gameplayController.SetGameCannotBePaused(false);
        EG_Singleton<EG_Core>.GetInstance().GamePaused = false;
        ShowPlayersUI();

        // CloseArmoryUI is posted with data 0 on every call, including when the pause screen was
        // the one closing.
        messageOpenCloseArmory.SetData(0);
        EG_MessagesController<EG_MessageOpenCloseArmory>.Post((int)GameEnums.MessageTypes.CloseArmoryUI, messageOpenCloseArmory);
    }

    /// <summary>
    /// Every reference is null-checked, so this can run before Init or with unassigned fields.
    /// Unlike Destroy, it also disables the pause and store screens and does not call the base
    /// method.
    /// </summary>
    public override void DisableScreen()
    {
        if (pauseGameScreen != null)
        {
            pauseGameScreen.DisableScreen();
        }

        if (storeScreen != null)
        {
            storeScreen.DisableScreen();
        }

        DisableMessages();
        if (introMessagesUi != null)
        {
            introMessagesUi.IOnRestart();
        }
        if (gameMessagesUI != null)
        {
            gameMessagesUI.IOnRestart();
        }
        if (gameoverUi != null)
        {
            gameoverUi.IOnRestart();
        }
        if (missionsUI != null)
        {
            missionsUI.IOnRestart();
        }

        for (int i = playerUIs.Count - 1; i > -1; i--)
        {
            UnityEngine.Object.Destroy(playerUIs[i].gameObject);
        }
        playerUIs.Clear();
    }

    /// <summary>
    /// Every AddObserver here has a matching RemoveObserver in DisableMessages with the same
    /// payload type, id and handler. A new subscription needs its removal added there as well, or
    /// the handler stays registered after teardown.
    /// </summary>
    void EnableMessages()
    {
        //HUD
        EG_MessagesController<EG_MessageUpdateAmmoHud>.AddObserver((int)GameEnums.MessageTypes.UpdateAmmoUI, OnUpdateAmmo);
        EG_MessagesController<EG_MessageUpdateAmmoHud>.AddObserver((int)GameEnums.MessageTypes.UpdateSecondaryAmmoUI, OnUpdateSecondaryAmmo);
        EG_MessagesController<EG_MessageUpdateAmmoTypeHud>.AddObserver((int)GameEnums.MessageTypes.UpdateAmmoTypeUI, OnUpdateAmmoType);
        EG_MessagesController<EG_MessageUpdateAmmoHud>.AddObserver((int)GameEnums.MessageTypes.ReloadAmmoUI, OnReloadAmmo);
        EG_MessagesController<EG_MessageChangeWeaponUI>.AddObserver((int)GameEnums.MessageTypes.ChangeWeaponUI, OnChangeWeapon);

        //PICKED UP OBJECTS
        EG_MessagesController<EG_MessagePickedUpKey>.AddObserver((int)GameEnums.MessageTypes.PickedUpKeyUI, OnPickedUpKey);
        EG_MessagesController<EG_MessagePickedUpObject>.AddObserver((int)GameEnums.MessageTypes.PickedUpObjectUI, OnPickedUpObject);
        EG_MessagesController<EG_MessageObjectUsed>.AddObserver((int)GameEnums.MessageTypes.UsedKeyUI, OnUsedKey);
        EG_MessagesController<EG_MessageObjectUsed>.AddObserver((int)GameEnums.MessageTypes.OpenPanelDoorUI, OnUsedPanelSwitch);
        EG_MessagesController<EG_MessageObjectUsed>.AddObserver((int)GameEnums.MessageTypes.GenericObjectUsed, OnGenericUsedObject);

        //ARMORY
        EG_MessagesController<EG_MessageOpenCloseArmory>.AddObserver((int)GameEnums.MessageTypes.OpenArmoryUI, OnOpenArmory);

        //BOSS
        EG_MessagesController<EG_MessageUpdateBossHealthUI>.AddObserver((int)GameEnums.MessageTypes.UpdateBossHealthUI, OnUpdateBossUI);
        EG_MessagesController<EG_MessageUpdateBossShieldUI>.AddObserver((int)GameEnums.MessageTypes.UpdateBossShieldUI, OnUpdateBossShieldUI);
        EG_MessagesController<EG_MessageOpenCloseBossUI>.AddObserver((int)GameEnums.MessageTypes.OpenCloseBossUI, OnOpenCloseBossUI);
        EG_MessagesController<EG_MessageSetBossUI>.AddObserver((int)GameEnums.MessageTypes.SetBossUI, OnSetBossUI);

        //HEALTH STATION
        EG_MessagesController<EG_MessageUpdateHealthHud>.AddObserver((int)GameEnums.MessageTypes.UpdateHealthPack, OnUpdateHealthPack);

        //GAMEPAD
        EG_MessagesController<EG_MessageControllerChangedState>.AddObserver((int)GameEnums.MessageTypes.ControllerStateChanged, OnControllerChangeState);
    }

    void DisableMessages()
    {
        //HUD
        EG_MessagesController<EG_MessageUpdateAmmoHud>.RemoveObserver((int)GameEnums.MessageTypes.UpdateAmmoUI, OnUpdateAmmo);
        EG_MessagesController<EG_MessageUpdateAmmoHud>.RemoveObserver((int)GameEnums.MessageTypes.UpdateSecondaryAmmoUI, OnUpdateSecondaryAmmo);
        EG_MessagesController<EG_MessageUpdateAmmoHud>.RemoveObserver((int)GameEnums.MessageTypes.ReloadAmmoUI, OnReloadAmmo);
        EG_MessagesController<EG_MessageUpdateAmmoTypeHud>.RemoveObserver((int)GameEnums.MessageTypes.UpdateAmmoTypeUI, OnUpdateAmmoType);
        EG_MessagesController<EG_MessageChangeWeaponUI>.RemoveObserver((int)GameEnums.MessageTypes.ChangeWeaponUI, OnChangeWeapon);

        //PICKED UP OBJECTS
        EG_MessagesController<EG_MessagePickedUpKey>.RemoveObserver((int)GameEnums.MessageTypes.PickedUpKeyUI, OnPickedUpKey);
        EG_MessagesController<EG_MessagePickedUpObject>.RemoveObserver((int)GameEnums.MessageTypes.PickedUpObjectUI, OnPickedUpObject);
        EG_MessagesController<EG_MessageObjectUsed>.RemoveObserver((int)GameEnums.MessageTypes.UsedKeyUI, OnUsedKey);
        EG_MessagesController<EG_MessageObjectUsed>.RemoveObserver((int)GameEnums.MessageTypes.OpenPanelDoorUI, OnUsedPanelSwitch);
        EG_MessagesController<EG_MessageObjectUsed>.RemoveObserver((int)GameEnums.MessageTypes.GenericObjectUsed, OnGenericUsedObject);

        //ARMORY
        EG_MessagesController<EG_MessageOpenCloseArmory>.RemoveObserver((int)GameEnums.MessageTypes.OpenArmoryUI, OnOpenArmory);

        //BOSS
        EG_MessagesController<EG_MessageUpdateBossHealthUI>.RemoveObserver((int)GameEnums.MessageTypes.UpdateBossHealthUI, OnUpdateBossUI);
        EG_MessagesController<EG_MessageUpdateBossShieldUI>.RemoveObserver((int)GameEnums.MessageTypes.UpdateBossShieldUI, OnUpdateBossShieldUI);
        EG_MessagesController<EG_MessageOpenCloseBossUI>.RemoveObserver((int)GameEnums.MessageTypes.OpenCloseBossUI, OnOpenCloseBossUI);
        EG_MessagesController<EG_MessageSetBossUI>.RemoveObserver((int)GameEnums.MessageTypes.SetBossUI, OnSetBossUI);

        //HEALTH STATION
        EG_MessagesController<EG_MessageUpdateHealthHud>.RemoveObserver((int)GameEnums.MessageTypes.UpdateHealthPack, OnUpdateHealthPack);

        //GAMEPAD
        EG_MessagesController<EG_MessageControllerChangedState>.RemoveObserver((int)GameEnums.MessageTypes.ControllerStateChanged, OnControllerChangeState);
    }
}
