/*
 * Countdown that its owner advances by calling UpdateTimer each frame. When time runs out, it
 * calls its completion callback with itself, so the callback can read Context. It then stops,
 * unless the callback swapped in another one. Pausing is refused for timers started as
 * cannot-be-paused.
 */
using System;
using UnityEngine;

namespace welvalin.welvalin.core
{
    public class EG_Timer
    {
        #region FIELDS
        private float timeLeft;
        private bool isActive;
        private bool isPaused;
        private bool cannotBePaused;
        private uint timerID;
        private int startFrame;
        private object context;
        private Action<EG_Timer> onTimerCompleted;
        #endregion

        #region PROPERTIES
        public object Context
        {
            get { return context; }
        }

        public bool IsActive
        {
            get { return isActive; }
        }

        public bool CannotBePaused
        {
            get { return cannotBePaused; }
        }
        #endregion

        #region METHODS
        public void SetContext(object aContext)
        {
            context = aContext;
        }

        public void SetTimerActionCompletedWithSelfCallback(Action<EG_Timer> callback)
        {
            onTimerCompleted = callback;
        }

        public void StartTimer(float timerValue, bool cannotbePaused, uint id)
        {
            timeLeft = timerValue;
            cannotBePaused = cannotbePaused;
            timerID = id;
            isPaused = false;
            isActive = true;
            startFrame = Time.frameCount;
        }

        public void StopTimer()
        {
            // Also clears context and callback, so a later StartTimer does not bring them back;
            // they have to be set again.
            isActive = false;
            isPaused = false;
            timerID = 0;
            context = null;
            onTimerCompleted = null;
        }

        public void PauseTimer(bool pause)
        {
            // Unpausing always works; a pause request is ignored when cannotBePaused is set.
            isPaused = pause && !cannotBePaused;
        }

        public void UpdateTimer()
        {
            // Skipping the start frame keeps a timer started during an update from spending that
            // frame's deltaTime. For example, 1 second at 0.4 per frame fires on the third later
            // update, at -0.2.
            if (!isActive || isPaused || startFrame == Time.frameCount)
            {
                return;
            }
            timeLeft -= Time.deltaTime;
            if (timeLeft > 0f)
            {
                return;
            }
            Action<EG_Timer> callback = onTimerCompleted;
            if (callback != null)
            {
                callback(this);
            }
            // If the callback set a new callback, the timer stays active for it. With no callback
            // at all, both values are null and the timer stops.
            if (onTimerCompleted == callback)
            {
                StopTimer();
            }
        }

        public bool GetIsActive()
        {
            return isActive;
        }

        public uint GetTimerID()
        {
            return timerID;
        }

        public void Destroy()
        {
            StopTimer();
        }
        #endregion
    }
}
