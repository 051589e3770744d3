/*
 * Scales an object up from zero to one to open it and back down to close it, using a TweenScale on
 * the same object, and fires the stored open or close callback when the tween ends. Awake must run
 * first to fetch the tween and build the finish delegate. The direction is not stored separately:
 * OnDoTweenScaleFinished works it out from the tween's target scale.
 */
using UnityEngine;
namespace welvalin.welvalin.ui
{
    [RequireComponent(typeof(TweenScale))]
    public class TweenedScaleNGUIOpenCloseFX : MonoBehaviour, IOpenCloseEffects
    {
        private TweenScale tweenScale;
        [SerializeField]
        private float delay;
        [SerializeField]
        private float openTime = 0.5f;
        [SerializeField]
        private float closeTime = 0.5f;
        [SerializeField]
        private bool withClose = true;
        private EventDelegate delegateNGUITween;
        System.Action onOpenFXFinished;
        System.Action onCloseFXFinished;
      private void Awake()
        {
        delegateNGUITween = new EventDelegate(OnDoTweenScaleFinished);
        tweenScale = gameObject.GetComponent<TweenScale>();
        }

        public void DoDestroy()
        {
            delegateNGUITween = null;
            onOpenFXFinished = null;
            onCloseFXFinished = null;
        }
        public void DoReset()
        {
            onOpenFXFinished = null;
            onCloseFXFinished = null;
        }
        public void DoOpenEffect(System.Action onOpenFXFinished)
        {
            this.onOpenFXFinished = onOpenFXFinished;
            if (withClose)
            {
                // The object is activated before the tween so the tween can update while it scales
                // up.
                gameObject.SetActive(true);
            }
            tweenScale.from = Vector3.zero;
            tweenScale.to = Vector3.one;
            tweenScale.delay = delay;
            tweenScale.duration = openTime;
            // Rewinding makes PlayForward start from scale zero even if an earlier tween was
            // stopped partway.
            tweenScale.ResetToBeginning();
            tweenScale.SetOnFinished(delegateNGUITween);
            tweenScale.PlayForward();
        }
        public void DoCloseEffect(System.Action onCloseFXFinished)
        {
            this.onCloseFXFinished = onCloseFXFinished;
            tweenScale.from = Vector3.one;
            tweenScale.to = Vector3.zero;
            tweenScale.delay = delay;
            tweenScale.duration = closeTime;
            tweenScale.ResetToBeginning();
            tweenScale.SetOnFinished(delegateNGUITween);
            tweenScale.PlayForward();
        }

        //TweenedScaleNGUIOpenCloseFX
        private void TriggerOpenFinishedEvent(){
        // The callback is invoked and then cleared, so a later tween cannot fire it again.
        if (onOpenFXFinished != null) onOpenFXFinished();
        onOpenFXFinished = null;
        }
        private void TriggerCloseFinishedEvent(){
        // Deactivation comes before the callback, so an open started from within it keeps the object active.
        System.Action callback = onCloseFXFinished;
        onCloseFXFinished = null;
        if (withClose) {
            gameObject.SetActive(false);
        }
        if (callback != null) callback();
        }
        private void OnDoTweenScaleFinished()
        {
        tweenScale.RemoveOnFinished(delegateNGUITween);
        // The target scale shows the direction: to equal to Vector3.one means an open just ended,
        // and any other value means a close.
        if (tweenScale.to == Vector3.one) TriggerOpenFinishedEvent();
        else TriggerCloseFinishedEvent();
        }
    }
}
