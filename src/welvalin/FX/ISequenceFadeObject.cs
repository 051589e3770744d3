/*
 * Fades a UITexture from transparent to full alpha with DOTween, then calls the finish callback.
 * If timeToDisappear is positive, it starts an EG_Core timer that fades the texture back out. The
 * tween animates resultTmp and copies it into image.alpha on each update.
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
	/// Fade texture alpha
	/// </summary>
	[Serializable]
	public class ISequenceFadeObject : ISequenceAnimations
	{
		// Duration
		private float durationTime = 0.5f;
		// When starts
		private float delay;
		// Time to Out
		private float timeToDisappear;
		// Alpha to reach
		private float alphaValueTo = 1f;
		private float resultTmp;

		private UITexture image;

		private Action onFXFinished;

		public ISequenceFadeObject(Transform transform, Effect effect)
		{
			this.durationTime    = effect.Duration;
			this.delay           = effect.Delay;
			this.timeToDisappear = effect.TimeToDisappear;

			image = transform.GetComponent<UITexture>();

			// Hidden up front only when a fade will run; with a zero duration the alpha is left as
			// it is.
			if (durationTime > 0f) image.alpha = 0f;
		}

		public void SetData(params object[] args)
		{
		}

		public void DoEffect(Action onFXFinished = null)
		{
			this.onFXFinished = onFXFinished;

			if (durationTime > 0f)
			{
				// resultTmp starts at 0, so the first run goes from 0 to 1.
				DOTween.To(() => resultTmp, x => resultTmp = x, alphaValueTo, durationTime)
					   .OnComplete(TriggerFinishedEffect).SetDelay(delay)
					   .OnUpdate(() => image.alpha = resultTmp);
				return;
			}

			TriggerFinishedEffect();
		}

		private void TriggerFinishedEffect()
		{
			if (onFXFinished != null)
			{
				onFXFinished();
			}

			onFXFinished = null;

			if (timeToDisappear > 0f)
			{
				EG_Singleton<EG_Core>.GetInstance().StartTimer(timeToDisappear, true, this, (cacheAction) =>
				{
					// The instance is handed to the timer as context and cast back here.
					ISequenceFadeObject value = cacheAction.Context as ISequenceFadeObject;
					value.FadeOut();
				});
			}
		}

		private void FadeOut()
		{
			resultTmp = 1f;
			DOTween.To(() => resultTmp, x => resultTmp = x, 0f, durationTime)
				   .OnUpdate(() => image.alpha = resultTmp);
		}
	}
}
