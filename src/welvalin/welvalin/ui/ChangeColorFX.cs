/*
 * Switches a UIWidget between two fixed colors on select and deselect, with no tween. Init caches
 * the widget from itemSelectionTR and falls back to this object's transform as pivot, and both
 * must be set before the effects or GetPivotPosition run. Select applies enabledColor at once or
 * after delayToStart via the core timer, whose id deselect and OnDestroy use to cancel it.
 */
namespace welvalin.welvalin.ui
{
    using global::welvalin.welvalin.core;
    using global::welvalin.welvalin.util;
    using System;
    using UnityEngine;

    [Serializable]
    public class ChangeColorFX : MonoBehaviour, INavigationItemEffect
    {
        [SerializeField]
        private Color enabledColor = Color.black;

        [SerializeField]
        private Color disableColor = Color.black;

        [SerializeField, Tooltip("If none set, the object itself will be the pivot")]
        private Transform pivotTransform;

        [SerializeField, Tooltip("The object that acts as selection item (if any)")]
        private Transform itemSelectionTR;

        [SerializeField]
        private float delayToStart;

        [SerializeField]
        private int id;

        /// <summary>
        /// Id of the most recent delayed select; a later DoItemEffect overwrites it, so only the
        /// newest timer can be stopped.
        /// </summary>
        private uint timerId;

        private UIWidget widget;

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
            // itemSelectionTR must carry a UIWidget, since both effects write its color through
            // this cached reference.
            this.widget = this.itemSelectionTR.GetComponent<UIWidget>();

            if (this.pivotTransform == null)
            {
                this.pivotTransform = base.transform;
            }
        }

        public void DoItemEffect(Action onCompleteAnimation = null)
        {
            if (this.delayToStart > 0f)
            {
                // The instance is passed as the timer's Context and recovered with a cast in the
                // callback.
                this.timerId = EG_Singleton<EG_Core>.GetInstance().StartTimerId(this.delayToStart, this, delegate (EG_Timer cacheAction)
                {
                    (cacheAction.Context as ChangeColorFX).StartEffect();
                });
            }
            else
            {
                this.StartEffect();
            }
        }

        /// <summary>
        /// Applied at once and never delayed; a pending delayed StartEffect is stopped first.
        /// </summary>
        public void DoDisableEffect(Action onCompleteAnimation = null)
        {
            if (EG_Singleton<EG_Core>.GetInstance() != null)
            {
                EG_Singleton<EG_Core>.GetInstance().StopTimerWithID(this.timerId);
            }
            this.widget.color = disableColor;
        }

        public Vector3 GetPivotPosition() => this.pivotTransform.position;

        /// <summary>
        /// Writes the same color each time, so repeated selects leave the widget unchanged.
        /// </summary>
        private void StartEffect() => this.widget.color = this.enabledColor;
    }
}
