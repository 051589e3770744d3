/*
 * Slides an upper-cased message in, holds it, then slides it out. Show plays the intro mover, and
 * the close timer starts only when that move completes. The timer calls Hide, which plays the exit
 * mover. Awake and OnReset disable both movers and put the intro mover back at x 1900, its
 * starting point.
 */
using welvalin;
using welvalin.welvalin;
using welvalin.welvalin.ui;
using welvalin.welvalin.util;
using UnityEngine;

public class IntroMessagesUI : MonoBehaviour
{
    [ SerializeField ]
    private UILabel messageLbl;
    [ SerializeField ]
    private MovePositionFX movePositionUiElementIntro;
    [ SerializeField ]
    private MovePositionFX movePositionUiElementExtro;
    [ SerializeField ]
    private float closeTime = 2.0f;
    [ SerializeField ]
    private bool allowGamePaused;
    private uint timerId;
    private void Awake()
    {
        movePositionUiElementExtro.DoDisableEffect();
        movePositionUiElementIntro.DoDisableEffect();
        // This is the same position that OnReset sets, so a first show and a show after a restart
        // start from the same place.
        movePositionUiElementIntro.SetPosition( new Vector3( 1900.0f, 0.0f, 0.0f ) );
    }
    private void OnDestroy()
    {
        if ( EG_Core.GetInstance() != null )
        {
            EG_Core.GetInstance().StopTimerWithID( timerId );
        }
    }
    public void Show( string message )
    {

        messageLbl.text = message.ToUpper();
        // Because the timer starts in this completion callback, closeTime is counted from the end
        // of the slide-in, not from the call to Show.
        movePositionUiElementIntro.DoItemEffect( ()=>
        {
            InitTimer();
        });
    }
    public void Hide()
    {
        movePositionUiElementExtro.DoItemEffect();
    }
    public void IOnRestart()
    {
        OnReset();
    }
    private void InitTimer()
    {
        // allowGamePaused is passed to StartTimerId together with closeTime.
        timerId = EG_Core.GetInstance().StartTimerId( closeTime, allowGamePaused, this, (cacheAction)=>
        {
            ( cacheAction.Context as IntroMessagesUI ).Hide();
        });
    }
    private void OnReset()
    {
        if ( EG_Core.GetInstance() != null )
        {
            EG_Core.GetInstance().StopTimerWithID( timerId );
        }
        movePositionUiElementExtro.DoDisableEffect();
        movePositionUiElementIntro.DoDisableEffect();
        movePositionUiElementIntro.SetPosition( new Vector3( 1900.0f, 0.0f, 0.0f ) );
    }
}
