/*
 * Moves a UI transform to a local target position using DOTween, optionally after a delay. Init
 * replaces the target, SetPosition places the transform at once, and DoItemEffect starts the move.
 * The stored callback fires once, either when the move completes or when DoDisableEffect runs.
 * DoDisableEffect only runs and clears the callback; it leaves any running move or pending delay
 * in place.
 */
namespace welvalin.ui {
	using System;
	using DG.Tweening;
	using welvalin.core;
	using welvalin.util;
	using UnityEngine;

	[Serializable]
    public class MovePositionUIElement : MonoBehaviour {
        [SerializeField]
        private Vector3 moveTo = new Vector3(1.0f, 1.0f, 1.0f);
        /// <summary>
        /// The object to move
        /// </summary>
        [Tooltip("The object to move")]
        [SerializeField]
        private Transform itemSelectionTR;
        /// <summary>
        /// The delay before doing the movement
        /// </summary>
        [SerializeField]
        private float delayToStart;
        /// <summary>
        /// The animation speed
        /// </summary>
        [SerializeField]
        private float animationSpeed;
        [SerializeField]
        private Ease easeType = Ease.Linear;
        /// <summary>
        /// Read only through GetId.
        /// </summary>
        [SerializeField]
        private int id;

        private uint timerId;
        private Action onCompleteAnimation;

        public int GetId {
            get {
                return id;
            }
        }

        private void OnDestroy() {
            // Stops a pending delayed start; the core instance is checked because it may no longer
            // exist.
            if (EG_Core.GetInstance() != null) {
                EG_Core.GetInstance().StopTimerWithID(timerId);
            }
        }

        public void Init(Vector3 newposition) {
            // Takes effect on the next move; a move already running keeps its old target.
            moveTo = newposition;
        }

        public void SetPosition(Vector3 newposition) {
            itemSelectionTR.localPosition = newposition;
        }

        public void DoItemEffect(Action onCompleteAnimation = null) {
            this.onCompleteAnimation = onCompleteAnimation;            

            if (delayToStart > 0f) {
                // The timer id is kept so OnDestroy can stop the delayed start.
                timerId = EG_Core.GetInstance().StartTimerId(delayToStart, this, (cacheAction) => {
                    (cacheAction.Context as MovePositionUIElement).StartEffect();
                });                
            } else {
                StartEffect();
            }
        }

        public void DoDisableEffect(Action onCompleteAnimation = null) {
            this.onCompleteAnimation = onCompleteAnimation;

            EndAnimation();
        }

        /// <summary>
        /// Returns the world position, while SetPosition and the move work in local space.
        /// </summary>
        public Vector3 GetPivotPosition() {
            return itemSelectionTR.position;
        }

        private void EndAnimation() {
            if (onCompleteAnimation != null) {
                onCompleteAnimation();
                onCompleteAnimation = null;
            }
        }

        private void StartEffect() {
            // animationSpeed is used as the tween duration in seconds, so larger values make the
            // move slower. OnComplete routes into EndAnimation to fire the callback.
            itemSelectionTR.DOLocalMove(moveTo, animationSpeed).SetEase(easeType).OnComplete(EndAnimation);
        }
    }
}
