/*
 * Shows a countdown as floating HUD text. Init creates the text object under HUDRoot following
 * pivotMsgs, and must run before SetTimer because SetTimer writes to hudText. SetTimer splits a
 * total in seconds into minutes and seconds and enables Update, which lowers a sub-second counter
 * at 60 units per second, borrows from seconds and then from minutes, rewrites the text every
 * frame, and hides it when everything reaches zero.
 */
using UnityEngine;
using System.Text;

using welvalin.welvalin.core;
using welvalin.welvalin.util;

namespace welvalin.welvalin.game
{
    public class TimerViewUI : MonoBehaviour
    {
        #region Variables
        [SerializeField]
        private GameObject timerTextGO = null;
        [SerializeField]
        private Transform pivotMsgs = null;
        [SerializeField]
        private Color textColor = Color.white;

        private HUDText hudText = null;
        private int minutes = 0;
        /// <summary>
        /// Counts down from 60 to 0 over each second, at 60 units per second of game time.
        /// </summary>
        private float miliseconds = 0;
        private float seconds = 99999;
        private bool enableTimer = false;

        /// <summary>
        /// Reused for every text update: cleared and refilled rather than reallocated.
        /// </summary>
        StringBuilder resultsStr = new StringBuilder(8);

        #endregion

        #region Init

        public void Init(Transform transform)
        {
            GameObject topText = NGUITools.AddChild(HUDRoot.go, timerTextGO);
            hudText = topText.GetComponentInChildren<HUDText>();
            UIFollowTarget uIFollowTarget = topText.AddComponent<UIFollowTarget>();
            uIFollowTarget.target = pivotMsgs;
        }

        void OnDestroy()
        {
            hudText = null;
        }

        public void Restart()
        {
            seconds = 99999;
            Hide();
        }

        #endregion

        #region Actions

        public void Hide()
        {
            enableTimer = false;
            if (hudText != null)
            {
                // Clearing the text and enableTimer stops Update from drawing or counting.
                hudText.UpdateText("");
            }
        }

        public void SetTimer(float totalTime)
        {
            // For example, 125 gives minutes 2 and seconds 5, shown as "2:5:0"; the parts are not
            // zero-padded.
            minutes = (int)(totalTime / 60);
            seconds = totalTime % 60;
            // Because the counter starts at 0, the first Update already takes one from seconds and
            // resets the counter to 60.
            miliseconds = 0;
            resultsStr.Remove(0, resultsStr.Length);
            resultsStr.Append(string.Format("{0}:{1}:{2}", minutes, Mathf.RoundToInt(seconds), Mathf.RoundToInt(miliseconds)));
            
            hudText.SetText(resultsStr.ToString(), textColor, totalTime);
            enableTimer = true;
        }

        #endregion

        #region Update

        void Update()
        {
            if (enableTimer)
            {
                // At 60 frames per second this removes one unit per frame, so the counter drains
                // from 60 to 0 in one second.
                miliseconds -= Time.deltaTime * 60;

                if (miliseconds <= 0)
                {
                    // When seconds are used up, one minute is borrowed; with no minutes left,
                    // seconds stay at 0. For example, 61 runs 1:1, then 1:0, then 0:59 and on
                    // down.
                    if (seconds <= 0)
                    {
                        if (minutes > 0)
                        {
                            minutes--;
                            // When seconds reach zero a minute is borrowed and seconds restart
                            // at 59.
                            seconds = 59;
                            miliseconds = 60;
                        }
                        else
                        {
                            seconds = 0;
                        }
                    }
                    else if (seconds > 0)
                    {
                        seconds--;
                        Mathf.Clamp(seconds, 0, 60);
                        miliseconds = 60;
                    }
                }

                resultsStr.Remove(0, resultsStr.Length);
                resultsStr.Append(string.Format("{0}:{1}:{2}", minutes, Mathf.RoundToInt(seconds), Mathf.RoundToInt(miliseconds)));
                hudText.UpdateText(resultsStr.ToString());
                
                // Hides only when all three parts are at or below zero, which ends further Update
                // work until SetTimer runs again.
                if(miliseconds <= 0 && minutes <= 0 && seconds <= 0)
                {
                    Hide();
                }
            }
        }

        #endregion
    }
}
