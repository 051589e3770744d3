/*
 * Rotates an item to a fixed local rotation as a selection effect, and eases it back to zero
 * rotation when disabled. DoItemEffect rotates at once or after a delay through the EG_Core timer,
 * and DoDisableEffect stops that timer before rotating back. The item's selection transform is
 * animated when set, otherwise the pivot is. Init defaults the pivot to this object's transform,
 * so Init must run before either effect.
 */
using System;
using DG.Tweening;
using welvalin.welvalin.core;
using welvalin.welvalin.util;
using UnityEngine;

namespace welvalin.welvalin.ui
{
	[Serializable]
	public class RotationFX : MonoBehaviour, INavigationItemEffect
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
		/// Handle returned by StartTimerId, passed to StopTimerWithID in DoDisableEffect and
		/// OnDestroy.
		/// </summary>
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
			// A delay of zero or less rotates at once. Otherwise the timer calls StartEffect
			// through the context it is given.
			if (delayToStart <= 0 )
			{
				StartEffect ();
			}
			else
			{
				timerId = EG_Singleton<EG_Core>.GetInstance().StartTimerId(delayToStart, this, 
					cacheAction => (cacheAction.Context as RotationFX).StartEffect()
				);
			}
		}

		public void DoDisableEffect(Action onCompleteAnimation = null)
		{			
			if (EG_Singleton<EG_Core>.GetInstance () != null)
				EG_Singleton<EG_Core>.GetInstance ().StopTimerWithID (timerId);
			if (itemSelectionTR != null)
			{
				itemSelectionTR.DOLocalRotate (Vector3.zero, animationSpeedOut, RotateMode.FastBeyond360).SetEase(Ease.InOutQuad);
			}
			else
			{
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
				// rotateTo is an absolute local Euler target, so repeated calls leave the item at
				// the same angle. For example, (0,0,90) ends at 90 degrees about Z every time.
				itemSelectionTR.DOLocalRotate (rotateTo, animationSpeedIn, RotateMode.FastBeyond360).SetEase(Ease.InOutQuad);
			}
			else
			{
				pivotTransform.DOLocalRotate (rotateTo, animationSpeedIn, RotateMode.FastBeyond360).SetEase(Ease.InOutQuad);
			}
		}
		#endregion


	}
}
