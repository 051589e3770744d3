/*
 * Runs the gamepad-driven options screen: it loads the stored options into its toggles, sliders
 * and labels, and changes them as input arrives. Every change writes straight into DataDDBB's
 * options and applies it live through EG_Core, such as language, volume, sound or music. It also
 * sets settingsModified, and the options are saved once on closing only when that flag is set.
 * Input arrives through the handlers registered in Init. Left and right act on the selected item
 * by its name, and B starts the close and blocks further A and B presses until the next open
 * finishes.
 */
using welvalin;
using welvalin.welvalin.audio;
using welvalin.welvalin.data;
using welvalin.welvalin.ui;
using welvalin.welvalin.util;
using UnityEngine;

public class OptionsScreen : EG_ScreenGamepad
{

    [SerializeField] UIToggle enableMusicYes;
    [SerializeField] UIToggle enableMusicNo;
    [SerializeField] UIToggle enableSoundYes;
    [SerializeField] UIToggle enableSoundNo;
    [SerializeField] UILabel languageSelectedLabel;
    [SerializeField] UIToggle enableTutorial;
    [SerializeField] UIToggle showDamage;
    [SerializeField] InfoButtonsPanelUI infoPanelUI;
    [SerializeField] UILabel difficultyLabel;

    [Header("Audio")]
    [SerializeField] AudioFile buttonActionTrue;
    [SerializeField] AudioFile buttonActionFalse;
    [SerializeField] AudioFile onScreenOpenSound;

    /// <summary>
    /// Cleared by UpdateScreenValues and set by each change handler; OnClosening saves preferences
    /// only when it is true.
    /// </summary>
    bool settingsModified = false;

    /// <summary>
    /// Index into languagesSupported; kept in step with the stored LanguageId.
    /// </summary>
    int currentLanguageId;
    /// <summary>
    /// Integer copy of the stored Difficulty, cycled through 0 to 2 by the difficulty handlers.
    /// </summary>
    int difficultyMode;

    /// <summary>
    /// Loaded lazily by UpdateScreenValues on its first call after creation or Destroy; while it is
    /// null, the language list and id are reread.
    /// </summary>
    LanguageType [] languagesSupported = null;
    /// <summary>
    /// A and B are disabled together when B starts closing the screen, and OnOpenFinished
    /// re-enables both.
    /// </summary>
    bool canPressA = true;
    bool canPressB = true;

    public override void InitDefault()
    {
        base.InitDefault();
        // Passes each of the three audio files this screen plays to EG_Core.SetId.
        EG_Core.GetInstance().SetId(buttonActionFalse);
        EG_Core.GetInstance().SetId(buttonActionTrue);
        EG_Core.GetInstance().SetId(onScreenOpenSound);
    }

    public void Init (System.Action oncloseDone = null)
    {
        // Held until OnCloseFinished, which runs it once and then clears it.
        onScreenCloseDoneCustomAction = oncloseDone;

        // The ten handlers are registered with the gamepad navigation as one positional array.
        navigationGamepad.SetButtonCallbacks (new System.Action <bool, int> [] {
            Button_A,
            Button_B,
            Button_DPAD_LEFT,
            Button_DPAD_RIGHT,
            Button_DPAD_UP,
            Button_DPAD_DOWN,
            Button_LEFT,
            Button_RIGHT,
            Button_UP,
            Button_DOWN
        });

        // Nothing stays highlighted until OnOpenFinished selects the first item.
        navigation.DeselectAllItems();
    }

    public override void Destroy()
    {
        languagesSupported = null;
        base.Destroy();
    }

    protected override void OnOpening()
    {
        base.OnOpening();
        // Values are refreshed from the stored options before the screen appears, so changes made
        // elsewhere show up on each open.
        UpdateScreenValues();
        EG_Core.GetInstance().PlaySound(onScreenOpenSound, onScreenOpenSound.GetVolume());
    }

    protected override void OnOpenFinished()
    {
        base.OnOpenFinished();
        // Controls and the first selection are enabled only after the opening finishes, so input
        // during the transition is not handled.
        EnableControls();
        navigation.SelectFirstItem();
        canPressA = true;
        canPressB = true;
    }

    protected override void OnCloseFinished()
    {
        // Cleared after running so a later close that follows no new Init does not repeat it.
        if (onScreenCloseDoneCustomAction != null)
        {
            onScreenCloseDoneCustomAction();
            onScreenCloseDoneCustomAction = null;
        }
        base.OnCloseFinished();
    }

    protected override void OnClosening()
    {
        // Saving is skipped when nothing changed since UpdateScreenValues ran on opening.
        if (settingsModified)
        {
            DataDDBB.GetInstance().SavePreferences();
        }
        base.OnClosening();
    }

    override protected void Button_DPAD_UP (bool ispressed, int controllerId) 
    { 
        // Only the press moves the selection; the release is ignored.
        if (ispressed)
        {
            navigation.Navigate(EG_Navigation.Buttons.UP);
        }
    }

    override protected void Button_DPAD_DOWN (bool ispressed, int controllerId) 
    { 
        if (ispressed)
        {
            navigation.Navigate(EG_Navigation.Buttons.DOWN);
        }
    }
    
    /// <summary>
    /// The stick handlers for up and down reuse the d-pad ones.
    /// </summary>
    override protected void Button_UP (bool ispressed, int controllerId) 
    { 
        Button_DPAD_UP (ispressed, controllerId);
    }
    
     override protected void Button_DOWN (bool ispressed, int controllerId) 
     { 
        Button_DPAD_DOWN (ispressed, controllerId);
     }
    
     override protected void Button_A (bool ispressed, int controllerId) 
     {
        // Ignores releases, and presses made while B has started closing.
        if (!ispressed || !canPressA) return;

        EG_Core.GetInstance().PlaySound(buttonActionTrue, buttonActionTrue.GetVolume());
        // What A does depends on the selected item and is decided by DoActionWithItemSelected.
        DoActionWithItemSelected();
     }
    
     override protected void Button_B (bool ispressed, int controllerId) 
     {
        // After the first B press both flags stay false, so repeated B or A presses during the
        // close do nothing until OnOpenFinished.
        if (!canPressB) return;

        if (ispressed)
        {
            canPressB = false;
            canPressA = false;
            CloseOptionsButton();
        }
    }
    
     override protected void Button_DPAD_LEFT (bool ispressed, int controllerId) 
     {
        if (!ispressed) return;

        // Difficulty and language items match by substring of the selected item's name, while the
        // two volume items must match their name exactly.
        if (navigation.GetItemSelectedName().Contains("DifficultyButton"))
        {
            DecreaseDifficulty();
        }
        else if (navigation.GetItemSelectedName().Contains("LanguageButton"))
        {
            ButtonLeftLanguage();
        }
        else if (navigation.GetItemSelectedName().Equals("VolumeSlider"))
        {
            DecreaseVolume();
        }
        else if (navigation.GetItemSelectedName().Equals("VolumeMusic"))
        {
            DecreaseVolumeMusic();
        }
    }
    
     override protected void Button_DPAD_RIGHT (bool ispressed, int controllerId) 
     {
        if (!ispressed) return;

        if (navigation.GetItemSelectedName().Contains("DifficultyButton"))
        {
            IncreaseDifficulty();
        }
        else if (navigation.GetItemSelectedName().Contains("LanguageButton"))
        {
            ButtonRightLanguage();
        }
        else if (navigation.GetItemSelectedName().Equals("VolumeSlider"))
        {
            IncreaseVolume();
        }
        else if (navigation.GetItemSelectedName().Equals("VolumeMusic"))
        {
            IncreaseVolumeMusic();
        }
     }
    
     /// <summary>
     /// The stick's left and right share the d-pad handlers.
     /// </summary>
     override protected void Button_LEFT (bool ispressed, int controllerId) 
     {
         Button_DPAD_LEFT (ispressed, controllerId);
     }
    
     override protected void Button_RIGHT (bool ispressed, int controllerId) 
     {
         Button_DPAD_RIGHT (ispressed, controllerId);
     }

    override public void EnableControls()
    {
        base.EnableControls();
        // Each return to this screen, such as from the About or Controls screens, shows the info
        // panel again with all of its objects visible.
        infoPanelUI.Refresh();
    }

    private void UpdateScreenValues()
    {
        // On first use, the stored LanguageId indexes the supported list, so it must be within
        // range; that language is applied and written back.
        if (languagesSupported == null)
        {
            languagesSupported = EG_Core.GetInstance().GetLanguagesSupported();
            currentLanguageId = DataDDBB.GetInstance().GetDataOptions.LanguageId;

            EG_Core.GetInstance().SetNewLanguage(languagesSupported[currentLanguageId]);
            DataDDBB.GetInstance().GetDataOptions.GlobalLanguage = languagesSupported[currentLanguageId];
            DataDDBB.GetInstance().GetDataOptions.LanguageId = currentLanguageId;
        }

        if ( languageSelectedLabel != null)
        {
            // Labels show the localized string keyed by the enum value's name.
            languageSelectedLabel.text = EG_Core.GetInstance().GetString(DataDDBB.GetInstance().GetDataOptions.GlobalLanguage.ToString());
        }

        if (difficultyLabel != null)
        {
            difficultyLabel.text = EG_Core.GetInstance().GetString(DataDDBB.GetInstance().GetDataOptions.Difficulty.ToString());
        }

        // Resyncs the cycling counter with the stored difficulty so left and right start from it.
        difficultyMode = (int)DataDDBB.GetInstance().GetDataOptions.Difficulty;

        navigation.GetItem("EnableSound").SetItemValue<bool>(DataDDBB.GetInstance().GetDataOptions.SoundEnabled);
        navigation.GetItem("EnableMusic").SetItemValue<bool>(DataDDBB.GetInstance().GetDataOptions.MusicEnabled);
        navigation.GetItem("ShowDamage").SetItemValue<bool>(DataDDBB.GetInstance().GetDataOptions.ShowDamage);

        // Sets the yes toggle when the option is on and the no toggle when it is off; the other
        // toggle is not written here.
        if (DataDDBB.GetInstance().GetDataOptions.SoundEnabled) { enableSoundYes.value = true; } 
        else { enableSoundNo.value = true; }

        if (DataDDBB.GetInstance().GetDataOptions.MusicEnabled) { enableMusicYes.value = true; }
        else { enableMusicNo.value = true; }

        if (DataDDBB.GetInstance().GetDataOptions.ShowDamage) { showDamage.value = true; }
        else { showDamage.value = false; }

        navigation.GetItem("VolumeMusic").SetItemValue<float>(DataDDBB.GetInstance().GetDataOptions.VolumeMusic);
        navigation.GetItem("VolumeSlider").SetItemValue<float>(DataDDBB.GetInstance().GetDataOptions.Volume);
        
        navigation.GetItem("DisableTutorial").SetItemValue<bool>(DataDDBB.GetInstance().GetDataOptions.DisableTutorial);
        if (DataDDBB.GetInstance().GetDataOptions.DisableTutorial) { enableTutorial.value = true; }
        else { enableTutorial.value = false; }

        // Loading values into the controls does not count as a change, so opening and closing
        // without edits does not save.
        settingsModified = false;
    }

    private void AboutButton()
    {
        DisableControls();
        AboutGameScreen about = EG_Core.GetInstance().GetScreen<AboutGameScreen>();
        // EnableControls is passed as the callback, so this screen's controls and info panel come
        // back when the About screen passes control back.
        about.Init(EG_Core.GetInstance().GetString("About"), EnableControls);
        about.OpenScreen();
    }

    private void CloseOptionsButton()
    {
        DisableControls();
        // Controls are disabled before popping so no input reaches this screen while it closes.
        EG_Core.GetInstance().PopScreen();
    }

    private void ButtonLeftLanguage()
    {
        EG_Core.GetInstance().PlaySound(buttonActionTrue, buttonActionTrue.GetVolume());

        // Steps back and wraps to the end; with three languages, id 0 becomes 2.
        currentLanguageId--;

        if (currentLanguageId < 0)
        {
            currentLanguageId = languagesSupported.Length - 1;
        }

        EG_Core.GetInstance().SetNewLanguage(languagesSupported[currentLanguageId]);
        DataDDBB.GetInstance().GetDataOptions.GlobalLanguage = languagesSupported[currentLanguageId];
        DataDDBB.GetInstance().GetDataOptions.LanguageId = currentLanguageId;
        
        if (languageSelectedLabel != null)
        {
            languageSelectedLabel.text = EG_Core.GetInstance().GetString(DataDDBB.GetInstance().GetDataOptions.GlobalLanguage.ToString());
        }

        if (difficultyLabel != null)
        {
            // The difficulty label is rewritten too, since its text comes from the newly selected
            // language's strings.
            difficultyLabel.text = EG_Core.GetInstance().GetString(DataDDBB.GetInstance().GetDataOptions.Difficulty.ToString());
        }

        settingsModified = true;
    }

     private void ButtonRightLanguage()
    {
        EG_Core.GetInstance().PlaySound(buttonActionTrue, buttonActionTrue.GetVolume());

        // Steps forward with wraparound; with three languages, id 2 becomes (2 + 1) % 3 = 0.
        currentLanguageId = (currentLanguageId + 1) % languagesSupported.Length;

        EG_Core.GetInstance().SetNewLanguage(languagesSupported[currentLanguageId]);
        DataDDBB.GetInstance().GetDataOptions.GlobalLanguage = languagesSupported[currentLanguageId];
        DataDDBB.GetInstance().GetDataOptions.LanguageId = currentLanguageId;
        
        if (languageSelectedLabel != null)
        {
            languageSelectedLabel.text = EG_Core.GetInstance().GetString(DataDDBB.GetInstance().GetDataOptions.GlobalLanguage.ToString());
        }

        if (difficultyLabel != null)
        {
            difficultyLabel.text = EG_Core.GetInstance().GetString(DataDDBB.GetInstance().GetDataOptions.Difficulty.ToString());
        }

        settingsModified = true;
    }

    private void IncreaseVolume()
    {
        // The current value is read from the selected slider item, not from the stored options.
        float volume = navigation.GetCurrentSelectedItem().GetValue<float>();
        volume += 0.1f;
        // Steps of 0.1 clamped to 0 to 1; 0.95 + 0.1 = 1.05 is clamped to 1.
        volume = Mathf.Clamp(volume, 0f, 1f);
        
        navigation.GetCurrentSelectedItem().SetItemValue<float>(volume);
        
        DataDDBB.GetInstance().GetDataOptions.Volume = volume;
        // The new volume is both stored and applied at once, so it is heard before saving.
        EG_Core.GetInstance().ChangeMasterSoundVolume(volume);

        settingsModified = true;
    }

    private void DecreaseVolume()
    {
        float volume = navigation.GetCurrentSelectedItem().GetValue<float>();
        volume -= 0.1f;
        volume = Mathf.Clamp(volume, 0f, 1f);

        navigation.GetCurrentSelectedItem().SetItemValue<float>(volume);
        
        DataDDBB.GetInstance().GetDataOptions.Volume = volume;
        EG_Core.GetInstance().ChangeMasterSoundVolume(volume);

        settingsModified = true;
    }

    /// <summary>
    /// Same 0.1 step and 0 to 1 clamp as the master volume, applied to music instead.
    /// </summary>
    private void IncreaseVolumeMusic()
    {
        float volume = navigation.GetCurrentSelectedItem().GetValue<float>();
        volume += 0.1f;
        volume = Mathf.Clamp(volume, 0f, 1f);

        navigation.GetCurrentSelectedItem().SetItemValue<float>(volume);

        DataDDBB.GetInstance().GetDataOptions.VolumeMusic = volume;
        EG_Core.GetInstance().ChangeMasterMusicVolume(volume);

        settingsModified = true;
    }

    private void DecreaseVolumeMusic()
    {
        float volume = navigation.GetCurrentSelectedItem().GetValue<float>();
        volume -= 0.1f;
        volume = Mathf.Clamp(volume, 0f, 1f);
        
        navigation.GetCurrentSelectedItem().SetItemValue<float>(volume);
        
        DataDDBB.GetInstance().GetDataOptions.VolumeMusic = volume;
        EG_Core.GetInstance().ChangeMasterMusicVolume(volume);

        settingsModified = true;
    }

    private void EnableSound(bool isOn)
    {
        if (isOn) { enableSoundYes.value = true; } 
        else { enableSoundNo.value = true; }

        // The click plays before sounds are switched off, so turning sound off is still heard.
        EG_Core.GetInstance().PlaySound(buttonActionTrue, buttonActionTrue.GetVolume());

        DataDDBB.GetInstance().GetDataOptions.SoundEnabled = isOn;
        
        if (isOn) { EG_Core.GetInstance().EnableSounds(); }
        else { EG_Core.GetInstance().DisableSounds(); }

        settingsModified = true;
    }

    private void EnableMusic(bool isOn)
    {
        if (isOn) { enableMusicYes.value = true; }
        else { enableMusicNo.value = true; }

        EG_Core.GetInstance().PlaySound(buttonActionTrue, buttonActionTrue.GetVolume());

        DataDDBB.GetInstance().GetDataOptions.MusicEnabled = isOn;

        if (isOn)
        {
            EG_Core.GetInstance().EnableMusic();
            // Turning music on also starts the menu track again.
            EG_Core.GetInstance().PlayMusic(Constants.NakedStrings.MenuMusic, 1f, 2f);
        }
        else { EG_Core.GetInstance().DisableMusic(); }

        settingsModified = true;
    }

    private void IncreaseDifficulty()
    {
        EG_Core.GetInstance().PlaySound(buttonActionTrue, buttonActionTrue.GetVolume());

        // Cycles 0, 1, 2 and back; at 2 the result is (2 + 1) % 3 = 0, and the integer is cast
        // directly to GameEnums.Difficulty.
        difficultyMode = (difficultyMode + 1) % 3;

        DataDDBB.GetInstance().GetDataOptions.Difficulty = (GameEnums.Difficulty) difficultyMode;

        settingsModified = true;

        difficultyLabel.text = EG_Core.GetInstance().GetString(DataDDBB.GetInstance().GetDataOptions.Difficulty.ToString());
    }

    private void DecreaseDifficulty()
    {
        EG_Core.GetInstance().PlaySound(buttonActionTrue, buttonActionTrue.GetVolume());

        difficultyMode--;

        // Wraps below zero to the last of the three values, so 0 becomes 2.
        if (difficultyMode < 0)
        {
            difficultyMode = 2;
        }

        DataDDBB.GetInstance().GetDataOptions.Difficulty = (GameEnums.Difficulty) difficultyMode;

        settingsModified = true;

        difficultyLabel.text = EG_Core.GetInstance().GetString(DataDDBB.GetInstance().GetDataOptions.Difficulty.ToString());
    }

    private void Controls()
    {
        DisableControls();
        // The info panel is hidden while the Controls screen is open; EnableControls, passed as
        // its callback, shows the panel again.
        infoPanelUI.Hide();
        ControlsScreen controls = EG_Core.GetInstance().GetScreen<ControlsScreen>();
        controls.Init(EnableControls);
        controls.OpenScreen();
    }

    private void DisableTutorial(bool isOn)
    { 
        // The toggle, the click and the stored option are all updated together, and the change is
        // marked for saving.
        enableTutorial.value = isOn;
        EG_Core.GetInstance().PlaySound(buttonActionTrue, buttonActionTrue.GetVolume());
        DataDDBB.GetInstance().GetDataOptions.DisableTutorial = isOn;
        settingsModified = true;
    }
    
    private void ShowDamage(bool isOn) 
    { 
        // Same pattern as DisableTutorial, for the damage display option.
        showDamage.value = isOn;
        EG_Core.GetInstance().PlaySound(buttonActionTrue, buttonActionTrue.GetVolume());
        DataDDBB.GetInstance().GetDataOptions.ShowDamage = isOn;
        settingsModified = true;
    }

}
