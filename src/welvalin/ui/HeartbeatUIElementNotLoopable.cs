/*
 * One-shot pulse for a UI transform using DOTween. After an optional delay from a core timer that
 * may run while the game is paused, it scales the transform up by size once with the configured
 * ease. DoDisableEffect cancels a pending delay, kills the tween, resets the scale to one and runs
 * the stored callback once. The tween finishing on its own does not call the callback.
 */
namespace welvalin.ui {
	using System;
	using DG.Tweening;
	using welvalin.core;
	using welvalin.util;
	using UnityEngine;

	[Serializable]
	public class HeartbeatUIElementNotLoopable : MonoBehaviour {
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
        /// Ease curve for the single scale-up, linear unless set in the Inspector.
        /// </summary>
        [SerializeField]
        private Ease easeType = Ease.Linear;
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
                    (cacheAction.Context as HeartbeatUIElementNotLoopable).StartEffect();
                });
            } else {
                StartEffect();
            }
        }

        public void DoDisableEffect(Action onCompleteAnimation = null) {
            this.onCompleteAnimation = onCompleteAnimation;
            // Cancels a delayed start that is still pending, so the scale-up cannot begin after
            // being disabled.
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
            // No loop is set, so with size 2 a transform at scale one ends at scale three. It
            // stays there until DoDisableEffect resets it to one.
            itemSelectionTR.DOBlendableScaleBy(new Vector3(size, size, size), duration).SetEase(easeType);
        }
    }
}
