/*
 * Shows a game-over message with a heartbeat effect, hides it after closeTime seconds through a
 * core timer, and runs the callback passed to Show a single time. OnReset is public, so callers
 * can stop the timer and fire the callback without hiding the label.
 */
using welvalin;
using welvalin.welvalin;
using welvalin.welvalin.util;
using welvalin.ui;
using UnityEngine;

public class GameoverUI : MonoBehaviour
{
    [ SerializeField ]
    private UILabel messageLbl;
    [ SerializeField ]
    private HeartbeatUIElement heartbeatUiElement;
    [ SerializeField ]
    private float closeTime = 2.0f;
    private uint timerId;
    private System.Action onCompleted;
    private void OnDestroy()
    {
        onCompleted = null;
        if ( EG_Core.GetInstance() != null )
        {
            EG_Core.GetInstance().StopTimerWithID( timerId );
        }
    }
    /// <summary>
    /// A restart only restores the scale. The label and heartbeat state are left as they are.
    /// </summary>
    public void IOnRestart()
    {
        gameObject.transform.localScale = Vector3.one;
    }
    public void Show( System.Action oncompleted = null )
    {
        onCompleted = oncompleted;
        messageLbl.enabled = true;
        heartbeatUiElement.DoItemEffect();
        InitTimer();
    }
    public void Hide()
    {
        messageLbl.enabled = false;
        heartbeatUiElement.DoDisableEffect();
        OnReset();
    }
    private void InitTimer()
    {
        timerId = EG_Core.GetInstance().StartTimerId( closeTime, this, (cacheAction)=>
        {
            ( cacheAction.Context as GameoverUI ).Hide();
        });
    }
    public void OnReset()
    {
        EG_Core.GetInstance().StopTimerWithID( timerId );
        if ( onCompleted != null )
        {
            // Clearing the callback after the call means a later Hide or OnReset does not run it
            // again.
            onCompleted();
            onCompleted = null;
        }
    }
}
