/*
 * Loading screen on NGUI, matching LoadInitialScreen in how it opens and updates. Close differs:
 * it saves queued data first, then waits one second in a coroutine before starting the fade-out.
 * Fade completion calls the base callback helpers, which run the stored onFadeIn and onFadeOut.
 */
using System.Collections;
using System.Globalization;
using UnityEngine;
using welvalin.welvalin.data;
using welvalin.welvalin.ui;
using welvalin.welvalin.util;

namespace welvalin.welvalin.core
{
    public class LoadingScreenNGUI : LoadingScreen
    {
        [SerializeField]
        private UILabel loadingText;
        [SerializeField]
        private UILabel loadingProgressText;

        [SerializeField]
        private AlphaBlendNGUICanvasOpenCloseFX fadePanel;

        protected override void OnDestroy()
        {
            base.OnDestroy();
            fadePanel = null;
            loadingText = null;
            loadingProgressText = null;
            loadingGOPanel = null;
        }

        public override void UpdateMessage(string message)
        {
            loadingText.text = message;
        }

        /// <summary>
        /// Converts 0 to 1 into a whole percentage, for example 0.5 gives "50%", reusing the
        /// cleared shared builder.
        /// </summary>
        public override void UpdateProgress(float progress)
        {
            if (loadingProgressText == null) return;

            loadProgressString.Remove(0, loadProgressString.Length);
            loadProgressString.Append((progress * 100).ToString("F0", CultureInfo.InvariantCulture));
            loadProgressString.Append(percentage);
            loadingProgressText.text = loadProgressString.ToString();
        }

        /// <summary>
        /// Sets alpha to 1 immediately, with no fade or callback. loadingText is not null-checked
        /// here, unlike loadingProgressText.
        /// </summary>
        public override void ShowWithMesssage(string message)
        {
            fadePanel.SetAlpha(1);

            if (!loadingGOPanel.gameObject.activeInHierarchy)
            {
                loadingGOPanel.gameObject.SetActive(true);
            }

            loadingText.text = message;

            if (loadingProgressText != null)
            {
                loadingProgressText.text = "";
            }
        }

        /// <summary>
        /// There is no fade, so onFinish runs before this method returns.
        /// </summary>
        public override void ShowWithCallback(string message, System.Action onFinish = null)
        {
            fadePanel.SetAlpha(1);

            if (!loadingGOPanel.gameObject.activeInHierarchy)
            {
                loadingGOPanel.gameObject.SetActive(true);
            }

            loadingText.text = message;

            if (loadingProgressText != null)
            {
                loadingProgressText.text = "";
            }

            onFadeIn = onFinish;
            FadeInFinishedCallback();
        }

        /// <summary>
        /// Leaves fadePanel's fade timings as they already are.
        /// </summary>
        public override void OpenWithDefaults(string message, System.Action onFinish = null)
        {
            if (!loadingGOPanel.gameObject.activeInHierarchy)
            {
                loadingGOPanel.gameObject.SetActive(true);
            }

            onFadeIn = onFinish;
            loadingText.text = message;

            if (loadingProgressText != null)
            {
                loadingProgressText.text = "";
            }

            fadePanel.DoOpenEffect(FadeInFinishedCallback);
        }

        public override void Open(string message, System.Action onFinish, float duration = 0, float delay = 0)
        {
            if (!loadingGOPanel.gameObject.activeInHierarchy)
            {
                loadingGOPanel.gameObject.SetActive(true);
            }

            loadingText.text = message;
            if(loadingProgressText != null)
            {
                loadingProgressText.text = "";
            }
            onFadeIn = onFinish;
            fadePanel.SetFadeTimes(duration, duration, delay);
            fadePanel.DoOpenEffect(FadeInFinishedCallback);
        }

        /// <summary>
        /// The save runs before any fade starts. Calling Close(cb, 0.5f, 0.2f) saves now, then
        /// after one second applies the timings and starts the close effect.
        /// </summary>
        public override void Close(System.Action onFinish, float duration = 0, float delay = 0)
        {
            if (EG_Singleton<DataDDBB>.GetInstance().saveQueued)
            {
                ValriRix.Singleton<ValriRix.DataManager>.Instance.Save();
            }
            StartCoroutine(CloseDelay(onFinish, duration, delay));
        }

        /// <summary>
        /// WaitForSeconds uses scaled time, so a time scale of 0 holds the close. onFadeOut is
        /// replaced here even when onFinish is null. The coroutine ends early if this object is
        /// disabled or destroyed.
        /// </summary>
        IEnumerator CloseDelay(System.Action onFinish, float duration = 0, float delay = 0)
        {
            yield return new WaitForSeconds(1);
            onFadeOut = onFinish;
            fadePanel.SetFadeTimes(duration, duration, delay);
            fadePanel.DoCloseEffect(FadeOutFinishedCallback);
        }
    }
}
