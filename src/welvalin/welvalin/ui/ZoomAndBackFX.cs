/*
 * Plays a short scale pulse on a selection item: it scales up to pressedScaleSize over a fixed
 * 0.1-second tween, then snaps back to unit scale. DoItemEffect starts the pulse at once or after
 * a delay through the EG_Core timer. When itemSelectionTR is set, it is first placed on the pivot,
 * which Init defaults to this object's transform.
 */
using System;
using DG.Tweening;
using welvalin.welvalin.core;
using welvalin.welvalin.util;
using UnityEngine;

namespace welvalin.welvalin.ui
{
	[Serializable]
	public class ZoomAndBackFX : MonoBehaviour, INavigationItemEffect
	{
		///Scale size when is selected
		[SerializeField] Vector3 pressedScaleSize = new Vector3(1.3f, 1.3f, 1.3f);

		///Pivot for the zoom animation
		[Tooltip("If none set, the object itself will be the pivot")]
		[SerializeField] Transform pivotTransform;

		///The object that acts as selection item (if any)
		[Tooltip("The object that acts as selection item (if any)")]
		[SerializeField] Transform itemSelectionTR;

		///Delay to play animation
		[SerializeField] float delayToStart;

		[SerializeField] int id;
		uint timerId;

		#region Properties

		public int GetId
		{
			get
			{
				return id;
			}
		}

		#endregion

		#region Monobehaviour functions

		void OnDestroy()
		{
			if (EG_Singleton<EG_Core>.GetInstance () != null)
				EG_Singleton<EG_Core>.GetInstance ().StopTimerWithID (timerId);
		}

		#endregion

		#region INavigationItemEffect implementation

		public void Init()
		{
			//if pivot is not set, set the initial gameObject
			if (pivotTransform == null)
			{
				pivotTransform = transform;
			}
		}

		public void DoItemEffect(Action onCompleteAnimation = null)
		{
			if (delayToStart <= 0 )
			{
				StartEffect ();
			}
			else
			{
				timerId = EG_Singleton<EG_Core>.GetInstance().StartTimerId(delayToStart, this, 
					cacheAction => (cacheAction.Context as ZoomAndBackFX).StartEffect()
				);
			}
		}

		public void DoDisableEffect(Action onCompleteAnimation = null)
		{	
			if (EG_Singleton<EG_Core>.GetInstance () != null)
				EG_Singleton<EG_Core>.GetInstance ().StopTimerWithID (timerId);
			if (itemSelectionTR != null)
			{
				// Disabling does not rescale anything. It only stops the pending timer and moves
				// the selection item to a fixed local position.
				itemSelectionTR.localPosition = new Vector3(15000,15000,0);
			}
		}

		public Vector3 GetPivotPosition()
		{
			return pivotTransform.position;
		}

		#endregion

		#region Private functions

		void RestoreScale()
		{
			if (itemSelectionTR != null)
			{
				// Runs on tween completion and sets the scale directly, so the shrink back is
				// instant rather than animated.
				itemSelectionTR.localScale = Vector3.one;
			}
			else
			{
				pivotTransform.localScale = Vector3.one;
			}
		}

		void StartEffect()
		{
			if (itemSelectionTR != null)
			{
				// Placing the item on the pivot first makes the pulse appear at the pivot's world
				// position.
				itemSelectionTR.position = pivotTransform.position;
				itemSelectionTR.DOScale (pressedScaleSize, 0.1f).SetEase(Ease.Linear).OnComplete (RestoreScale);
			}
			else
			{
				pivotTransform.DOScale (pressedScaleSize, 0.1f).SetEase(Ease.Linear).OnComplete (RestoreScale);
			}
		}

		#endregion

	}
}
