/*
 * Checks EG_TimerController under a fake frame clock. Each test advances the engine by 0.1 seconds
 * per frame, then updates the timers with a pause flag. Fired callbacks append the timer's context
 * to a list, so the order in which timers fire can be asserted.
 */
using System.Collections.Generic;
using UnityEngine;
using welvalin.welvalin.core;
using Xunit;

namespace Game.Tests
{
    public class TimerTests
    {
        private readonly EG_TimerController timers = new EG_TimerController();
        private readonly List<string> fired = new List<string>();

        /// <summary>
        /// xUnit builds a new instance for each test, so the engine reset and the timer setup run
        /// once per test.
        /// </summary>
        public TimerTests()
        {
            StandInEngine.Reset();
            timers.InitTimerManager(8);
        }

        private void Frames(int count, bool paused = false)
        {
            for (int i = 0; i < count; i++)
            {
                StandInEngine.RunFrame(0.1f);
                timers.UpdateTimers(paused);
            }
        }

        [Fact]
        public void TimerFiresAfterItsTimeWithItsContext()
        {
            timers.StartTimer(0.35f, "a", t => fired.Add((string)t.Context));
            // 3 frames reach 0.3s, short of 0.35s; the fourth frame reaches 0.4s, and the timer
            // fires.
            Frames(3);
            Assert.Empty(fired);
            Frames(1);
            Assert.Equal(new[] { "a" }, fired);
            // Five more frames add nothing, so the timer fires once and is not restarted.
            Frames(5);
            Assert.Single(fired);
        }

        [Fact]
        public void PauseStopsTimersUnlessTheyCannotBePaused()
        {
            timers.StartTimer(0.15f, false, "normal", t => fired.Add((string)t.Context));
            timers.StartTimer(0.15f, true, "unpausable", t => fired.Add((string)t.Context));
            timers.PauseAllTimers(true);
            // Four paused frames (0.4s) pass the 0.15s of both timers, yet only the one started
            // with true fires.
            Frames(4, paused: true);
            Assert.Equal(new[] { "unpausable" }, fired);
            timers.PauseAllTimers(false);
            // The normal timer fires only after the pause is lifted, and after the unpausable one.
            Frames(2);
            Assert.Equal(new[] { "unpausable", "normal" }, fired);
        }

        [Fact]
        public void StoppedTimerNeverFires()
        {
            uint id = timers.StartTimerId(0.2f, "stopped", t => fired.Add((string)t.Context));
            timers.StartTimerId(0.2f, "kept", t => fired.Add((string)t.Context));
            // A zero id fails here, before StopTimerWithID is tried.
            Assert.NotEqual(0u, id);
            timers.StopTimerWithID(id);
            Frames(5);
            Assert.Equal(new[] { "kept" }, fired);
        }
    }
}
