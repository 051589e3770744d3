/*
 * Scales a selection item up to pressedScaleSize with a configurable ease and duration, then calls
 * the stored callback when the tween completes. The tween can start at once or after an EG_Core
 * timer delay. DoDisableEffect stops the pending timer, kills any running scale tween and sets
 * initialScaleSize directly. The item's selection transform is animated when set, otherwise the
 * pivot is, which Init defaults to this object's transform.
 */
using System;
using DG.Tweening;
using welvalin.welvalin.core;
using welvalin.welvalin.util;
using UnityEngine;

namespace welvalin.welvalin.ui
{
	[Serializable]
	public class ZoomFX : MonoBehaviour, INavigationItemEffect
	{
		///Scale size when is selected
		[SerializeField] Vector3 pressedScaleSize = new Vector3(1.3f, 1.3f, 1.3f);

		///Scale size initial for restore
		[SerializeField] Vector3 initialScaleSize = Vector3.one;

		///Ease for animation in (picking action)
		[SerializeField] Ease easeType = Ease.Linear;

		///Pivot for the zoom animation
		[Tooltip("If none set, the object itself will be the pivot")]
		[SerializeField] Transform pivotTransform;

		///The object that acts as selection item (if any)
		[Tooltip("The object that acts as selection item (if any)")]
		[SerializeField] Transform itemSelectionTR;

		///Delay to play animation
		[SerializeField] float delayToStart;

		///The speed for the animation is in seconds
		[SerializeField] float animationSpeed;

		[SerializeField] int id;
		uint timerId;
		/// <summary>
		/// Holds the callback from the latest DoItemEffect or DoDisableEffect. A later call
		/// replaces an earlier callback that has not fired yet.
		/// </summary>
		Action onCompleteAnimation = null;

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
			this.onCompleteAnimation = onCompleteAnimation;
			if (delayToStart <= 0 )
			{
				StartEffect ();
			}
			else
			{
				timerId = EG_Singleton<EG_Core>.GetInstance().StartTimerId(delayToStart, this, 
					cacheAction => (cacheAction.Context as ZoomFX).StartEffect()
				);
			}
		}

		public void DoDisableEffect(Action onCompleteAnimation = null)
		{
			this.onCompleteAnimation = onCompleteAnimation;
			if (EG_Singleton<EG_Core>.GetInstance () != null)
				EG_Singleton<EG_Core>.GetInstance ().StopTimerWithID (timerId);
			if (itemSelectionTR != null)
			{
				// Killing the tween first stops it from overwriting the restored scale. DOKill
				// does not complete the tween, so OnFinish is not called.
				itemSelectionTR.DOKill ();
				itemSelectionTR.localScale = initialScaleSize;
			}
			else
			{
				pivotTransform.DOKill ();
				pivotTransform.localScale = initialScaleSize;
			}
		}

		public Vector3 GetPivotPosition()
		{
			return pivotTransform.position;
		}

		#endregion

		#region Private functions

		void OnFinish()
		{
			// Clearing after the call keeps the callback from firing twice.
			if (onCompleteAnimation != null)
			{
				onCompleteAnimation();
				onCompleteAnimation = null;
			}
		}

		void StartEffect()
		{
			if (itemSelectionTR != null)
			{
				// The selection item is moved onto the pivot before scaling, so the zoom appears
				// at the pivot's position.
				itemSelectionTR.position = pivotTransform.position;
				itemSelectionTR.DOScale (pressedScaleSize, animationSpeed).SetEase(easeType).OnComplete(OnFinish);
			}
			else
			{
				pivotTransform.DOScale (pressedScaleSize, animationSpeed).SetEase(easeType).OnComplete(OnFinish);
			}
		}	
		#endregion
	}
}
