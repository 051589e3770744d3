/*
 * Shakes a transform's position with DOTween for the effect's duration, using MovementOrScale as
 * per-axis strength, and calls the finish callback once when the shake completes.
 */
namespace welvalin.FX
{
	using DG.Tweening;
	using global::welvalin.welvalin.parsedata;
	using System;
	using UnityEngine;

	/// <summary>
	/// Shake effect
	/// </summary>
	[Serializable]
	public class ISequenceShake : ISequenceAnimations
	{
		// Duration
		private float durationTime = 0.5f;

		// When starts
		private float delay;

		// Destiny
		private Vector3 onMoveToVec;

		// easeType
		private Ease easeType = Ease.Linear;

		// Transform
		private Transform tr;

		// Call Back
		private Action onFXFinished;

		public ISequenceShake(Transform transform, Effect effect)
		{
			tr = transform;
			this.durationTime = effect.Duration;
			this.delay = effect.Delay;
			this.onMoveToVec = effect.MovementOrScale;
			Ease ease = (Ease) Enum.Parse(typeof(Ease), effect.EaseType);
			this.easeType = ease;
		}

		public void SetData(params object[] args)
		{
		}

		public void DoEffect(Action onFXFinished = null)
		{
			this.onFXFinished = onFXFinished;
			
			// The effect's Delay is truncated to an int and passed as the vibrato count, with 90
			// degrees randomness, no snapping and fade-out on; Delay 10.7 gives 10 vibrations.
			tr.DOShakePosition(durationTime, onMoveToVec, (int) delay, 90, false, true).SetEase(easeType)
				.OnComplete(TriggerFinishedEffect);
		}

		private void TriggerFinishedEffect()
		{
			if (onFXFinished != null)
			{
				onFXFinished();
			}

			onFXFinished = null;
		}
	}
}
