/*
 * Rotates an item by an offset and back as a selection effect for a navigation item, repeating the
 * round trip a set number of times. DoItemEffect starts the cycle at once or after a delay through
 * the EG_Core timer. StartEffect, BackToStart and Repeat then chain through DOTween completion
 * callbacks, while totalRepeatedTimes counts finished round trips. Init must run before use so
 * that pivotTransform falls back to this object's own transform.
 */
using System;
using DG.Tweening;
using welvalin.welvalin.core;
using welvalin.welvalin.util;
using UnityEngine;

namespace welvalin.welvalin.ui
{
	[Serializable]
	public class RotationAndBackFX : MonoBehaviour, INavigationItemEffect
	{
		///Rotation offset based in the starting position
		[SerializeField] Vector3 rotateTo = new Vector3(0, 0, 90);

		///Pivot for the rotation
		[Tooltip("If none set, the object itself will be the pivot")]
		[SerializeField] Transform pivotTransform;

		///The object that acts as selection item (if any)
		[Tooltip("The object that acts as selection item (if any)")]
		[SerializeField] Transform itemSelectionTR;

		///The speed for the animation (in)
		[SerializeField] float animationSpeedIn = 0.15f;
		///The speed for the animation (out)
		[SerializeField] float animationSpeedOut = 0.15f;

		///Delay to play animation
		[SerializeField] float delayToStart;

		[SerializeField] int id;
		/// <summary>
		/// Number of round trips. Values of one or less still give a single round trip, because
		/// Repeat only checks the count after the first trip.
		/// </summary>
		[SerializeField] int repeatTimes;
		uint timerId;

		/// <summary>
		/// Round trips completed in the current cycle. It is reset when the cycle ends or the
		/// effect is disabled.
		/// </summary>
		int totalRepeatedTimes;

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
					cacheAction => (cacheAction.Context as RotationAndBackFX).StartEffect()
				);
			}
		}

		public void DoDisableEffect(Action onCompleteAnimation = null)
		{			
			if (EG_Singleton<EG_Core>.GetInstance () != null)
				EG_Singleton<EG_Core>.GetInstance ().StopTimerWithID (timerId);
			totalRepeatedTimes = 0;
			if (itemSelectionTR != null)
			{
				// Killing the tweens first drops their OnComplete chain, so BackToStart and Repeat
				// no longer run once the effect is disabled.
				itemSelectionTR.DOKill ();
				itemSelectionTR.DOLocalRotate (Vector3.zero, animationSpeedOut, RotateMode.FastBeyond360).SetEase(Ease.InOutQuad);
			}
			else
			{
				pivotTransform.DOKill ();
				pivotTransform.DOLocalRotate (Vector3.zero, animationSpeedOut, RotateMode.FastBeyond360).SetEase(Ease.InOutQuad);
			}
		}

		public Vector3 GetPivotPosition()
		{
			return pivotTransform.position;
		}

		#endregion

		#region Private functions

		void StartEffect()
		{			
			if (itemSelectionTR != null)
			{
				itemSelectionTR.DOLocalRotate (rotateTo, animationSpeedIn, RotateMode.FastBeyond360).SetEase(Ease.InOutQuad).OnComplete (BackToStart);
			}
			else
			{
				pivotTransform.DOLocalRotate (rotateTo, animationSpeedIn, RotateMode.FastBeyond360).SetEase(Ease.InOutQuad).OnComplete (BackToStart);
			}
		}

		void BackToStart()
		{
			if (itemSelectionTR != null)
			{
				// LocalAxisAdd rotates by -rotateTo relative to the current orientation, which
				// undoes the offset instead of targeting an absolute angle.
				itemSelectionTR.DOLocalRotate (-rotateTo, animationSpeedOut, RotateMode.LocalAxisAdd).SetEase(Ease.InOutQuad).OnComplete (Repeat);
			}
			else
			{
				pivotTransform.DOLocalRotate (-rotateTo, animationSpeedOut, RotateMode.LocalAxisAdd).SetEase(Ease.InOutQuad).OnComplete (Repeat);
			}
		}

		void Repeat()
		{
			totalRepeatedTimes++;
			// With repeatTimes set to 3, the counter reaches 1 and then 2 and restarts the effect
			// each time. At 3 the cycle ends, so three round trips run in all.
			if (totalRepeatedTimes < repeatTimes)
			{
				StartEffect ();			
			}
			else if (totalRepeatedTimes >= repeatTimes)
			{
				// Reset so that the next DoItemEffect counts from zero again.
				totalRepeatedTimes = 0;
				pivotTransform.DOLocalRotate (Vector3.zero, animationSpeedOut, RotateMode.FastBeyond360).SetEase(Ease.InOutQuad);
			}
		}


		#endregion


	}
}
