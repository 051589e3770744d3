/*
 * Moves an item out to a local position and back to where it started, then invokes a completion
 * callback once. DoItemEffect records the start as a world position and stores the callback before
 * the optional delay. StartEffect then chains two tweens: a local move to moveTo whose OnComplete
 * starts the world move back, whose OnComplete fires the callback. Deselect cancels the timer and
 * running tweens and snaps to the recorded start.
 */
namespace welvalin.welvalin.ui
{
    using DG.Tweening;
    using System;
    using global::welvalin.welvalin.core;
    using global::welvalin.welvalin.util;
    using UnityEngine;

    [Serializable]
    public class MovePositionAndBackFX : MonoBehaviour, INavigationItemEffect
    {
        /// <summary>
        /// A local position target, not a scale; only the return trip uses world space.
        /// </summary>
        [SerializeField]
        private Vector3 moveTo = new Vector3(1.3f, 1.3f, 1.3f);

        [SerializeField, Tooltip("The object to move")]
        private Transform itemSelectionTR;

        [SerializeField]
        private float delayToStart;

        /// <summary>
        /// Passed as each tween's duration in seconds: 0.5 gives 0.5 out and 0.5 back, one second
        /// in all after any delay.
        /// </summary>
        [SerializeField]
        private float animationSpeed;

        [SerializeField]
        private Ease easeType = Ease.Linear;

        [SerializeField]
        private int id;

        private uint timerId;
        /// <summary>
        /// Captured as a world position and used with DOMove, so the return lands on the start
        /// point whatever the parent's space.
        /// </summary>
        private Vector3 moveBackTo = Vector3.zero;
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

        /// <summary>
        /// Writes local position directly and leaves moveBackTo unchanged until the next
        /// DoItemEffect records it.
        /// </summary>
        public void SetPosition(Vector3 newposition) => this.itemSelectionTR.localPosition = newposition;

        public void DoItemEffect(Action onCompleteAnimation = null)
        {
            // Recorded before the delay, so the return goes to where the item was at this call,
            // not where it was when the move began.
            this.moveBackTo = this.itemSelectionTR.position;
            this.onCompleteAnimation = onCompleteAnimation;
            if (this.delayToStart > 0f)
            {
                this.timerId = EG_Singleton<EG_Core>.GetInstance().StartTimerId(this.delayToStart, this, delegate (EG_Timer cacheAction)
                {
                    (cacheAction.Context as MovePositionAndBackFX).StartEffect();
                });
            }
            else
            {
                this.StartEffect();
            }
        }

        public void DoDisableEffect(Action onCompleteAnimation = null)
        {
            EG_Singleton<EG_Core>.GetInstance().StopTimerWithID(this.timerId);
            // DOKill stops both the outward and the return tween, since both target this
            // transform.
            this.itemSelectionTR.DOKill();
            // This replaces the callback stored by DoItemEffect, so the select's callback is
            // dropped and only this one runs.
            this.onCompleteAnimation = onCompleteAnimation;
            // Snaps back at once, stopping a pending or running move, and the pending callback
            // fires right away.
            this.itemSelectionTR.position = this.moveBackTo;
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
                // Cleared after the call, so a second EndAnimation does nothing.
                this.onCompleteAnimation = null;
            }
        }

        private void StartEffect()
        {
            this.itemSelectionTR.DOLocalMove(this.moveTo, this.animationSpeed, false).SetEase(this.easeType).OnComplete(this.OnEndAnimation);
        }

        private void OnEndAnimation()
        {
            this.itemSelectionTR.DOMove(this.moveBackTo, this.animationSpeed, false).SetEase(this.easeType).OnComplete(this.EndAnimation);
        }
    }
}
