/*
 * Fades an NGUI panel in or out through the TweenAlpha on the same object, then calls a
 * caller-supplied action when the fade ends. The open and close effects set a start alpha and hand
 * off to DoFade. The tween's finish event returns to OnDoFadeFinished, which hides the object
 * after a fade to zero when withClose is set. Awake must run first, because it caches the tween,
 * the finish delegate and the fallback timings.
 */
using System;
using UnityEngine;

namespace welvalin.welvalin.ui
{
	[RequireComponent (typeof(TweenAlpha))]
	public class AlphaBlendNGUICanvasOpenCloseFX : MonoBehaviour, IOpenCloseEffects
	{
		#region Editable vars

		[SerializeField] float fadeInTime = 1.0f;
		[SerializeField] float fadeOutTime = 1.0f;
		[SerializeField] bool withClose = true;
		[SerializeField] UIPanel canvasGroup;
		[SerializeField] float delayTime;

		#endregion

		#region Private variables

		TweenAlpha tweenAlpha;
		Action onAlphaFinished = null;
		EventDelegate delegateAlpha;
		/// <summary>
		/// Values captured from the serialized fields in Awake. SetFadeTimes restores these
		/// whenever it is passed zero.
		/// </summary>
		float initialdelayTime;
		float initialFadeInTime = 1.0f;
		float initialfadeOutTime = 1.0f;

		#endregion

		#region Monobehaviour functions

		void Awake()
		{
			this.tweenAlpha = this.gameObject.GetComponent<TweenAlpha>();
			this.initialdelayTime = delayTime;
			this.initialFadeInTime = fadeInTime;
			this.initialfadeOutTime = fadeOutTime;	
			this.delegateAlpha = new EventDelegate(new EventDelegate.Callback(this.OnDoFadeFinished));
		}

		#endregion
	
		#region IOpenCloseEffects implementation
		public void DoDestroy()
		{
			this.delegateAlpha = null;
			this.onAlphaFinished = null;
		}

		public void DoReset()
		{
			onAlphaFinished = null;
		}

		public void SetAlpha(float alpha)
		{
			this.canvasGroup.alpha = alpha;
		}

		public void SetFadeTimes(float fadeIn, float fadeOut, float delay)
		{
			// Zero means keep the serialized value. For example, SetFadeTimes(0, 2, 0) keeps the
			// initial fade-in and delay and sets a fade-out of 2.
			fadeInTime = (fadeIn == 0) ? initialFadeInTime : fadeIn;
			fadeOutTime = (fadeOut == 0) ? initialfadeOutTime : fadeOut;			
			delayTime = (delay == 0) ? initialdelayTime : delay;
		}

		/// <summary>
		/// Opening fx
		/// </summary>
		/// <param name="onOpenFXFinished">FX callback.</param>
		public void DoOpenEffect(Action onOpenFXFinished)
		{
			// Closing may have deactivated the object, so it is reactivated before the tween on it
			// is started.
			if (this.withClose && !this.gameObject.activeInHierarchy)
			{
				this.gameObject.SetActive(true);
			}	
			this.onAlphaFinished = onOpenFXFinished;
		
			//Start from alpha = 0.0f
			this.canvasGroup.alpha = 0.0f;
		
			//Fade to 1.0f
			this.DoFade(1.0f, this.fadeInTime, this.delayTime);
		}

		/// <summary>
		/// Closing fx
		/// </summary>
		/// <param name="onCloseFXFinished">FX callback.</param>
		public void DoCloseEffect(Action onCloseFXFinished)
		{
			// The panel is already fully transparent, so the tween is skipped. The object is
			// hidden and the callback is invoked at once, before this method returns.
			if (this.canvasGroup.alpha == 0.0f)
			{
				if (this.withClose)
				{
					this.gameObject.SetActive(false);
				}
				if (onCloseFXFinished != null)
				{
					onCloseFXFinished();
				}
				return;
			}
		
			this.onAlphaFinished = onCloseFXFinished;
		
			//Start from alpha = 1.0f
			this.canvasGroup.alpha = 1.0f;

			//Fade to 0.0f
			this.DoFade(0.0f, this.fadeOutTime, this.delayTime);
		}

		/// <summary>
		/// Does the fade.
		/// </summary>
		/// <param name="to">To.</param>
		/// <param name="time">Time.</param>
		/// <param name="delay">Delay.</param>
		private void DoFade(float to, float time , float delay)
		{
			this.tweenAlpha.from = this.canvasGroup.alpha; // set the initial alpha in case of an action interruptions
			this.tweenAlpha.to = to;
			this.tweenAlpha.delay = delay;
			this.tweenAlpha.duration = time;
			this.tweenAlpha.SetOnFinished(this.delegateAlpha);		
			// Rewinding before PlayForward restarts the tween from the new from value, even if a
			// previous fade was still running or had finished.
			this.tweenAlpha.ResetToBeginning();
			this.tweenAlpha.PlayForward();
		}

		/// <summary>
		/// Raises the do fade finished event.
		/// </summary>
		private void OnDoFadeFinished()
		{
			this.tweenAlpha.RemoveOnFinished(this.delegateAlpha);
			// The final tween value is zero only after a close fade, so open fades leave the
			// object active.
			if (this.withClose && this.tweenAlpha.value == 0.0f)
			{
				this.gameObject.SetActive(false);
			}
			if (this.onAlphaFinished != null)
			{
				this.onAlphaFinished();
			}		
		}
		#endregion
	}
}
