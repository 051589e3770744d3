/*
 * Holds two DOTween scale effects. ISequenceScale collapses the transform to zero scale at
 * construction, grows it to the target in DoEffect and calls the callback when the tween
 * completes. ISequenceScaleRepeat starts at unit scale and pulses between it and the target
 * without end, so its callback comes from an EG_Core timer after one duration instead of from the
 * tween. After that callback, a second timer may stop the pulsing.
 */
namespace welvalin.FX
{
	using DG.Tweening;
	using System;
	using UnityEngine;
	using global::welvalin.welvalin.core;
	using global::welvalin.welvalin.parsedata;
	using global::welvalin.welvalin.util;

	[Serializable]
	public class ISequenceScale : ISequenceAnimations
	{
		// Duration
		private float durationTime = 0.5f;
		// When starts
		private float delay;
		// Destiny
		private Vector3 onScaleToVec;

		private Ease easeType = Ease.Linear;

		private Transform _rect;

		private Action OnFXFinished;

		public ISequenceScale(Transform transform, Effect effect)
		{
			this.durationTime = effect.Duration;
			this.delay        = effect.Delay;
			this.onScaleToVec = effect.MovementOrScale;

			Ease ease = (Ease) Enum.Parse(typeof(Ease), effect.EaseType);
			this.easeType = ease;

			if (_rect == null) _rect = transform;

			// Vector2.zero converts to a zero Vector3, so the object has zero size until DoEffect
			// runs.
			_rect.transform.localScale = Vector2.zero;
		}

		public void SetData(params object[] args)
		{
		}

		public void DoEffect(Action onFXFinished = null)
		{
			OnFXFinished = onFXFinished;
			_rect.DOScale(onScaleToVec, durationTime).SetDelay(delay).SetEase(easeType)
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

	/// <summary>
	/// Scale sprite to
	/// </summary>
	[Serializable]
	public class ISequenceScaleRepeat : ISequenceAnimations
	{
		// Duration
		private float durationTime = 0.5f;
		// When starts
		private float delay;
		// Destiny
		private Vector3 onScaleToVec;

		private Ease easeType = Ease.Linear;

		private Transform _rect;
		private bool      destroy;
		private bool      disappear;
		private float     timeToDisappear;

		private uint timerId;

		/// <summary>
		/// -1 makes DOTween repeat without end, so the tween never completes by itself.
		/// </summary>
		private int totalLoops = -1;

		private Action OnFXFinished;

		public ISequenceScaleRepeat(Transform transform, Effect effect)
		{
			this.durationTime   = effect.Duration;
			this.delay          = effect.Delay;
			this.onScaleToVec   = effect.MovementOrScale;
			this.timeToDisappear = effect.TimeToDisappear;

			this.destroy   = effect.Destroy;
			this.disappear = effect.Disappear;

			Ease ease = (Ease) Enum.Parse(typeof(Ease), effect.EaseType);
			this.easeType = ease;

			if (_rect == null) _rect = transform;

			_rect.transform.localScale = Vector3.one;
		}

		public void SetData(params object[] args)
		{
		}

		public void DoEffect(Action onFXFinished = null)
		{
			OnFXFinished = onFXFinished;

			// Yoyo plays each loop forward then back, alternating between the starting scale and
			// onScaleToVec.
			_rect.DOScale(onScaleToVec, durationTime).SetDelay(delay).SetEase(easeType)
				 .SetLoops(totalLoops, LoopType.Yoyo);

			// Fires one durationTime from now, and the delay is not added: with delay 0.5 and
			// duration 1, the callback comes when the first pulse is half done.
			timerId = EG_Singleton<EG_Core>.GetInstance().StartTimerId(durationTime, true, this, (cacheAction) =>
			{
				ISequenceScaleRepeat value = cacheAction.Context as ISequenceScaleRepeat;
				value.TriggerFinishedEffect();
			});
		}
		
		private void TriggerFinishedEffect()
		{
			if (OnFXFinished != null)
			{
				OnFXFinished();
			}

			OnFXFinished = null;

			// disappear takes priority over destroy; both wait timeToDisappear before acting.
			if (disappear)
			{
				timerId = EG_Singleton<EG_Core>.GetInstance().StartTimerId(timeToDisappear, true, this, (cacheAction) =>
				{
					ISequenceScaleRepeat value = cacheAction.Context as ISequenceScaleRepeat;
					value.FadeOut();
				});
			}
			else
			{
				if (destroy)
				{
					timerId = EG_Singleton<EG_Core>.GetInstance().StartTimerId(timeToDisappear, true, this, (cacheAction) =>
					{
						ISequenceScaleRepeat value = cacheAction.Context as ISequenceScaleRepeat;
						value.DestroyObject();
					});
				}
			}
		}
		
		private void FadeOut() {
			// Stops the pulsing where it is; false kills the tweens without jumping them to their
			// end.
			_rect.DOKill (false);
		}

		private void DestroyObject() {
			if (destroy) _rect.DOKill (false);
		}
	}
}
