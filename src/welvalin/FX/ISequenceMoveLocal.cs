/*
 * Moves a transform to a local position with DOTween and calls the finish callback on completion.
 * When timeToDisappear is non-zero, it uses an EG_Core timer to move the transform back to
 * initialPosition with the same duration and ease.
 */
namespace welvalin.FX
{
	using System;
	using DG.Tweening;
	using UnityEngine;
	using global::welvalin.welvalin.core;
	using global::welvalin.welvalin.parsedata;
	using global::welvalin.welvalin.util;

	/// <summary>
	/// Move sprite
	/// </summary>
	[Serializable]
	public class ISequenceMoveLocal : ISequenceAnimations
	{
		// Duration
		private float    durationTime        = 0.5f;
		/// <summary>
		/// Return target for MoveOut; stays at the local origin unless SetData supplies a Vector3.
		/// </summary>
		private Vector3  initialPosition     = Vector3.zero;

		// When starts
		private float delay;
		// Destiny
		private Vector3 onMoveToVec;
		// Time to Out
		private float timeToDisappear;

		private Ease easeType = Ease.Linear;

		private Transform _rect;

		private Action onFXFinished;

		public ISequenceMoveLocal(Transform transform, Effect effect)
		{
			this.durationTime       = effect.Duration;
			this.delay              = effect.Delay;
			this.onMoveToVec        = effect.MovementOrScale;
			this.timeToDisappear    = effect.TimeToDisappear;

			Ease ease = (Ease) Enum.Parse(typeof(Ease), effect.EaseType);
			this.easeType = ease;

			if (_rect == null) _rect = transform;
		}

		public void SetData(params object[] args)
		{
			// Other argument types are ignored; with several Vector3 arguments the last one wins.
			for (int i = 0;i < args.Length; i++)
			{
				if (args[i] is Vector3) {
					initialPosition = (Vector3)args[i];
				}
			}
		}

		public void DoEffect(Action onFXFinished = null)
		{
			this.onFXFinished = onFXFinished;
			_rect.DOLocalMove(onMoveToVec, durationTime).SetDelay(delay).SetEase(easeType).OnComplete(TriggerFinishedEffect);
		}

		private void TriggerFinishedEffect()
		{
			if (onFXFinished != null)
			{
				onFXFinished();
			}

			onFXFinished = null;

			// Any non-zero value, negative included, schedules the return move.
			if (timeToDisappear != 0)
			{
				EG_Singleton<EG_Core>.GetInstance().StartTimer(timeToDisappear, true, this, (cacheAction) =>
				{
					ISequenceMoveLocal value = cacheAction.Context as ISequenceMoveLocal;
					value.MoveOut();
				});
			}
		}

		private void MoveOut()
		{
			// No delay and no callback here, unlike the forward move.
			_rect.DOLocalMove(initialPosition, durationTime).SetEase(easeType);
		}
	}
}
