/*
 * Raises a UIWidget's depth to selectedDepth when its navigation item is selected and restores
 * normalDepth on deselect. Init caches the widget from itemSelectionTR and defaults the pivot to
 * this object's transform. The change happens at once, or after delayToStart through the core
 * timer; deselect cancels the latest such timer before writing normalDepth, so that pending select
 * cannot leave the widget at selectedDepth.
 */
namespace welvalin.welvalin.ui
{
    using global::welvalin.welvalin.core;
    using global::welvalin.welvalin.util;
    using System;
    using UnityEngine;

    [Serializable]
    public class ChangeDepthFX : MonoBehaviour, INavigationItemEffect
    {
        /// <summary>
        /// Depth written on deselect; with normalDepth 0 and selectedDepth 5, a select then a
        /// deselect ends at depth 0.
        /// </summary>
        [SerializeField]
        private int normalDepth;

        [SerializeField]
        private int selectedDepth;

        [SerializeField, Tooltip("If none set, the object itself will be the pivot")]
        private Transform pivotTransform;

        [SerializeField, Tooltip("The object that acts as selection item (if any)")]
        private Transform itemSelectionTR;

        [SerializeField]
        private float delayToStart;

        [SerializeField]
        private int id;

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
            // itemSelectionTR must carry a UIWidget, since both effects write its depth through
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
                // The callback recovers the component from the timer's Context with a cast.
                this.timerId = EG_Singleton<EG_Core>.GetInstance().StartTimerId(this.delayToStart, this, delegate (EG_Timer cacheAction)
                {
                    (cacheAction.Context as ChangeDepthFX).StartEffect();
                });
            }
            else
            {
                this.StartEffect();
            }
        }

        /// <summary>
        /// Runs immediately; a pending delayed StartEffect is stopped first.
        /// </summary>
        public void DoDisableEffect(Action onCompleteAnimation = null)
        {
            if (EG_Singleton<EG_Core>.GetInstance() != null)
            {
                EG_Singleton<EG_Core>.GetInstance().StopTimerWithID(this.timerId);
            }
            this.widget.depth = normalDepth;
        }

        public Vector3 GetPivotPosition() => this.pivotTransform.position;

        private void StartEffect() => this.widget.depth = selectedDepth;
    }
}
