/*
 * Hides the navigation item's target object on select and shows it again on deselect. The target
 * is itemSelectionTR when set, otherwise the pivot, which Init defaults to this object's
 * transform. Hiding runs at once or after delayToStart through the core timer; deselect stops the
 * latest such timer before reactivating, so that pending hide cannot undo it.
 */
namespace welvalin.welvalin.ui
{
    using global::welvalin.welvalin.core;
    using global::welvalin.welvalin.util;
    using System;
    using UnityEngine;

    [Serializable]
    public class DisableFX : MonoBehaviour, INavigationItemEffect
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
        /// Overwritten by each delayed select, so only the latest scheduled hide can be stopped.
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
            if (this.pivotTransform == null)
            {
                // When this default becomes the target, hiding deactivates this component's own
                // GameObject.
                this.pivotTransform = base.transform;
            }
        }

        public void DoItemEffect(Action onCompleteAnimation = null)
        {
            if (this.delayToStart > 0f)
            {
                // The instance is handed over as the timer's Context and cast back in the
                // callback.
                this.timerId = EG_Singleton<EG_Core>.GetInstance().StartTimerId(this.delayToStart, this, delegate (EG_Timer cacheAction)
                {
                    (cacheAction.Context as DisableFX).StartEffect();
                });
            }
            else
            {
                this.StartEffect();
            }
        }

        /// <summary>
        /// Deselect re-activates at once and cancels a delayed select that is still pending.
        /// </summary>
        public void DoDisableEffect(Action onCompleteAnimation = null)
        {
            EG_Singleton<EG_Core>.GetInstance().StopTimerWithID(this.timerId);
            if (this.itemSelectionTR != null)
            {
                this.itemSelectionTR.gameObject.SetActive(true);
            }
            else
            {
                this.pivotTransform.gameObject.SetActive(true);
            }
        }

        public Vector3 GetPivotPosition() => this.pivotTransform.position;

        private void StartEffect()
        {
            // Uses the same target choice as DoDisableEffect, so the object hidden here is the one
            // reactivated there.
            if (this.itemSelectionTR != null)
            {
                this.itemSelectionTR.gameObject.SetActive(false);
            }
            else
            {
                this.pivotTransform.gameObject.SetActive(false);
            }
        }
    }
}
