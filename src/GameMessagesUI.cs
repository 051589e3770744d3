/*
 * Types a message out with a typewriter effect and clears it after a pause. Show resets the label
 * and timer, sets the text and restarts the effect. When the effect reports it has finished, the
 * handler subscribed in Awake starts a timer that calls Hide. Hide and IOnRestart stop the effect
 * and empty the label but leave it enabled, so the next Show can reuse it.
 */
using welvalin;
using welvalin.welvalin;
using welvalin.welvalin.core;
using welvalin.welvalin.util;
using UnityEngine;

public class GameMessagesUI : MonoBehaviour
{
    [ SerializeField ]
    private UILabel messageLbl;
    [ SerializeField ]
    private TypewriterEffectCustom effect;
    [ SerializeField ]
    private float closeTime = 2.0f;
    private uint timerId;
    private float timeAnimation;
    private void Awake()
    {
        effect.onFinished.Add( new EventDelegate( OnTextFinished ) );
    }
    private void OnDestroy()
    {
        if ( EG_Core.GetInstance() != null )
        {
            EG_Core.GetInstance().StopTimerWithID( timerId );
        }
    }
    public void Show( string message, float time = 0.0f )
    {
        OnReset();
        messageLbl.text = message;
        effect.ResetAndPlay();
        effect.enabled = true;
        // This value is only read when typing finishes and the close timer starts. A value of 0
        // means closeTime is used instead.
        timeAnimation = time;
    }
    public void Hide()
    {
        if( effect != null )
        {
            effect.enabled = false;
        }
        if( messageLbl != null )
        {
            messageLbl.enabled = true;
            messageLbl.text = "";
        }
    }
    public void IOnRestart()
    {
        if ( EG_Core.GetInstance() != null )
        {
            EG_Core.GetInstance().StopTimerWithID( timerId );
        }
        effect.enabled = false;
        messageLbl.enabled = true;
        messageLbl.text = "";
    }
    private void InitTimer()
    {
        // With Show(msg) the time is 0, so the wait is closeTime (2 s by default). With Show(msg,
        // 5) it waits 5 s after the last character appears.
        timerId = EG_Core.GetInstance().StartTimerId( timeAnimation == 0.0f ? closeTime : timeAnimation, this, (cacheAction)=>
        {
            ( cacheAction.Context as GameMessagesUI ).Hide();
        });
    }
    private void OnTextFinished()
    {
        InitTimer();
    }
    private void OnReset()
    {
        EG_Core.GetInstance().StopTimerWithID( timerId );
        messageLbl.enabled = true;
        messageLbl.text = "";
    }
}
