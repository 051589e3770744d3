/*
 * Drives a boss intro card. Init and OnReset put the effects into a resting state: the exit movers
 * are played and the intro and name effects are disabled. Show fills and upper-cases the title,
 * sets the message, and plays the title-in, name and intro effects without touching the exit ones.
 * Hide turns off the name effect and plays the title-out and exit movers. GetTimeEffect exposes
 * the serialized timeNameEffect duration to other code.
 */
using welvalin.welvalin;
using welvalin.welvalin.ui;
using welvalin.welvalin.util;
using welvalin.ui;
using UnityEngine;

public class BossPresentationUI : MonoBehaviour
{
    [ SerializeField ]
    private UILabel titleLbl;
    [ SerializeField ]
    private UILabel messageLbl;
    [ SerializeField ]
    private MovePositionFX movePositionUiElementIntro;
    [ SerializeField ]
    private MovePositionFX movePositionUiElementExtro;
    [ SerializeField ]
    private MovePositionTransformFX titleIntroIn;
    [ SerializeField ]
    private MovePositionFX titleIntroOut;
    [ SerializeField ]
    private ZoomInOutUIElement nameEffect;
    [ SerializeField ]
    private float timeNameEffect = 1.0f; 
    public float GetTimeEffect { get{ return timeNameEffect; } }
    private void OnDestroy()
    {
        movePositionUiElementExtro = null;
        movePositionUiElementIntro = null;
        titleLbl = null;
        messageLbl = null;
        nameEffect = null;
        titleIntroIn = null;
        titleIntroOut = null;
    }
    /// <summary>
    /// Init makes the same five calls as OnReset, so a first show starts from the same state as a
    /// show after restart.
    /// </summary>
    public void Init()
    {
        nameEffect.DoDisableEffect();
        movePositionUiElementExtro.DoItemEffect();
        movePositionUiElementIntro.DoDisableEffect();
        titleIntroIn.DoDisableEffect();
        titleIntroOut.DoItemEffect();
    }
    public void IOnRestart()
    {
        OnReset();
    }
    public void Show( string title, string message )
    {
        // ToUpper uses the current culture's rules. A null title throws here.
        titleLbl.text = title.ToUpper();
        messageLbl.text = message;
        titleIntroIn.DoItemEffect();
        nameEffect.DoItemEffect();
        movePositionUiElementIntro.DoItemEffect();
    }
    public void Hide()
    {
        // Hide does not disable the intro movers; the next OnReset or Init does that.
        nameEffect.DoDisableEffect();
        titleIntroOut.DoItemEffect();
        movePositionUiElementExtro.DoItemEffect();
    }
    private void OnReset()
    {
        movePositionUiElementExtro.DoItemEffect();
        movePositionUiElementIntro.DoDisableEffect();
        nameEffect.DoDisableEffect();
        titleIntroIn.DoDisableEffect();
        titleIntroOut.DoItemEffect();
    }
}
