/*
 * Loading screen built on NGUI labels. It shows a message and a percentage, and fades through
 * fadePanel. When a fade finishes it calls the base FadeInFinishedCallback or
 * FadeOutFinishedCallback, which run the stored callbacks. Close also triggers a data save when
 * one is queued.
 */
using System.Globalization;
using UnityEngine;
using welvalin.welvalin.data;
using welvalin.welvalin.ui;
using welvalin.welvalin.util;

namespace welvalin.welvalin.core
{
    public class LoadInitialScreen : LoadingScreen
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
            // loadingGOPanel is a base-class field, cleared here along with this class's
            // references.
            loadingGOPanel = null;
        }

        public override void UpdateMessage(string message)
        {
            // Unlike UpdateProgress, this is not null-guarded, so loadingText must be assigned.
            loadingText.text = message;
        }

        /// <summary>
        /// Expects progress from 0 to 1. For example, 0.456 gives 45.6, which F0 rounds to "46",
        /// and the builder produces "46%". The shared builder is cleared first so earlier text does
        /// not remain.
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
        /// Shows the panel at full alpha at once, with no fade and no callback.
        /// </summary>
        public override void ShowWithMesssage(string message)
        {
            fadePanel.SetAlpha(1);

            if (!loadingGOPanel.gameObject.activeInHierarchy)
            {
                loadingGOPanel.gameObject.SetActive(true);
            }

            if (loadingText != null)
            {
                loadingText.text = message;
            }

            if (loadingProgressText != null)
            {
                loadingProgressText.text = "";
            }
        }

        /// <summary>
        /// There is no fade, so onFinish runs synchronously before this returns. onFadeIn is
        /// overwritten even when onFinish is null.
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
        /// Does not call SetFadeTimes, so the fade uses whatever timings fadePanel already holds.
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

        /// <summary>
        /// duration is passed as both of SetFadeTimes' first two arguments.
        /// </summary>
        public override void Open(string message, System.Action onFinish, float duration = 0, float delay = 0)
        {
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
            fadePanel.SetFadeTimes(duration, duration, delay);
            fadePanel.DoOpenEffect(FadeInFinishedCallback);
        }

        /// <summary>
        /// A null onFinish keeps the previously stored onFadeOut. The save is requested right after
        /// DoCloseEffect is started and does not depend on its completion callback.
        /// </summary>
        public override void Close(System.Action onFinish, float duration = 0, float delay = 0)
        {
            if (onFinish != null)
            {
                onFadeOut = onFinish;
            }

            fadePanel.SetFadeTimes(duration, duration, delay);
            fadePanel.DoCloseEffect(FadeOutFinishedCallback);
            if (EG_Singleton<DataDDBB>.GetInstance().saveQueued)
            {
                ValriRix.Singleton<ValriRix.DataManager>.Instance.Save();
            }
        }
    }
}
