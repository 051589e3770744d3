// Stand-in for NGUI's UIButtonColor: keeps the button's visual state (normal, pressed).
using UnityEngine;

public class UIButtonColor : MonoBehaviour
{
    public enum State
    {
        Normal,
        Pressed,
    }

    private State mState = State.Normal;

    public virtual void SetState(State state, bool instant)
    {
        mState = state;
    }
}
