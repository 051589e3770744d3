/*
 * Slides an object between two configured positions using a TweenPosition on the same object, to
 * open or close it, and can also toggle its active state. DoOpenEffect and DoCloseEffect choose
 * from/to values according to tweenType, record the direction in isOpening, and restart the tween.
 * When the tween ends, OnDoTweenPositionFinished reads isOpening to fire the matching stored
 * callback. Awake must run before either effect, since it fetches the tween and transform and
 * builds the finish delegate. SetOpenPosition and SetClosePosition change the target positions at
 * runtime.
 */
using UnityEngine;
namespace welvalin.welvalin.ui
{
    [RequireComponent(typeof(TweenPosition))]
    public class TweenedNGUIPositionOpenCloseFX : MonoBehaviour, IOpenCloseEffects
    {
        /// <summary>
        /// Chooses which axes move. MoveXYZ uses the full vectors, while MoveX and MoveY take one
        /// coordinate from them and the other from the current transform position, with z fixed at
        /// 0.
        /// </summary>
        public enum TweenType : int
        {
            MoveXYZ=0,
            MoveX=1,
            MoveY=2
        }

        [SerializeField]
        private TweenType tweenType;
        [SerializeField]
        private float delay;
        private TweenPosition tweenPosition;

        [SerializeField]
        private float openTime = 0.5f;
        [SerializeField]
        private float closeTime = 0.5f;
        [SerializeField]
        private Vector3 onOpenMoveToVec = Vector3.zero;
        [SerializeField]
        private Vector3 onCloseMoveToVec = Vector3.zero;
        [SerializeField]
        private bool withClose = true;
        /// <summary>
        /// Direction of the last tween started, read when it finishes to decide which callback to
        /// fire.
        /// </summary>
        private bool isOpening;

        #region PUBLIC
        public void SetOpenPosition(Vector3 position)
        {
            onOpenMoveToVec = position;
        }
        public void SetClosePosition(Vector3 position)
        {
            onCloseMoveToVec = position;
        }
        #endregion




        private EventDelegate delegateNGUIPositionTween;
        private Transform rect;
        private System.Action OnOpenFXFinished;
        private System.Action OnCloseFXFinished;
        private void Awake()
        {
            
            delegateNGUIPositionTween = new EventDelegate(OnDoTweenPositionFinished);
            rect = gameObject.GetComponent<Transform>();
            tweenPosition = gameObject.GetComponent<TweenPosition>();
        }
        public void DoDestroy()
        {
            delegateNGUIPositionTween = null;
            OnOpenFXFinished = null;
            OnCloseFXFinished = null;
        }
        public void DoReset()
        {
            OnOpenFXFinished = null;
            OnCloseFXFinished = null;
        }
        public void DoOpenEffect(System.Action onOpenFXFinished)
        {
            OnOpenFXFinished = onOpenFXFinished;

            if (withClose)
            {
                // The object is activated before the tween starts so the tween can update.
                gameObject.SetActive(true);
            }
            switch (tweenType)
            {
                case TweenType.MoveXYZ:
                    isOpening = true;
                    tweenPosition.from = onCloseMoveToVec;
                    tweenPosition.to = onOpenMoveToVec;
                    break;
                case TweenType.MoveX:
                    isOpening = true;
                    // For example, a close vector of (-300, 0, 0), an open vector of (0, 0, 0) and
                    // the object at y 120 give a slide from (-300, 120, 0) to (0, 120, 0).
                    tweenPosition.from = new Vector3(onCloseMoveToVec.x, rect.position.y, 0);
                    tweenPosition.to = new Vector3(onOpenMoveToVec.x, rect.position.y, 0);
                    break;
                case TweenType.MoveY:
                    isOpening = true;
                    tweenPosition.from = new Vector3(rect.position.x, onCloseMoveToVec.y, 0);
                    tweenPosition.to = new Vector3(rect.position.x, onOpenMoveToVec.y, 0);
                    break;
                default:
                    break;
            }

            tweenPosition.delay = delay;
            tweenPosition.duration = openTime;
            // Rewinding first makes PlayForward start at from, even if an earlier tween was
            // stopped partway.
            tweenPosition.ResetToBeginning();
            // The delegate removes itself in OnDoTweenPositionFinished, so it has to be added
            // again for every run.
            tweenPosition.SetOnFinished(delegateNGUIPositionTween);
            tweenPosition.PlayForward();
        }
        public void DoCloseEffect(System.Action onCloseFXFinished)
        {
            // The object is not activated here; when withClose is set, it is only deactivated once
            // the close finishes.
            this.OnCloseFXFinished = onCloseFXFinished;
            switch (tweenType)
            {
                case TweenType.MoveXYZ:
                    isOpening = false;
                    tweenPosition.from = onOpenMoveToVec;
                    tweenPosition.to = onCloseMoveToVec;
                    break;
                case TweenType.MoveX:
                    isOpening = false;
                    // This mirrors the open case, moving from the open coordinate to the close
                    // coordinate on the moving axis.
                    tweenPosition.from = new Vector3(onOpenMoveToVec.x, rect.position.y, 0);
                    tweenPosition.to = new Vector3(onCloseMoveToVec.x, rect.position.y, 0);
                    break;
                case TweenType.MoveY:
                    isOpening = false;
                    tweenPosition.from = new Vector3(rect.position.x, onOpenMoveToVec.y, 0);
                    tweenPosition.to = new Vector3(rect.position.x, onCloseMoveToVec.y, 0);
                    break;
                default:
                    break;
            }
            tweenPosition.delay = delay;
            tweenPosition.duration = closeTime;
            tweenPosition.ResetToBeginning();
            tweenPosition.SetOnFinished(delegateNGUIPositionTween);
            tweenPosition.PlayForward();
        }

        //TweenedNGUIPositionOpenCloseFX
        private void TriggerOpenFinishedEvent()
        {
            // The callback is invoked and then cleared; unlike the close path, the active state
            // does not change here.
            if (OnOpenFXFinished != null) OnOpenFXFinished();
            OnOpenFXFinished = null;
        }
        private void TriggerCloseFinishedEvent()
        {
            // Deactivation comes before the callback, so an open started from within it keeps the object active.
            System.Action callback = OnCloseFXFinished;
            OnCloseFXFinished = null;
            if (withClose)
            {
                gameObject.SetActive(false);
            }
            if (callback != null) callback();
        }

        private void OnDoTweenPositionFinished()
        {
            tweenPosition.RemoveOnFinished(delegateNGUIPositionTween);
            // isOpening still holds the direction of the tween that just ended, because only
            // DoOpenEffect and DoCloseEffect change it.
            if (isOpening) TriggerOpenFinishedEvent();
            else TriggerCloseFinishedEvent();
        }
    }
}
