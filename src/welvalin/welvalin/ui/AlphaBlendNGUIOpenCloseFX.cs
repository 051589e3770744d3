/*
 * Fades an NGUI widget's alpha in or out with a TweenAlpha on the same object and reports
 * completion through one stored callback. DoOpenEffect and DoCloseEffect first set the widget to
 * the starting alpha, then call DoFade to configure and restart the tween. When the tween ends,
 * OnDoFadeFinished deactivates the object after a fade to zero if withClose is set, then invokes
 * the callback. Awake must run before any effect or SetFadeTimes call: it fetches the tween,
 * builds the finish delegate and records the inspector times that zero arguments fall back to.
 */
using UnityEngine;
namespace welvalin.welvalin.ui
{
    [RequireComponent(typeof(TweenAlpha))]
    public class AlphaBlendNGUIOpenCloseFX : MonoBehaviour, IOpenCloseEffects
    {
        private TweenAlpha tweenAlpha;
        [SerializeField]
        private UIWidget rootObject;
        
        [SerializeField]
        private float delayTime;
        /// <summary>
        /// Awake copies the inspector values into these fields, and SetFadeTimes restores them when
        /// it is passed 0.
        /// </summary>
        private float initialdelayTime;
        [SerializeField]
        private float fadeInTime = 1f;
        [SerializeField]
        private float fadeOutTime = 1f;
        private float initialFadeInTime = 1f;
        private float initialfadeOutTime = 1f;
        [SerializeField]
        private bool withClose = true;

        private System.Action onAlphaFinished;
        private EventDelegate delegateAlpha;
      private void Awake()
        {
        tweenAlpha = gameObject.GetComponent<TweenAlpha>();
        initialdelayTime = delayTime;
        initialFadeInTime = fadeInTime;
        initialfadeOutTime = fadeOutTime;
        delegateAlpha = new EventDelegate(OnDoFadeFinished);
        }

        public void DoDestroy()
        {
            delegateAlpha = null;
            onAlphaFinished = null;
        }
        public void DoReset()
        {
            onAlphaFinished = null;
        }
        public void SetAlpha(float alpha)
        {
            rootObject.alpha = alpha;
        }
        public void SetRootObject(UIWidget widget)
        {
            rootObject = widget;
        }
        public void SetFadeTimes(float fadeIn, float fadeOut, float delay)
        {
        // A zero argument restores the Awake value rather than meaning an instant fade. For
        // example, SetFadeTimes(0, 2, 0) keeps fadeIn and delay at their inspector values and sets
        // fadeOut to 2.
        fadeInTime = fadeIn == 0 ? initialFadeInTime : fadeIn;
        fadeOutTime = fadeOut == 0 ? initialfadeOutTime : fadeOut;
        delayTime = delay == 0 ? initialdelayTime : delay;
        }
        public void DoOpenEffect(System.Action onOpenFXFinished)
        {
            if (withClose && !gameObject.activeInHierarchy)
            {
                gameObject.SetActive(true);
            }
            this.onAlphaFinished = onOpenFXFinished;
            rootObject.alpha = 0;

            DoFade(1, fadeInTime, delayTime);
        }
        public void DoCloseEffect(System.Action onCloseFXFinished)
        {
            // If the widget is already fully transparent, no tween runs: the object is deactivated
            // when withClose is set, and the callback fires synchronously.
            if (rootObject.alpha == 0)
            {
                if (withClose)
                {
                    gameObject.SetActive(false);
                }
                if (onCloseFXFinished != null) onCloseFXFinished();
                return;
            }
            this.onAlphaFinished = onCloseFXFinished;
            rootObject.alpha = 1;

            DoFade(0, fadeOutTime, delayTime);
        }

        //AlphaBlendNGUIOpenCloseFX
        private void DoFade(float to, float time, float delay)
        {
            // from reads the alpha that the caller has just set, so an open runs from 0 to 1 and a
            // close from 1 to 0.
            tweenAlpha.from = rootObject.alpha;
            tweenAlpha.to = to;
            tweenAlpha.delay = delay;
            tweenAlpha.duration = time;
            tweenAlpha.SetOnFinished(delegateAlpha);
            // Rewinding first makes PlayForward start at from, even if an earlier fade was stopped
            // partway.
            tweenAlpha.ResetToBeginning();
            tweenAlpha.PlayForward();
        }
        private void OnDoFadeFinished()
        {
            tweenAlpha.RemoveOnFinished(delegateAlpha);
            // A final value of 0 identifies a finished fade-out.
            if (withClose && tweenAlpha.value == 0)
            {
                gameObject.SetActive(false);
            }
            if (onAlphaFinished != null)
            {
                onAlphaFinished();
            }
        }
    }
}
