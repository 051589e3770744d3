/*
 * Keeps a fixed pool of EG_Timer objects created by InitTimerManager, which must run before any
 * other method. Start requests scan from a rotating position for an inactive timer, then rescan
 * once from index 0; if every timer is busy the request is dropped. StartTimerId also hands out a
 * nonzero id that StopTimerWithID can target. UpdateTimers advances every timer, or only the ones
 * that cannot be paused while the game is paused.
 */
using System;

namespace welvalin.welvalin.core
{
    public class EG_TimerController
    {
        public void InitTimerManager(int amountOfTimers)
        {
            timerList = new EG_Timer[amountOfTimers];
            for (int i = 0; i < amountOfTimers; i++)
            {
                EG_Timer timer = new EG_Timer();
                timerList[i] = timer;
            }
            totalList = amountOfTimers;
        }

        /// <summary>
        /// Stops and destroys each timer, then nulls the array. After this
        /// CheckIfTimerManagerWasInitiated returns false, and the other methods need
        /// InitTimerManager again because they index timerList.
        /// </summary>
        public void DestroyAndCleanUp()
        {
            for (int i = 0; i < totalList; i++)
            {
                if (timerList[i] != null)
                {
                    timerList[i].StopTimer();
                    timerList[i].Destroy();
                }
            }
            Array.Clear(timerList, 0, timerList.Length);
            timerList = null;
        }

        /// <summary>
        /// Wraps modulo totalList - 1. With 4 timers, position 2 becomes 3 % 3 = 0, so scans start
        /// at index 0 to 2 but still reach the last index. With a single timer the modulus is zero
        /// and this throws DivideByZeroException, so the pool needs at least two timers.
        /// </summary>
        private void IncreaseTimerPosition()
        {
            currentActiveTimer = (currentActiveTimer + 1) % (totalList - 1);
        }

        private void ResetTimerPosition()
        {
            currentActiveTimer = 0;
        }

        public bool CheckIfTimerManagerWasInitiated()
        {
            return timerList == null ? false : (timerList.Length == 0 ? false : true);
        }

        public void PauseAllTimers(bool gameIsPaused)
        {
            for (int i = 0; i < totalList; i++)
            {
                timerList[i].PauseTimer(gameIsPaused);
            }
        }

        public void StopAllTimers()
        {
            for (int i = 0; i < totalList; i++)
            {
                timerList[i].StopTimer();
            }
        }

        /// <summary>
        /// Id 0 is never issued for a started timer, so it is ignored. The loop stops the first
        /// active timer holding the id.
        /// </summary>
        public void StopTimerWithID(uint timerid)
        {
            if (timerid == 0)
            {
                return;
            }
            EG_Timer auxTimer;
            for (int i = 0; i < totalList; i++)
            {
                auxTimer = timerList[i];
                if (auxTimer.GetTimerID() == timerid && auxTimer.IsActive)
                {
                    auxTimer.StopTimer();
                    break;
                }
            }
        }

        /// <summary>
        /// Returns the first inactive timer without starting it, so it can still be taken by a
        /// later start request. Returns null when all timers are busy.
        /// </summary>
        public EG_Timer GetUnusedTimer()
        {
            EG_Timer auxTimer;
            for (int i = 0; i < totalList; i++)
            {
                auxTimer = timerList[i];
                if (!auxTimer.GetIsActive())
                {
                    return auxTimer;
                }
            }
            return null;
        }

        public void StartTimer(float timerValue, object aContext, Action<EG_Timer> newcallback)
        {
            StartTimer(timerValue, false, aContext, newcallback);
        }

        /// <summary>
        /// If no free timer is found from the current position to the end, SetTimer rescans the
        /// whole pool from 0. If that also fails, nothing starts and the caller is not told.
        /// </summary>
        public void StartTimer(float timerValue, bool cannotbePaused, object aContext, Action<EG_Timer> newcallback)
        {
            bool done = false;
            EG_Timer auxTimer;
            for (int i = currentActiveTimer; i < totalList; i++)
            {
                auxTimer = timerList[i];
                if (!auxTimer.GetIsActive())
                {
                    auxTimer.SetContext(aContext);
                    auxTimer.SetTimerActionCompletedWithSelfCallback(newcallback);
                    auxTimer.StartTimer(timerValue, cannotbePaused, 0);
                    done = true;
                    break;
                }
            }
            IncreaseTimerPosition();
            if (!done)
            {
                SetTimer(timerValue, cannotbePaused, aContext, newcallback);
            }
        }

        private void SetTimer(float timerValue, bool cannotbePaused, object aContext, Action<EG_Timer> newcallback)
        {
            ResetTimerPosition();
            EG_Timer auxTimer;
            for (int i = currentActiveTimer; i < totalList; i++)
            {
                auxTimer = timerList[i];
                if (!auxTimer.GetIsActive())
                {
                    auxTimer.SetContext(aContext);
                    auxTimer.SetTimerActionCompletedWithSelfCallback(newcallback);
                    auxTimer.StartTimer(timerValue, cannotbePaused, 0);
                    break;
                }
            }
            IncreaseTimerPosition();
        }

        public uint StartTimerId(float timerValue, object aContext, Action<EG_Timer> newcallback)
        {
            return StartTimerId(timerValue, false, aContext, newcallback);
        }

        /// <summary>
        /// The id wraps from uint.MaxValue back to 1, so a started timer never gets 0. For example,
        /// the first call after construction returns 1. A return of 0 means every timer was busy.
        /// </summary>
        public uint StartTimerId(float timerValue, bool cannotbePaused, object aContext, Action<EG_Timer> newcallback)
        {
            timerID++;
            if (timerID >= uint.MaxValue)
            {
                timerID = 1;
            }
            EG_Timer auxTimer;
            for (int i = currentActiveTimer; i < totalList; i++)
            {
                auxTimer = timerList[i];
                if (!auxTimer.GetIsActive())
                {
                    auxTimer.SetContext(aContext);
                    auxTimer.SetTimerActionCompletedWithSelfCallback(newcallback);
                    auxTimer.StartTimer(timerValue, cannotbePaused, timerID);
                    IncreaseTimerPosition();
                    return timerID;
                }
            }
            ResetTimerPosition();
            for (int i = currentActiveTimer; i < totalList; i++)
            {
                auxTimer = timerList[i];
                if (!auxTimer.GetIsActive())
                {
                    auxTimer.SetContext(aContext);
                    auxTimer.SetTimerActionCompletedWithSelfCallback(newcallback);
                    auxTimer.StartTimer(timerValue, cannotbePaused, timerID);
                    IncreaseTimerPosition();
                    return timerID;
                }
            }
            IncreaseTimerPosition();
            return 0;
        }

        /// <summary>
        /// While paused, only timers flagged CannotBePaused keep running. Otherwise every timer is
        /// updated.
        /// </summary>
        public void UpdateTimers(bool gameisPaused)
        {
            EG_Timer auxTimer;
            for (int i = 0; i < totalList; i++)
            {
                auxTimer = timerList[i];
                if (gameisPaused)
                {
                    if (auxTimer.CannotBePaused)
                    {
                        auxTimer.UpdateTimer();
                    }
                }
                else
                {
                    auxTimer.UpdateTimer();
                }
            }
        }

        private EG_Timer[] timerList;

        /// <summary>
        /// Starts at 0 and is incremented before use, so issued ids begin at 1.
        /// </summary>
        private uint timerID;

        private int currentActiveTimer;

        private int totalList;
    }
}
