/*
 * Shows a boss-killed banner for a fixed time. Show turns on the background and label, starts a
 * heartbeat effect, plays a sound and starts a timer that calls Hide after closeTime seconds. Hide
 * reverses the visuals, stops the timer and runs the callback given to Show a single time.
 * OnDestroy drops that callback and stops any pending timer.
 */
using welvalin;
using welvalin.welvalin;
using welvalin.welvalin.audio;
using welvalin.welvalin.core;
using welvalin.welvalin.util;
using welvalin.ui;
using UnityEngine;

public class BossKilledUI : MonoBehaviour
{
    [ SerializeField ]
    private GameObject backgroundGO;
    [ SerializeField ]
    private UILabel messageLbl;
    [ SerializeField ]
    private HeartbeatUIElementNotLoopable heartbeatUiElement;
    [ SerializeField ]
    private float closeTime = 2.0f;
    [ Header( "Sound" ) ]
    [ SerializeField ]
    private AudioFile sound;
    private uint timerId;
    private System.Action onCompleted;
    private bool soundWasSet;
    private void OnDestroy()
    {
        onCompleted = null;
        if ( EG_Core.GetInstance() != null )
        {
            EG_Core.GetInstance().StopTimerWithID( timerId );
        }
    }
    public void IOnRestart()
    {
        gameObject.transform.localScale = Vector3.one;
        backgroundGO.SetActive( false );
    }
    public void Show( System.Action oncompleted = null )
    {
        // The sound is registered with the core only on the first Show. soundWasSet is never
        // cleared, so later shows skip this step.
        if ( !soundWasSet )
        {
            soundWasSet = true;
            EG_Core.GetInstance().SetId( sound );
        }

        onCompleted = oncompleted;
        backgroundGO.SetActive( true );
        messageLbl.enabled = true;
        heartbeatUiElement.DoItemEffect();
        InitTimer();
        EG_Core.GetInstance().PlaySound( sound, sound.GetVolume(), false );
    }
    public void Hide()
    {
        backgroundGO.SetActive( false );
        messageLbl.enabled = false;
        heartbeatUiElement.DoDisableEffect();
        OnResetTimer();
    }
    private void InitTimer()
    {
        // The lambda reaches the instance through cacheAction.Context instead of capturing this.
        timerId = EG_Core.GetInstance().StartTimerId( closeTime, true, this, (cacheAction)=>
        {
            ( cacheAction.Context as BossKilledUI ).Hide();
        });
    }
    private void OnResetTimer()
    {
        EG_Core.GetInstance().StopTimerWithID( timerId );
        // The callback is cleared after it runs, so a second Hide does not invoke it again.
        if ( onCompleted != null )
        {
            onCompleted();
            onCompleted = null;
        }
    }
}
