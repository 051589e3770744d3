/*
 * Tweens an item's local position to moveTo when its navigation item is selected, after an
 * optional delay run by the core timer, and invokes the stored callback when the tween completes.
 * There is no move back: deselect only swaps in its own callback and fires it at once. Both paths
 * share the callback field, which is cleared after it runs.
 */
namespace welvalin.welvalin.ui
{
    using System;
    using DG.Tweening;
    using global::welvalin.welvalin.core;
    using global::welvalin.welvalin.util;
    using UnityEngine;

    [Serializable]
    public class MovePositionFX : MonoBehaviour, INavigationItemEffect
    {
        [SerializeField]
        private Vector3 moveTo = new Vector3(1.3f, 1.3f, 1.3f);

        [SerializeField, Tooltip("The object to move")]
        private Transform itemSelectionTR;

        [SerializeField]
        private float delayToStart;

        [SerializeField]
        private float animationSpeed;

        [SerializeField]
        private Ease easeType = Ease.Linear;

        [SerializeField]
        private int id;

        /// <summary>
        /// Forwarded to the core timer for the delayed start; the tween itself gets no such flag.
        /// </summary>
        [SerializeField]
        private bool allowGamePaused;

        private uint timerId;
        private Action onCompleteAnimation;

        public int GetId => this.id;

        private void OnDestroy()
        {
            if (EG_Singleton<EG_Core>.GetInstance() != null)
            {
                EG_Singleton<EG_Core>.GetInstance().StopTimerWithID(this.timerId);
            }
        }

        public void Init()
        {
        }

        public void SetPosition(Vector3 newposition) => this.itemSelectionTR.localPosition = newposition;

        public void DoItemEffect(Action onCompleteAnimation = null)
        {
            // Stored before the delay, so a deselect during the delay replaces it before it can
            // run.
            this.onCompleteAnimation = onCompleteAnimation;
            if (this.delayToStart > 0f)
            {
                this.timerId = EG_Singleton<EG_Core>.GetInstance().StartTimerId(this.delayToStart, this.allowGamePaused, this, delegate (EG_Timer cacheAction)
                {
                    (cacheAction.Context as MovePositionFX).StartEffect();
                });
            }
            else
            {
                this.StartEffect();
            }
        }

        public void DoDisableEffect(Action onCompleteAnimation = null)
        {
            // Deselect neither stops the timer nor kills the tween, so a pending move still plays;
            // its OnComplete then finds the field cleared and calls nothing.
            this.onCompleteAnimation = onCompleteAnimation;
            this.EndAnimation();
        }

        public Vector3 GetPivotPosition()
        {
            return this.itemSelectionTR.position;
        }

        private void EndAnimation()
        {
            if (this.onCompleteAnimation != null)
            {
                this.onCompleteAnimation();
                // Cleared after the call, so the tween's OnComplete and a deselect cannot both run
                // the same callback.
                this.onCompleteAnimation = null;
            }
        }

        private void StartEffect()
        {
            // animationSpeed is the tween duration in seconds, so 0.5 reaches moveTo half a second
            // after the move begins.
            this.itemSelectionTR.DOLocalMove(this.moveTo, this.animationSpeed, false).SetEase(this.easeType).OnComplete(this.EndAnimation);
        }
    }
}
