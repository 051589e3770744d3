/*
 * Moves a selection transform to another transform's world position with a DOTween move, then
 * calls a stored callback when the move completes. The move can start at once or after a delay run
 * by the EG_Core timer. DoDisableEffect does not animate; it only fires and clears that callback.
 */
using System;
using DG.Tweening;
using welvalin.welvalin.core;
using welvalin.welvalin.util;
using UnityEngine;

namespace welvalin.welvalin.ui
{
	[Serializable]
	public class MovePositionTransformFX : MonoBehaviour, INavigationItemEffect
	{
		///Ease for animation in (picking action)
		[SerializeField] Ease easeType = Ease.Linear;

		///The object to move
		[Tooltip("The object to move")]
		[SerializeField] Transform itemSelectionTR;

		///Transform to move to
		[SerializeField] Transform moveToTransform;

		///Delay to play animation
		[SerializeField] float delayToStart;

		///The speed for the animation is in seconds
		[SerializeField] float animationSpeed;

		[SerializeField] int id;
		[SerializeField] bool allowGamePaused;
		/// <summary>
		/// Handle returned by StartTimerId, passed to StopTimerWithID when this component is
		/// destroyed.
		/// </summary>
		uint timerId;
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
		}

		public void SetPosition(Vector3 newposition)
		{			
			itemSelectionTR.localPosition = newposition;
		}

		public void DoItemEffect(Action onCompleteAnimation = null)
		{
			this.onCompleteAnimation = onCompleteAnimation;
			// A delay of zero or less starts the move immediately. Otherwise the timer hands this
			// component back as context to start it.
			if (delayToStart <= 0 )
			{
				StartEffect ();
			}
			else
			{
				timerId = EG_Singleton<EG_Core>.GetInstance().StartTimerId(delayToStart, allowGamePaused, this, 
					cacheAction => (cacheAction.Context as MovePositionTransformFX).StartEffect()
				);
			}
		}

		public void DoDisableEffect(Action onCompleteAnimation = null)
		{
			this.onCompleteAnimation = onCompleteAnimation;
			EndAnimation();
		}

		public Vector3 GetPivotPosition()
		{
			return itemSelectionTR.position;
		}

		#endregion

		#region Private functions

		void EndAnimation()
		{
			// Clearing after the call makes the callback fire at most once per DoItemEffect or
			// DoDisableEffect.
			if (onCompleteAnimation != null)
			{
				onCompleteAnimation();
				onCompleteAnimation = null;
			}
		}

		void StartEffect()
		{
			itemSelectionTR.DOMove (moveToTransform.position, animationSpeed).SetEase(easeType).OnComplete (EndAnimation);
		}	

		#endregion
	}
}
