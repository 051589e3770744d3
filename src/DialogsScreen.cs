/*
 * Shows a gamepad-driven boss introduction. Init fills the portraits and dialog text, picks the
 * first boss's immunity value and subscribes to controller changes. When the open animation ends,
 * OnOpenFinished shows the localized boss presentation and enables controls once its effect time
 * plus 0.15 s has passed. The first Continue press swaps the presentation for the dialog panel;
 * the second fires the caller's callback once and closes the screen. OnCloseFinished removes
 * Init's subscription and plays the same out effect that InitDefault plays on the dialog panel.
 */
using System;
using System.Collections.Generic;
using welvalin;
using welvalin.welvalin.audio;
using welvalin.welvalin.data;
using welvalin.welvalin.ui;
using welvalin.welvalin.util;
using TMPro;
using UnityEngine;

public class DialogsScreen : EG_ScreenGamepad
{
    /// <summary>
    /// Cast once so that AddObserver in Init and RemoveObserver in OnCloseFinished use the same id;
    /// with different ids the observer would stay registered after close.
    /// </summary>
    private const int ControllerChangedStateMessageId = (int)GameEnums.MessageTypes.ControllerStateChanged;

    /// <summary>
    /// One slot per boss: Init disables every slot, then enables the first bosses.Count slots in
    /// list order.
    /// </summary>
    [SerializeField] private UISprite[] portraitImgs;
    [SerializeField] private UILabel messageLbl;
    [SerializeField] private InfoButtonsPanelUI infoPanelUI;
    [SerializeField] private BossPresentationUI bossPresentationUi;
    [SerializeField] private MovePositionFX dialogBossPanelIn;
    [SerializeField] private MovePositionFX dialogBossPanelOut;
    [SerializeField] private DisableAnchorFX disableAnchorFx;
    [SerializeField] private DisableAnchorFX disableTextAnchorFx;

    [Header("Sound")]
    [SerializeField] private AudioFile buttonActionTrue;
    [SerializeField] private AudioFile onScreenOpenSound;
    
    private int bossNumber;
    private Action onButtonContinuePressed;
    /// <summary>
    /// Press counter for ButtonContinue: 0 after Init, 1 brings in the dialog panel, 2 closes the
    /// screen.
    /// </summary>
    private int actualAction;
    /// <summary>
    /// The first boss's immunity attribute value, or 6 for the "BossPortrait5" portrait;
    /// OnOpenFinished turns it into an extra text line, and 6 suppresses that line.
    /// </summary>
    private float inmuneValue;
    
    public override void InitDefault()
    {
        // Registers both sounds with EG_Core so PlaySound can use them later, then plays the
        // dialog panel's out effect and both anchor effects once, before any Init.
        base.InitDefault();
        
        EG_Core.GetInstance().SetId(buttonActionTrue);
        EG_Core.GetInstance().SetId(onScreenOpenSound);
        
        bossPresentationUi.Init();
        disableAnchorFx.DoItemEffect();
        dialogBossPanelOut.DoItemEffect();
        disableTextAnchorFx.DoItemEffect();
    }
    
    /// <summary>
    /// Expects bosses to hold at least one entry, because bosses[0] is read, and no more entries
    /// than portraitImgs, because each boss index is used in that array.
    /// </summary>
    public void Init(Action onButtonPressed, int bossNumber, List<EntityController> bosses, string message)
    {
        infoPanelUI.Hide();
        this.bossNumber = bossNumber;
        actualAction = 0;
        onButtonContinuePressed = onButtonPressed;

        messageLbl.text = message;
        
        for (int i = 0; i < portraitImgs.Length; i++)
        {
            portraitImgs[i].enabled = false;
        }
        
        for (int i = 0; i < bosses.Count; i++)
        {
            portraitImgs[i].enabled = true;
            portraitImgs[i].spriteName = bosses[i].GetData.GetPortraitName;
        }

        // Button A is routed to Button_A, and only the first active controller can navigate until
        // a controller-change message moves that right to another controller.
        navigationGamepad.SetButtonCallbacks(Button_A);
        navigationGamepad.SetNavigationExclusive(true, EG_Core.GetInstance().GetGamepad().GetFirstActiveControllerId());

        // The portrait name is checked before the attribute lookup, so this boss always gets 6
        // whatever its attribute holds.
        if (bosses[0].GetData.GetPortraitName.Equals("BossPortrait5"))
        {
            inmuneValue = 6f;
        }
        else
        {
            inmuneValue = bosses[0].GetData.GetAttributesController.GetAttributeValue(GameEnums.AttributeType.InmuneAttr);
        }
        
        // Added on every Init and removed only in OnCloseFinished, so each Init is paired with one
        // close.
        EG_MessagesController<EG_MessageControllerChangedState>.AddObserver(ControllerChangedStateMessageId, OnControllerChangeState);
    }
    
    public override void Destroy()
    {
        // Cleared here so that a press arriving after destroy has nothing to invoke.
        onButtonContinuePressed = null;
        base.Destroy();
    }
    
    protected override void OnOpening()
    {
        base.OnOpening();
        EG_Core.GetInstance().PlaySound(onScreenOpenSound, onScreenOpenSound.GetVolume());
    }
    
    protected override void OnOpenFinished()
    {
        base.OnOpenFinished();
        
        // Localized keys are built by appending the boss number: bossNumber 2 reads
        // BossPresentation + 2 here and BossName + 2 below.
        string message = EG_Core.GetInstance().GetString(Constants.NakedStrings.BossPresentation + bossNumber);
        string attribute = "";
        string textStun = EG_Core.GetInstance().GetString(Constants.NakedStrings.Stun);

        // Exact float matches: 1, 3, 4 and 5 each pick a localized attribute name, and any other
        // value, such as 0 or 2, leaves attribute empty.
        switch (inmuneValue)
        {
            case 1f:
                attribute = EG_Core.GetInstance().GetString(Constants.NakedStrings.Explosive);
                break;
            case 3f:
                attribute = EG_Core.GetInstance().GetString(Constants.NakedStrings.SlowDown);
                break;
            case 4f:
                attribute = EG_Core.GetInstance().GetString(Constants.NakedStrings.Poison);
                break;
            case 5f:
                attribute = EG_Core.GetInstance().GetString(Constants.NakedStrings.Acid);
                break;
            case 6f:
                attribute = "";
                break;
        }
        
        // With inmuneValue 4 the text becomes the presentation, the stun text, a newline and the
        // poison name; an unmatched value still adds the stun text and an empty line.
        if (inmuneValue != 6f)
        {
            message = message + textStun + "\n" + attribute;
        }
        
        bossPresentationUi.Show(EG_Core.GetInstance().GetString(Constants.NakedStrings.BossName + bossNumber), message);

        // Controls stay off until the presentation effect has run plus 0.15 s; the lambda reaches
        // the screen through the timer's context.
        EG_Core.GetInstance().StartTimer(bossPresentationUi.GetTimeEffect + 0.15f, this,
            (cacheAction) => (cacheAction.Context as DialogsScreen).EnableInteraction());
    }
    
    protected override void OnCloseFinished()
    {
        // The custom close action runs at most once per close and is cleared before the base close
        // logic runs.
        onScreenCloseDoneCustomAction?.Invoke();
        onScreenCloseDoneCustomAction = null;
        bossPresentationUi.Hide();
        dialogBossPanelOut.DoItemEffect();
        EG_MessagesController<EG_MessageControllerChangedState>.RemoveObserver(ControllerChangedStateMessageId, OnControllerChangeState);
        base.OnCloseFinished();
    }
    
    private void EnableInteraction()
    {
        infoPanelUI.Refresh();
        EnableControls();
    }
    
    private void ShowBossDialog()
    {
        // Interaction is enabled when the panel's in effect finishes, and ButtonContinue also
        // schedules it on a 0.15 s timer, so it runs on both paths.
        dialogBossPanelIn.DoItemEffect(EnableInteraction);
    }
    
    protected override void Button_A(bool ispressed, int controllerId)
    {
        // Only the press edge counts; releases are ignored.
        if (ispressed == false) return;
        ButtonContinue();
    }
    
    private void ButtonContinue()
    {
        // Presses made while controls are off, as during the presentation effect or the 0.15 s
        // wait, are dropped and do not advance actualAction.
        if (!controlsEnabled) return;

        EG_Core.GetInstance().PlaySound(buttonActionTrue, buttonActionTrue.GetVolume());
        
        // Counts presses since the last Init, which resets it.
        actualAction += 1;
        
        if (actualAction >= 2)
        {
            // The callback runs once and is cleared before closing, so later presses cannot fire
            // it again.
            onButtonContinuePressed?.Invoke();
            onButtonContinuePressed = null;

            DisableControls();
            
            CloseScreen();
            return;
        }
        
        // First press: hide the presentation and info panel, slide the dialog panel in, and block
        // input until EnableInteraction runs again.
        infoPanelUI.Hide();
        bossPresentationUi.Hide();
        ShowBossDialog();
        DisableControls();
        EG_Core.GetInstance().StartTimer(0.15f, true, this,
            (cacheAction) => (cacheAction.Context as DialogsScreen).EnableInteraction());
    }
    
    private void OnControllerChangeState(EG_MessageControllerChangedState message)
    {
        // Exclusive navigation moves to the controller id carried by the message.
        SetNavigationExclusive(true, message.Id);
    }
}
