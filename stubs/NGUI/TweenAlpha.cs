// Stand-in for NGUI's TweenAlpha: tweens the alpha of the UIRect on its object (or below it).

public class TweenAlpha : UITweener
{
    public float from = 1f;
    public float to = 1f;

    private UIRect mRect;
    private float mValue = 1f;

    private UIRect target
    {
        get
        {
            // Only a UIRect is looked for here; NGUI's TweenAlpha also tweens a SpriteRenderer or
            // a renderer's material when the object has no UIRect.
            if (mRect == null)
            {
                mRect = GetComponent<UIRect>();
                if (mRect == null)
                {
                    mRect = GetComponentInChildren<UIRect>();
                }
            }
            return mRect;
        }
    }

    public float value
    {
        get { return target != null ? target.alpha : mValue; }
        set
        {
            mValue = value;
            if (target != null)
            {
                target.alpha = value;
            }
        }
    }

    protected override void OnUpdate(float factor, bool isFinished)
    {
        value = from + (to - from) * factor;
    }
}
