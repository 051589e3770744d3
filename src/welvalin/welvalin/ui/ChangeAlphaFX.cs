/*
 * Fades a UIWidget's color between a disabled and an enabled color when its navigation item is
 * selected or deselected. Init caches the widget found on itemSelectionTR, and both effects read
 * it, so Init must run first. DoItemEffect starts the fade at once or after delayToStart through
 * the core timer, and keeps the timer id so deselect and destruction can cancel it. Each fade
 * snaps the widget to its start color, tweens a scratch color with DOTween and copies it onto the
 * widget on every update.
 */
namespace welvalin.welvalin.ui
{
    using DG.Tweening;
    using global::welvalin.welvalin.core;
    using global::welvalin.welvalin.util;
    using System;
    using UnityEngine;

    [Serializable]
    public class ChangeAlphaFX : MonoBehaviour, INavigationItemEffect
    {
        [SerializeField]
        private float animationSpeed = 0.5f;

        [SerializeField]
        private Color enabledColor = Color.black;

        [SerializeField]
        private Color disableColor = Color.black;

        [SerializeField, Tooltip("The object that acts as selection item (if any)")]
        private Transform itemSelectionTR;

        [SerializeField]
        private bool allowGamePaused;

        [SerializeField]
        private float delayToStart;

        [SerializeField]
        private int id;

        /// <summary>
        /// Id of the most recent delayed start; each new delayed select overwrites it, so only the
        /// latest one can be cancelled.
        /// </summary>
        private uint timerId;

        private UIWidget widget;
        /// <summary>
        /// Scratch value the tween reads and writes; it reaches the widget only through the
        /// OnUpdate copy.
        /// </summary>
        private Color tmpColorAnimated = Color.black;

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
            this.widget = this.itemSelectionTR.GetComponent<UIWidget>();
        }

        public void DoItemEffect(Action onCompleteAnimation = null)
        {
            if (this.delayToStart > 0f)
            {
                // The component comes back through the timer's Context and a cast rather than a
                // captured reference; allowGamePaused is forwarded to the timer.
                this.timerId = EG_Singleton<EG_Core>.GetInstance().StartTimerId(this.delayToStart, this.allowGamePaused, this, delegate (EG_Timer cacheAction)
                {
                    (cacheAction.Context as ChangeAlphaFX).StartEffect();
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

            // The timer is stopped before this early return, so the latest delayed select cannot
            // run after a deselect even when no fade is needed.
            if (this.widget.color == disableColor)
            {
                return;
            }

            // Snapping first makes the fade start from the full enabled color even if a select
            // fade was only partway.
            this.widget.color = enabledColor;
            this.tmpColorAnimated = enabledColor;

            DG.Tweening.DOTween.To(() => tmpColorAnimated, x => tmpColorAnimated = x, disableColor, animationSpeed).OnUpdate(() => widget.color = tmpColorAnimated);
        }

        public Vector3 GetPivotPosition() => this.widget.cachedTransform.position;

        private void StartEffect()
        {
            // Skipping when already at enabledColor keeps a repeated select from restarting the
            // fade at disableColor.
            if (this.widget.color == enabledColor)
            {
                return;
            }

            this.widget.color = this.disableColor;
            this.tmpColorAnimated = this.disableColor;
            DG.Tweening.DOTween.To(() => tmpColorAnimated, x => tmpColorAnimated = x, enabledColor, animationSpeed).OnUpdate(() => widget.color = tmpColorAnimated);
        }
    }
}
