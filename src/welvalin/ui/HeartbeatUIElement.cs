/*
 * Looping heartbeat pulse for a UI transform using DOTween. DoItemEffect starts an elastic
 * scale-up that yoyos forever, optionally after a core timer delay that may run while the game is
 * paused. DoDisableEffect cancels a pending delay, kills the tween, resets the scale to one and
 * runs the stored callback once. The animation itself never calls the callback, because its loop
 * has no end.
 */
namespace welvalin.ui {
	using System;
	using DG.Tweening;
	using welvalin.core;
	using welvalin.util;
	using UnityEngine;

	[Serializable]
	public class HeartbeatUIElement : MonoBehaviour {
        /// <summary>
        /// The size the object will reach
        /// </summary>
        [SerializeField]
        private float size = 2.0f;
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
        private float duration;
        /// <summary>
        /// True to run the animation while the game is paused
        /// </summary>
        [SerializeField]
        private bool allowGamePaused;

        private uint timerId;
        private Action onCompleteAnimation;

        /// <summary>
        /// Stops any running tween and any pending delay timer so neither reaches this component
        /// after it is destroyed. The core instance is checked because it may no longer exist.
        /// </summary>
        private void OnDestroy() {
            if (itemSelectionTR != null) {
                itemSelectionTR.DOKill();
            }

            if (EG_Core.GetInstance() != null) {
                EG_Core.GetInstance().StopTimerWithID(timerId);
            }
        }

        public void DoItemEffect(Action onCompleteAnimation = null) {            
            this.onCompleteAnimation = onCompleteAnimation;

            if (delayToStart > 0f) {
                timerId = EG_Core.GetInstance().StartTimerId(delayToStart, allowGamePaused, this, (cacheAction) => {
                    (cacheAction.Context as HeartbeatUIElement).StartEffect();
                });
            } else {
                StartEffect();
            }
        }

        public void DoDisableEffect(Action onCompleteAnimation = null) {
            this.onCompleteAnimation = onCompleteAnimation;
            // Cancels a delayed start that is still pending, so the pulse cannot begin after being
            // disabled.
            EG_Core.GetInstance().StopTimerWithID(timerId);

            EndAnimation();
        }

        private void EndAnimation() {
            itemSelectionTR.DOKill();
            itemSelectionTR.localScale = Vector3.one;
            if (onCompleteAnimation != null) {
                onCompleteAnimation();
                onCompleteAnimation = null;
            }
        }

        private void StartEffect() {
            // DOBlendableScaleBy adds size to the current scale, so with size 2 a scale of one
            // grows to three and back. SetLoops(-1) repeats this endlessly.
            itemSelectionTR.DOBlendableScaleBy(new Vector3(size, size, size), duration).SetEase(Ease.OutElastic).SetLoops(-1, LoopType.Yoyo);
        }
    }
}
