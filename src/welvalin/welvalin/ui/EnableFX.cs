/*
 * Shows the navigation item's target object on select and hides it on deselect, the reverse of the
 * hide effect. The target is itemSelectionTR when set, otherwise the pivot, which defaults in Init
 * to this object's transform. Select activates at once or after delayToStart via the core timer;
 * deselect deactivates immediately and cancels the latest such timer first.
 */
namespace welvalin.welvalin.ui
{
    using global::welvalin.welvalin.core;
    using global::welvalin.welvalin.util;
    using System;
    using UnityEngine;

    [Serializable]
    public class EnableFX : MonoBehaviour, INavigationItemEffect
    {
        [SerializeField, Tooltip("If none set, the object itself will be the pivot")]
        private Transform pivotTransform;

        [SerializeField, Tooltip("The object that acts as selection item (if any)")]
        private Transform itemSelectionTR;

        [SerializeField]
        private float delayToStart;

        [SerializeField]
        private int id;

        /// <summary>
        /// Keeps only the latest delayed select's id, for deselect and OnDestroy to stop.
        /// </summary>
        private uint timerId;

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
            // The pivot fallback branches in StartEffect and DoDisableEffect need this default
            // when itemSelectionTR is unset.
            if (this.pivotTransform == null)
            {
                this.pivotTransform = base.transform;
            }
        }

        public void DoItemEffect(Action onCompleteAnimation = null)
        {
            if (this.delayToStart > 0f)
            {
                // The instance is passed as the timer's Context and cast back inside the callback.
                this.timerId = EG_Singleton<EG_Core>.GetInstance().StartTimerId(this.delayToStart, this, delegate (EG_Timer cacheAction)
                {
                    (cacheAction.Context as EnableFX).StartEffect();
                });
            }
            else
            {
                this.StartEffect();
            }
        }

        /// <summary>
        /// Runs without the delay and stops any pending delayed StartEffect so it cannot
        /// re-activate the object after this.
        /// </summary>
        public void DoDisableEffect(Action onCompleteAnimation = null)
        {
            if (EG_Singleton<EG_Core>.GetInstance() != null)
            {
                EG_Singleton<EG_Core>.GetInstance().StopTimerWithID(this.timerId);
            }

            if (this.itemSelectionTR != null)
            {
                this.itemSelectionTR.gameObject.SetActive(false);
            }
            else
            {
                // When the pivot is this object's own transform, this deactivates the component's
                // GameObject as well.
                this.pivotTransform.gameObject.SetActive(false);
            }
        }

        public Vector3 GetPivotPosition() => this.pivotTransform.position;

        private void StartEffect()
        {
            // Uses the same target choice as DoDisableEffect, so select and deselect act on one
            // object.
            if (this.itemSelectionTR != null)
            {
                this.itemSelectionTR.gameObject.SetActive(true);
            }
            else
            {
                this.pivotTransform.gameObject.SetActive(true);
            }
        }
    }
}
