/*
 * Zoom effect for a UI transform using DOTween. DoItemEffect shrinks the transform to 0.01 and
 * then, after an optional core timer delay, scales it to size with the configured ease and loops.
 * DoDisableEffect cancels a pending delay, kills the tween, shrinks the transform back to 0.01 and
 * runs the stored callback once. The tween finishing on its own does not call it.
 */
namespace welvalin.ui {
	using System;
	using DG.Tweening;
	using welvalin.core;
	using welvalin.util;
	using UnityEngine;
    
	[Serializable]
    public class ZoomInOutUIElement : MonoBehaviour {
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
        [SerializeField]
        private Ease easyType = Ease.Linear;
        [SerializeField]
        private int numberOfLoops = 1;
        [SerializeField]
        private LoopType loopType;

        private uint timerId;
        private Action onCompleteAnimation;

        private void OnDestroy() {
            if (itemSelectionTR != null) {
                itemSelectionTR.DOKill();
            }

            if(EG_Core.GetInstance() != null) {
                EG_Core.GetInstance().StopTimerWithID(timerId);
            }
        }

        public void DoItemEffect(Action onCompleteAnimation = null) {
            // The shrink happens before any delay, so the element stays almost invisible while it
            // waits to zoom in.
            itemSelectionTR.localScale = new Vector3(0.01f, 0.01f, 0.01f);
            this.onCompleteAnimation = onCompleteAnimation;

            if (delayToStart > 0f) {
                timerId = EG_Core.GetInstance().StartTimerId(delayToStart, this, (cacheAction) => {
                    (cacheAction.Context as ZoomInOutUIElement).StartEffect();
                });
            } else {
                StartEffect();
            }
        }

        public void DoDisableEffect(Action onCompleteAnimation = null) {
            this.onCompleteAnimation = onCompleteAnimation;
            // Cancels a delayed start that is still pending, so the zoom cannot begin after being
            // disabled.
            EG_Core.GetInstance().StopTimerWithID(timerId);

            EndAnimation();
        }

        private void EndAnimation() {
            itemSelectionTR.DOKill();
            // Disabling returns the transform to the same 0.01 start scale that DoItemEffect uses,
            // not to one.
            itemSelectionTR.localScale = new Vector3(0.01f, 0.01f, 0.01f);
            if (onCompleteAnimation != null) {
                onCompleteAnimation();
                onCompleteAnimation = null;
            }
        }

        private void StartEffect() {
            // DOScale sets an absolute scale, so size 2 means a final scale of two. With 2 loops
            // and LoopType.Yoyo, the transform grows from 0.01 to 2 and shrinks back once.
            itemSelectionTR.DOScale(new Vector3(size, size, size), duration).SetEase(easyType).SetLoops(numberOfLoops, loopType);
        }
    }
}
