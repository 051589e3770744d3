/*
 * Adds frame time, scaled by a speed multiplier, into an accumulator and fires the callback once
 * for each whole time unit, passing a running count. Init sets the callback and zeroes the
 * counters. Pausing stops the accumulation, IOnRestart zeroes it again, and IDestroy drops the
 * callback so updates stop.
 */
using System;
using System.Globalization;
using UnityEngine;

namespace welvalin.welvalin.game
{
    /// <summary>
    /// Game clock of a level: game time runs at the chosen speed ("1X", "5X"...) while the game is
    /// not paused, and each whole unit of game time that passes is reported with its count.
    /// </summary>
    [Serializable]
    public class GameTimeController : IUpdateTimedSystems, IRestart
    {
        private const float TimeUnit = 1.0f;

        private Action<uint> onTimePassed;
        private float currentSpeed = 1.0f;
        private float elapsed = 0.0f;
        private uint unitsPassed = 0;
        private bool isPaused = false;

        public void Init(Action<uint> ontimepassed)
        {
            onTimePassed = ontimepassed;
            elapsed = 0.0f;
            unitsPassed = 0;
            isPaused = false;
        }

        public void SetGameSpeed(string speed)
        {
            float value;
            // TrimEnd removes every trailing X or x, so "5X" parses as 5; null or empty input
            // becomes "" and fails to parse.
            string number = string.IsNullOrEmpty(speed) ? "" : speed.Trim().TrimEnd('X', 'x');
            // Negative or unparsable speeds fall back to 1; zero is accepted and freezes the
            // clock.
            if (!float.TryParse(number, NumberStyles.Float, CultureInfo.InvariantCulture, out value) || value < 0.0f)
            {
                Debug.LogError("WRONG GAME SPEED " + speed);
                value = 1.0f;
            }
            currentSpeed = value;
        }

        public float GetCurrentTimeSpeed()
        {
            return currentSpeed;
        }

        public void IOnUpdate(float time = 0)
        {
            if (isPaused || onTimePassed == null)
            {
                return;
            }
            // The time parameter is ignored; each step comes from Unity's frame delta.
            elapsed += Time.deltaTime * currentSpeed;
            // A long frame can fire several callbacks. At speed 5 with deltaTime 0.5, elapsed
            // reaches 2.5, so two units are reported and 0.5 is left. The null check ends the loop
            // if a callback calls IDestroy.
            while (elapsed >= TimeUnit && onTimePassed != null)
            {
                elapsed -= TimeUnit;
                unitsPassed++;
                onTimePassed(unitsPassed);
            }
        }

        public void IOnGamePaused(bool ispaused)
        {
            isPaused = ispaused;
        }

        public void IOnRestart()
        {
            elapsed = 0.0f;
            unitsPassed = 0;
            isPaused = false;
        }

        public void IDestroy()
        {
            onTimePassed = null;
        }
    }
}
