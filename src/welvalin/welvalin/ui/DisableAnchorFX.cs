/*
 * Removes a UIWidget's anchors when its navigation item is selected, either at once or after
 * delayToStart through the core timer. The widget is looked up on each run, on itemSelectionTR
 * when set and otherwise on the pivot, which Init defaults to this object's transform. Deselect
 * leaves the widget as it is, so the anchors stay removed, and only OnDestroy stops a pending
 * delayed run.
 */
namespace welvalin.welvalin.ui
{
    using global::welvalin.welvalin.core;
    using global::welvalin.welvalin.util;
    using System;
    using UnityEngine;

    [Serializable]
    public class DisableAnchorFX : MonoBehaviour, INavigationItemEffect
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
        /// Id of the latest delayed run, used only by OnDestroy.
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
                this.pivotTransform = base.transform;
            }
        }

        public void DoItemEffect(Action onCompleteAnimation = null)
        {
            if (this.delayToStart > 0f)
            {
                // The instance travels as the timer's Context and is cast back in the callback.
                this.timerId = EG_Singleton<EG_Core>.GetInstance().StartTimerId(this.delayToStart, this, delegate (EG_Timer cacheAction)
                {
                    (cacheAction.Context as DisableAnchorFX).StartEffect();
                });
            }
            else
            {
                this.StartEffect();
            }
        }

        public void DoDisableEffect(Action onCompleteAnimation = null)
        {
        }

        public Vector3 GetPivotPosition() => this.pivotTransform.position;

        private void StartEffect()
        {
            // itemSelectionTR takes priority over the pivot; the pivot branch needs Init to have
            // run and a UIWidget on that object.
            if (this.itemSelectionTR != null)
            {
                this.itemSelectionTR.GetComponent<UIWidget>().RemoveAnchors();
            }
            else
            {
                this.pivotTransform.GetComponent<UIWidget>().RemoveAnchors();
            }
        }
    }
}
