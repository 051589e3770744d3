/*
 * Boot actions are run by LoadSceneBootActions from an action list written inline. Run joins the
 * action objects into an actionsList, registers it as a text asset under the name given to Init,
 * and counts calls of the completion callback in done. Each test builds the core, then moves the
 * clock with TestCore.Frames and checks done or the state an action leaves.
 */
using UnityEngine;
using welvalin;
using welvalin.welvalin.core;
using welvalin.welvalin.util;
using Xunit;

namespace Game.Tests
{
    public class BootActionsTests
    {
        private int done;

        [Fact]
        public void ActionWaitsForItsDependenciesAndDoneFiresOnceAfterAll()
        {
            TestCore.Build();
            Run("{'name':'ActionInitFXController'}", // completes after 0.2 s
                "{'name':'ActionEmpty','dependencies':[{'name':'ActionInitFXController'}]}", // 0.1 s
                "{'name':'ActionAudioPool'}"); // 0.1 s
            // Without the wait, all three would be done by 0.2 s.
            TestCore.Frames(5);
            Assert.Equal(0, done);
            TestCore.Frames(4);
            Assert.Equal(1, done);
            TestCore.Frames(10);
            // Ten more frames leave the count at one, so completion is reported once for the whole
            // list, not once per finished action.
            Assert.Equal(1, done);
        }

        [Fact]
        public void WaitForCompletionHoldsBackTheActionsAfterIt()
        {
            EG_Core core = TestCore.Build();
            AchievementsController achievements = (AchievementsController)Host.Inspector.Get(core, "achievementsController");
            Run("{'name':'ActionEmpty','waitForCompletion':true}",
                "{'name':'ActionInitAchievementsCore'}", // both complete at once when started
                "{'name':'ActionInitAchievements','dependencies':[{'name':'ActionInitAchievementsCore'}]}");
            // Checked right after Init: ActionEmpty's waitForCompletion keeps the achievements
            // actions from starting, so nothing is loaded yet.
            Assert.Null(achievements.GetAchievements);
            TestCore.Frames(4);
            Assert.NotNull(achievements.GetAchievements);
            Assert.Equal(1, done);
        }

        private void Run(params string[] actions)
        {
            // The actions are written with single quotes; the Replace below turns them into the
            // double quotes that JSON needs.
            string json = "{'actionsList':[" + string.Join(",", actions) + "]}";
            StandInEngine.RegisterPrefab("TestList", new TextAsset(json.Replace('\'', '"')));
            new LoadSceneBootActions().Init("TestList", () => done++);
        }
    }
}
