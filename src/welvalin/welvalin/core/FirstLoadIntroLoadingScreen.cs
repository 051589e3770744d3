/*
 * Loading screen built on NGUI labels and a fade panel. The Show methods display it at once at
 * full alpha, the Open methods fade it in and then call FadeInFinishedCallback, and Close fades it
 * out and requests a save when one is queued. Messages and progress text are written straight to
 * the labels, and the progress label is optional.
 */
using UnityEngine;
using UnityEngine.UI;
using welvalin.welvalin.data;
using welvalin.welvalin.ui;
using welvalin.welvalin.util;
using System.Globalization;
using ValriRix;

namespace welvalin.welvalin.core {
	public class FirstLoadIntroLoadingScreen : LoadingScreen {
		[SerializeField]
		private UILabel loadingText;


		[SerializeField]
		private UILabel loadingProgressText;


		[SerializeField]
		private AlphaBlendNGUICanvasOpenCloseFX fadePanel;


		protected override void OnDestroy() {
			base.OnDestroy();
			fadePanel = null;
			loadingText = null;
			loadingProgressText = null;

			loadingGOPanel = null;
		}

		public override void UpdateMessage(string message) {
			loadingText.text = message;
		}

		/// <summary>
		/// Progress is a fraction from 0 to 1 shown as a whole percent, so 0.456 becomes 46
		/// followed by the percentage suffix. The builder is cleared first so it can be reused on
		/// every update, and the invariant culture keeps the text independent of the device locale.
		/// </summary>
		public override void UpdateProgress(float progress) {
			if(loadingProgressText == null) {
				return;
			}

			loadProgressString.Remove(0, loadProgressString.Length);
			loadProgressString.Append((progress*100.0f).ToString("F0", CultureInfo.InvariantCulture));
			loadProgressString.Append(percentage);

			loadingProgressText.text = loadProgressString.ToString();
		}

		public override void ShowWithMesssage(string message) {
			fadePanel.SetAlpha(1.0f);
			if(!loadingGOPanel.gameObject.activeInHierarchy) {
			    loadingGOPanel.gameObject.SetActive(true);
			}

			loadingText.text = message;
			if(loadingProgressText != null) {
				loadingProgressText.text = "";
			}
		}

		/// <summary>
		/// Shows the screen instantly, then calls FadeInFinishedCallback right away, as no fade is
		/// played.
		/// </summary>
		public override void ShowWithCallback(string message, System.Action onFinish = null) {
			fadePanel.SetAlpha(1.0f);
			if (!loadingGOPanel.gameObject.activeInHierarchy) {
				loadingGOPanel.gameObject.SetActive(true);
			}

			loadingText.text = message;
			if(loadingProgressText != null) {
				loadingProgressText.text = "";
			}

			onFadeIn = onFinish;
			FadeInFinishedCallback();
		}

		/// <summary>
		/// Unlike Open, this keeps the fade panel's current fade times.
		/// </summary>
		public override void OpenWithDefaults(string message, System.Action onFinish = null) {
			if (!loadingGOPanel.gameObject.activeInHierarchy) {
				loadingGOPanel.gameObject.SetActive(true);
			}

			onFadeIn = onFinish;

			loadingText.text = message;
			if(loadingProgressText != null) {
				loadingProgressText.text = "";
			}
			fadePanel.DoOpenEffect(FadeInFinishedCallback);
		}

		public override void Open(string message, System.Action onFinish, float duration = 0.0f, float delay = 0.0f) {
			if (!loadingGOPanel.gameObject.activeInHierarchy) {
				loadingGOPanel.gameObject.SetActive(true);
			}

			loadingText.text = message;
			if(loadingProgressText != null) {
				loadingProgressText.text = "";
			}

			onFadeIn = onFinish;
			fadePanel.SetFadeTimes(duration, duration, delay);
			fadePanel.DoOpenEffect(FadeInFinishedCallback);
		}

		/// <summary>
		/// The save is requested as soon as the close effect starts, not from its finish callback.
		/// </summary>
		public override void Close(System.Action onFinish, float duration = 0.0f, float delay = 0.0f) {
			onFadeOut = onFinish;
			fadePanel.SetFadeTimes(duration, duration, delay);
			fadePanel.DoCloseEffect(FadeOutFinishedCallback);

			if (EG_Singleton<DataDDBB>.GetInstance().saveQueued) {
				Singleton<DataManager>.Instance.Save();
			}
		}
	}
}
