/*
 * Gamepad tutorial screen that shows one of several panels and waits for a confirm press.
 * InitWithPanel stores the continue callback and the delay, activates the panel whose number
 * matches and fills its labels, binds button A, takes exclusive navigation for the first active
 * controller, and subscribes to controller-change messages. When the open animation ends, a timer
 * of durationTime calls EnableControls. Button A is ignored while controlsEnabled is false;
 * otherwise it plays the confirm sound and runs the continue callback a single time. The
 * controller subscription is removed both on close and on Destroy.
 */
using System;
using welvalin;
using welvalin.welvalin;
using welvalin.welvalin.audio;
using welvalin.welvalin.core;
using welvalin.welvalin.data;
using welvalin.welvalin.ui;
using welvalin.welvalin.util;
using welvalin.ui;
using UnityEngine;

public class TutorialScreen : EG_ScreenGamepad
{
    [ SerializeField ]
    private TutorialItemsUI[] panelsTutorial;
    [ Header( "Audio" ) ]
    [ SerializeField ]
    private AudioFile buttonActionTrue;
    [ SerializeField ]
    private AudioFile onScreenOpenSound;
    private float enableInTime;
    private Action onButtonContinuePressed;
    public override void InitDefault()
    {
        base.InitDefault();
        // Both sounds are registered with the core before either one is played.
        EG_Core.GetInstance().SetId( buttonActionTrue );
        EG_Core.GetInstance().SetId( onScreenOpenSound );
    }
    /// <param name="durationTime"></param>
    public void InitWithPanel( int numPanel, string title, string[] messages, float durationTime, Action onButtonContinuePressed )
    {
        this.onButtonContinuePressed = onButtonContinuePressed;
        enableInTime = durationTime;

        // Every panel is hidden first, so only panels whose number equals numPanel end up active.
        // With no match, no panel is shown.
        for ( int i = 0; i < panelsTutorial.Length; i++ )
        {
            panelsTutorial[ i ].panelGO.SetActive( false );
            if ( panelsTutorial[ i ].panelNumber == numPanel )
            {
                panelsTutorial[ i ].titleLbl.text = title;
                // messages is indexed by this panel's label count, so it needs at least that many
                // entries or the loop throws an IndexOutOfRangeException.
                for ( int j = 0; j < panelsTutorial[ i ].messagesLbl.Length; j++ )
                    panelsTutorial[ i ].messagesLbl[ j ].text = messages[ j ];

                panelsTutorial[ i ].panelGO.SetActive( true );
            }
        }
        navigationGamepad.SetButtonCallbacks( new Action<bool, int>[]{ Button_A } );
        navigationGamepad.SetNavigationExclusive( true, EG_Core.GetInstance().GetGamepad().GetFirstActiveControllerId() );
        EG_MessagesController<EG_MessageControllerChangedState>.AddObserver( (int)GameEnums.MessageTypes.ControllerStateChanged, OnControllerChangeState );
    }
    public override void Destroy()
    {
        EG_MessagesController<EG_MessageControllerChangedState>.RemoveObserver( (int)GameEnums.MessageTypes.ControllerStateChanged, OnControllerChangeState );
        panelsTutorial = null;
        base.Destroy();
    }
    protected override void OnOpening()
    {
        base.OnOpening();
        EG_Core.GetInstance().PlaySound( onScreenOpenSound, onScreenOpenSound.GetVolume(), false );
    }
    protected override void OnOpenFinished()
    {
        base.OnOpenFinished();
        // The durationTime delay is counted from the end of the open animation, not from the call
        // to InitWithPanel.
        EG_Core.GetInstance().StartTimer( enableInTime, true, this, (cacheAction)=>
        {
            ( cacheAction.Context as TutorialScreen ).EnableInteraction();
        });
    }
    protected override void OnCloseFinished()
    {
        EG_MessagesController<EG_MessageControllerChangedState>.RemoveObserver( (int)GameEnums.MessageTypes.ControllerStateChanged, OnControllerChangeState );
        onButtonContinuePressed = null;
        // The base class's close action runs a single time and is cleared before
        // base.OnCloseFinished runs.
        if ( onScreenCloseDoneCustomAction != null )
        {
            onScreenCloseDoneCustomAction();
            onScreenCloseDoneCustomAction = null;
        }
        base.OnCloseFinished();
    }
    private void EnableInteraction()
    {
        EnableControls();
    }
    /// <param name="ispressed"></param>
    /// <param name="controllerId"></param>
    protected override void Button_A( bool ispressed, int controllerId )
    {
        // Only presses act; releases are ignored.
        if ( !ispressed )
        {
            return;
        }
        ButtonContinue();
    }
    private void ButtonContinue()
    {
        if ( !controlsEnabled )
        {
            return;
        }
        EG_Core.GetInstance().PlaySound( buttonActionTrue, buttonActionTrue.GetVolume(), false );
        // The callback is cleared after it runs, so repeated presses invoke it only once.
        if ( onButtonContinuePressed != null )
        {
            onButtonContinuePressed();
            onButtonContinuePressed = null;
        }
    }
    /// <param name="message"></param>
    private void OnControllerChangeState( EG_MessageControllerChangedState message )
    {
        // When a controller changes state, exclusive navigation moves to the controller that sent
        // the message.
        SetNavigationExclusive( true, message.Id );
    }
}
