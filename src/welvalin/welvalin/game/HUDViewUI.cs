/*
 * Drives the floating HUD of one character: health and shield bars, a stamina bar, and floating
 * hit numbers shown by a HUDText that follows a pivot. Init runs once until Destroy clears the
 * flag; it spawns the hit-text object under HUDRoot, resets the bars and calls Restart, which
 * stops pending timers and hides everything. Show displays the bars and, unless alwaysVisible is
 * set, schedules Hide through an EG_Core timer whose id is kept so Hide and Restart can cancel it.
 * UseStamina starts a timer-driven loop that empties the stamina bar over one duration, refills it
 * over another, and then calls the caller's callback once.
 */
using UnityEngine;
using System;

using welvalin.welvalin.core;
using welvalin.welvalin.util;

namespace welvalin.welvalin.game
{
    [Serializable]
    public class HUDViewUI : MonoBehaviour
    {
        #region Variables

        /// <summary>
        /// When false, LateUpdate puts the health UI back to the rotation recorded in Awake every
        /// frame.
        /// </summary>
        [SerializeField]
        private bool allowsRotation = true;
        /// <summary>
        /// Seconds that Show keeps the HUD up before its timer calls Hide.
        /// </summary>
        [SerializeField]
        private float timeToBeShownBeforeHide = 1;
        [SerializeField]
        private Color hitColor = Color.black;
        [SerializeField]
        private GameObject hitTextCharacters = null;
        [SerializeField]
        private Transform pivotTextUI = null;
        [SerializeField]
        private CharacterGameUI characterGameUI = null;
        [SerializeField]
        private CharacterGameUI shieldGameUI = null;
        [SerializeField]
        private GameObject staminaBarGO = null;
        [SerializeField]
        private UISprite staminaBarSpr = null;
        /// <summary>
        /// When set, Show schedules no hide and Hide returns after stopping its timer, but Restart
        /// still hides everything.
        /// </summary>
        [SerializeField]
        private bool alwaysVisible = false;

        private HUDText hudText = null;
        private bool wasInitiated = false;
        private Quaternion originalRotation = Quaternion.identity;

        private UIFollowTarget followHitText = null;
        /// <summary>
        /// Id of the pending auto-hide timer, used by Hide and Restart to stop it.
        /// </summary>
        private uint timerUI = 0;
        private float staminaDeplete = 0;
        private float staminaRefill = 0;
        /// <summary>
        /// Elapsed seconds while depleting. During refill it starts at staminaRefill and counts
        /// down to 0.
        /// </summary>
        private float staminaTmpCounter = 0;
        private uint timerStaminaId = 0;
        System.Action onFinishedStamina = null;

        #endregion

        #region MonoBehaviour

        private void Awake()
        {
            if (characterGameUI != null)
            {
                originalRotation = characterGameUI.transform.rotation;
            }
        }

        void OnDestroy()
        {
            Destroy();
        }

        private void LateUpdate()
        {
            // Runs in LateUpdate, so it overrides any rotation applied to the health UI earlier in
            // the same frame.
            if(!allowsRotation && characterGameUI != null)
            {
                characterGameUI.transform.rotation = originalRotation;
            }
        }

        #endregion

        #region Init

        public void Init(Camera gamecamera)
        {
            // Repeated calls do nothing until Destroy resets wasInitiated. After Destroy the bar
            // references are null, so a second Init only recreates the hit text.
            if (wasInitiated)
            {
                return;
            }
            wasInitiated = true;

            if (hitTextCharacters != null)
            {
                // A prefab tagged "hitlabel" gets no hit-text instance, which leaves hudText null
                // and makes SetHitValue do nothing.
                if(hitTextCharacters.tag != "hitlabel")
                {
                    // The instance is parented under HUDRoot.go rather than under this object, so
                    // it follows pivotTextUI through the added UIFollowTarget.
                    GameObject topText = NGUITools.AddChild(HUDRoot.go, hitTextCharacters);
                    hudText = topText.GetComponentInChildren<HUDText>();
                    UIFollowTarget uIFollowTarget = topText.AddComponent<UIFollowTarget>();
                    uIFollowTarget.target = pivotTextUI;

                    followHitText = topText.GetComponent<UIFollowTarget>();
                    // The follower is kept when the pivot is destroyed; the hit text object is
                    // removed in Destroy.
                    followHitText.destroyWithTarget = false;
                    followHitText.gameCamera = gamecamera;
                }
            }

            if (characterGameUI != null)
            {
                characterGameUI.ResetToValue();
            }

            if(shieldGameUI != null)
            {
                shieldGameUI.ResetToValue();
            }

            Restart();
        }

        public void Destroy()
        {
            if (followHitText != null)
            {
                // The hit-text object lives under HUDRoot, so destroying this object does not
                // remove it; OnDestroy reaches this code through Destroy.
                UnityEngine.Object.Destroy(followHitText.gameObject);
                followHitText = null;
            }
            characterGameUI = null;
            shieldGameUI = null;
            hudText = null;
            wasInitiated = false;
            onFinishedStamina = null;
        }

        public void Restart()
        {
            // Stops both the auto-hide timer and the stamina loop so neither fires after the
            // reset; the stamina callback is dropped without being called.
            EG_Core.GetInstance().StopTimerWithID(timerUI);
            EG_Core.GetInstance().StopTimerWithID(timerStaminaId);

            onFinishedStamina = null;

            if (characterGameUI != null)
            {
                characterGameUI.ResetToValue();
                characterGameUI.Hide();
            }

            if(shieldGameUI != null)
            {
                shieldGameUI.ResetToValue();
                shieldGameUI.Hide();
            }

            if(staminaBarGO != null)
            {
                staminaBarGO.SetActive(false);
            }

            if(hudText != null)
            {
                hudText.Hide();
            }
        }

        public void SetCamera(Camera cam)
        {
            if(followHitText != null)
            {
                followHitText.gameCamera = cam;
            }
        }

        #endregion

        #region Actions

        public void Hide()
        {
            // Only Hide checks that EG_Core exists before stopping its timer; Show and Restart
            // call it directly.
            if(EG_Core.GetInstance() != null)
            {
                EG_Core.GetInstance().StopTimerWithID(timerUI);
            }

            if (alwaysVisible)
            {
                return;
            }

            if (characterGameUI != null)
            {
                characterGameUI.Hide();
            }

            if(shieldGameUI != null)
            {
                shieldGameUI.Hide();
            }

            if(staminaBarGO != null)
            {
                staminaBarGO.SetActive(false);
            }

            if (hudText != null)
            {
                hudText.Hide();
            }
        }

        public void Show()
        {
            if(followHitText != null)
            {
                followHitText.enabled = true;
            }

            if (characterGameUI != null)
            {
                characterGameUI.Show();
            }

            if (shieldGameUI != null)
            {
                shieldGameUI.Show();
            }

            if (staminaBarGO != null)
            {
                staminaBarGO.SetActive(true);
            }

            if (!alwaysVisible)
            {
                // The timer reaches this instance through its Context and calls Hide after
                // timeToBeShownBeforeHide seconds.
                timerUI = EG_Core.GetInstance().StartTimerId(timeToBeShownBeforeHide, this, (EG_Timer cacheAction) =>
                {
                    (cacheAction.Context as HUDViewUI).Hide();
                });
            }
        }

        public void HideShield()
        {
            if(shieldGameUI != null)
            {
                shieldGameUI.Hide();
            }
        }

        public void SetHitValue(int hitValue)
        {
            if(hudText == null)
            {
                return;
            }

            // Mathf.Sign returns 1 for zero too, so 0 and gains such as +5 show in green, while a
            // hit of -12 shows in hitColor.
            if(Mathf.Sign(hitValue) == 1)
            {
                hudText.Add(hitValue, Color.green, 0.1f);
            }
            else
            {
                hudText.Add(hitValue, hitColor, 0.1f);
            }
        }

        public void SetHealthValue(int value, int maxvalue, bool withAnimation, Action onFinished = null)
        {
            if(characterGameUI != null)
            {
                float valueMapped = Helpers.Map01(value, 0.01f, maxvalue);
                characterGameUI.SetValue(valueMapped, withAnimation, onFinished);
            }
        }

        public void SetShieldValue(int value, int maxvalue)
        {
            if(shieldGameUI != null)
            {
                float valueMapped = Helpers.Map01(value, 0.001f, maxvalue);
                shieldGameUI.SetValue(valueMapped, true);
            }
        }

        public void ResetStamina()
        {
            staminaBarSpr.fillAmount = 1;
        }

        /// <summary>
        /// Stores the durations and callback, replacing any earlier callback, and runs the first
        /// deplete step at once.
        /// </summary>
        public void UseStamina(float timerDeplete, float timerRefill, Action onFinished)
        {
            onFinishedStamina = onFinished;
            staminaRefill = timerRefill;
            staminaDeplete = timerDeplete;
            staminaTmpCounter = 0;

            DepleteStamina();
        }

        private void DepleteStamina()
        {
            float timer = staminaDeplete;
            staminaTmpCounter += Time.deltaTime;
            // Fill is 1 minus elapsed over duration; for example, with staminaDeplete 2 and 0.5 s
            // elapsed the fill is 0.75. Each step adds Time.deltaTime rather than the 0.01 s timer
            // interval.
            float time = staminaTmpCounter / timer;
            float finalTime = 1f - time;

            staminaBarSpr.fillAmount = finalTime;

            // While fill stays above 0, the step reschedules itself every 0.01 s. Otherwise the
            // bar is set to empty, the counter is loaded with staminaRefill, and refill starts
            // after 0.1 s. With staminaDeplete 0 the ratio is infinite, so the first step goes
            // straight to refill.
            if (finalTime > 0)
            {
                timerStaminaId = EG_Core.GetInstance().StartTimerId(0.01f, this, (EG_Timer cacheAction) =>
                {
                    (cacheAction.Context as HUDViewUI).DepleteStamina();
                });
            }
            else
            {
                staminaBarSpr.fillAmount = 0;
                staminaTmpCounter = staminaRefill;
                timerStaminaId = EG_Core.GetInstance().StartTimerId(0.1f, this, (EG_Timer cacheAction) =>
                {
                    (cacheAction.Context as HUDViewUI).RefillStamina();
                });
            }
        }

        private void RefillStamina()
        {
            float timer = staminaRefill;
            staminaTmpCounter -= Time.deltaTime;
            float time = staminaTmpCounter / timer;
            // The counter falls from staminaRefill toward 0, so the fill rises from 0 to 1; for
            // example, with staminaRefill 3 and the counter at 1.5 the fill is 0.5.
            float finalTime = 1f - time;

            staminaBarSpr.fillAmount = finalTime;

            if (finalTime < 1f)
            {
                timerStaminaId = EG_Core.GetInstance().StartTimerId(0.01f, this, (EG_Timer cacheAction) =>
                {
                    (cacheAction.Context as HUDViewUI).RefillStamina();
                });
            }
            else
            {
                // Snaps the bar to exactly 1, then calls the callback once and clears it so a
                // later refill cannot call it again.
                staminaBarSpr.fillAmount = 1;

                if (onFinishedStamina != null)
                {
                    onFinishedStamina();
                    onFinishedStamina = null;
                }
            }
        }

        #endregion
    }
}
