/*
 * Moves a transform to a world position from the effect data with a DOTween move, using the
 * effect's delay and ease, and calls the finish callback once when the tween completes.
 */
namespace welvalin.FX
{
	using DG.Tweening;
	using global::welvalin.welvalin.parsedata;
	using System;
	using UnityEngine;

	/// <summary>
	/// Move sprite
	/// </summary>
	[Serializable]
	public class ISequenceMove : ISequenceAnimations
	{
		// Duration
		private float durationTime = 0.5f;
		// When starts
		private float delay;
		// Destiny
		private Vector3 onMoveToVec;
		private Ease easeType = Ease.Linear;
		private Transform _rect;

		private Action OnFXFinished;

		public ISequenceMove(Transform transform, Effect effect)
		{
			this.durationTime = effect.Duration;
			this.delay        = effect.Delay;
			this.onMoveToVec  = effect.MovementOrScale;

			// Enum.Parse is case-sensitive here and throws if EaseType is not an Ease member name,
			// so a typo fails at construction.
			Ease ease = (Ease) Enum.Parse(typeof(Ease), effect.EaseType);
			this.easeType = ease;

			if (_rect == null) _rect = transform;
		}

		public void SetData(params object[] args)
		{
		}

		public void DoEffect(Action onFXFinished = null)
		{
			OnFXFinished = onFXFinished;
			_rect.DOMove(onMoveToVec, durationTime).SetDelay(delay).SetEase(easeType)
				 .OnComplete(TriggerFinishedEffect);
		}

		private void TriggerFinishedEffect()
		{
			if (OnFXFinished != null)
			{
				OnFXFinished();
			}

			OnFXFinished = null;
		}
	}
}
