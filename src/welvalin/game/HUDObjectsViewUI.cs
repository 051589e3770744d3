/*
 * Drives a world-anchored interaction prompt and a timed progress bar on the HUD. Init spawns both
 * widgets once under HUDRoot.go and makes them follow the pivot transforms; ShowTextImg,
 * UpdateProgressBar and Hide then toggle them. A progress run is a self-rescheduling timer on the
 * EG_Core singleton, whose id is kept so that Restart, a new run or Destroy can cancel it. Every
 * method except Init and Destroy dereferences the spawned widgets, so Init must be called first.
 */
using welvalin.welvalin.core;
using welvalin.welvalin.util;
using welvalin.game;
using UnityEngine;

namespace welvalin.game
{

    [System.Serializable]
    public class HUDObjectsViewUI : MonoBehaviour
    {
        [SerializeField]
        GameObject progressBarGO;
        [SerializeField]
        GameObject hudTextInteractionGO;
        [SerializeField]
        Transform pivotProgressBarUI;
        [SerializeField]
        Transform pivotTextUI;

        UIFollowTarget followTargetText;
        UIFollowTarget followProgressBar;
        ProgressBarUI progressBar = null;

        float progressBarValue;
        /// <summary>
        /// Id of the pending progress timer; 0 once cancelled or before any run.
        /// </summary>
        uint timerId = 0;
        HUDTextImage hudTextImg;
        bool wasInitiated;
        float interactionTime;
        System.Action onProgressBarEnded;

        public void Init()
        {
            // Makes repeated Init calls harmless, so the widgets are spawned only once per
            // component.
            if (wasInitiated) return;
            wasInitiated = true;
            GameObject go = NGUITools.AddChild(HUDRoot.go, progressBarGO);
            progressBar = go.GetComponent<ProgressBarUI>();
            go.AddComponent<UIFollowTarget>();
            go.GetComponent<UIFollowTarget>().target = pivotProgressBarUI;
            followProgressBar = go.GetComponent<UIFollowTarget>();

            GameObject go2 = NGUITools.AddChild(HUDRoot.go, hudTextInteractionGO);
            hudTextImg = go2.GetComponentInChildren<HUDTextImage>();
            go2.AddComponent<UIFollowTarget>();
            go2.GetComponent<UIFollowTarget>().target = pivotTextUI;
            followTargetText = go2.GetComponent<UIFollowTarget>();
            progressBar.SetValue(1f);
            // Leaves the bar full but hidden, with no timer or callback pending.
            Restart();
        }

        public void Destroy()
        {
            // The core singleton is checked here, unlike in Restart, because this also runs from
            // OnDestroy.
            if (EG_Singleton<EG_Core>.GetInstance() != null)
                EG_Singleton<EG_Core>.GetInstance().StopTimerWithID(timerId);

            onProgressBarEnded = null;
            progressBar = null;
            hudTextImg = null;
            if (followProgressBar != null)
                UnityEngine.Object.Destroy(followProgressBar.gameObject);
            if (followTargetText != null)
                UnityEngine.Object.Destroy(followTargetText.gameObject);
            followProgressBar = null;
            followTargetText = null;
        }

        void OnDestroy()
        {
            Destroy();
        }

        public void Restart()
        {
            EG_Singleton<EG_Core>.GetInstance().StopTimerWithID(timerId);
            timerId = 0;
            progressBar.SetValue(1f);
            Hide();
        }

        public void Hide()
        {
            followTargetText.enabled = false;
            followProgressBar.enabled = false;
            this.progressBar.Hide();
            this.hudTextImg.Hide();
            // Dropping the callback means a hidden or restarted run never reports completion.
            onProgressBarEnded = null;
        }

        public void ShowTextImg()
        {
            this.hudTextImg.Show(EG_Singleton<EG_Core>.GetInstance().GetString(Constants.NakedStrings.PressToInteract), Constants.ControllerImages.Button_A);
            followProgressBar.SetPosition();
            followTargetText.SetPosition();
            followProgressBar.enabled = true;
            followTargetText.enabled = true;
        }

        public void HideTextImg()
        {
            hudTextImg.Hide();
            followTargetText.enabled = false;
        }

        /// <summary>
        /// Starts a fresh run: cancels any pending timer, hides the prompt text and counts
        /// interactionTime seconds down from full.
        /// </summary>
        public void UpdateProgressBar(float interactionTime, System.Action onProgressBarEnded)
        {
            EG_Singleton<EG_Core>.GetInstance().StopTimerWithID(timerId);
            timerId = 0;
            hudTextImg.Hide();
            this.onProgressBarEnded = onProgressBarEnded;
            this.interactionTime = interactionTime;
            this.progressBarValue = interactionTime;
            followProgressBar.enabled = true;
            this.progressBar.Show();
            // The first tick runs synchronously; later ticks come from the timer.
            UpdateProgress();
        }

        public void StopProgressBar()
        {
            Restart();
        }

        void UpdateProgress()
        {
            if (this.progressBar == null)
                return;
            // With interactionTime 2 and 0.5 s of accumulated deltaTime, progressBarValue is 1.5,
            // value 0.75 and the bar fill 0.25; the fill grows until it clamps at 1.
            this.progressBarValue -= Time.deltaTime;
            float value = this.progressBarValue / this.interactionTime;
            float finalValue = 1f - value;
            finalValue = Mathf.Clamp(finalValue, 0f, 1f);
            this.progressBar.SetValue(finalValue);
            if (finalValue < 1f)
            {
                // Reschedules itself about every 0.01 s through the core timer; the context cast
                // routes the tick back to this instance.
                timerId = EG_Singleton<EG_Core>.GetInstance().StartTimerId(0.01f, this, (cacheAction) =>
                {
                    (cacheAction.Context as HUDObjectsViewUI).UpdateProgress();
                });
            }
            else
            {
                // The callback runs before Hide, and is cleared so that it fires once per run.
                if (onProgressBarEnded != null)
                {
                    this.onProgressBarEnded();
                    onProgressBarEnded = null;
                }
                Hide();
            }
        }
    }
}
