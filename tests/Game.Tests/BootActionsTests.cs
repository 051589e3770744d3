using UnityEngine;
using UnityEngine.SceneManagement;
using welvalin;
using welvalin.core;
using welvalin.welvalin.core;
using Xunit;

namespace Game.Tests
{
    public class BootActionsTests
    {
        private int done;

        [Fact]
        public void CoreBootsThroughActionsBootToPublisherScene()
        {
            EG_Core core = TestCore.Build(boot: true);
            TestCore.Frames(100);
            Assert.True(core.coreLoadingDone);
            Assert.IsType<PublisherScene>(core.CurrentScene);
            Assert.Equal(Constants.PUBLISHER_SCENE, SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void ActionWaitsForItsDependenciesAndDoneFiresOnceAfterAll()
        {
            TestCore.Build();
            Run("{'name':'ActionInitFXController'}", // completes after 0.2 s
                "{'name':'ActionEmpty','dependencies':[{'name':'ActionInitFXController'}]}", // 0.1 s
                "{'name':'ActionAudioPool'}"); // 0.1 s
            Assert.True(Action<ActionAudioPool>().GetIsStarted);
            Assert.False(Action<ActionEmpty>().GetIsStarted);
            TestCore.Frames(3);
            Assert.True(Action<ActionAudioPool>().GetIsCompleted);
            Assert.False(Action<ActionEmpty>().GetIsStarted);
            TestCore.Frames(2);
            Assert.True(Action<ActionEmpty>().GetIsStarted);
            Assert.Equal(0, done);
            TestCore.Frames(4);
            Assert.Equal(1, done);
            TestCore.Frames(10);
            Assert.Equal(1, done);
        }

        [Fact]
        public void WaitForCompletionHoldsBackTheActionsAfterIt()
        {
            TestCore.Build();
            Run("{'name':'ActionEmpty','waitForCompletion':true}",
                "{'name':'ActionInitAchievementsCore'}", // both complete at once when started
                "{'name':'ActionInitAchievements','dependencies':[{'name':'ActionInitAchievementsCore'}]}");
            Assert.False(Action<ActionInitAchievementsCore>().GetIsStarted);
            TestCore.Frames(4);
            Assert.True(Action<ActionInitAchievements>().GetIsCompleted);
            Assert.Equal(1, done);
        }

        private void Run(params string[] actions)
        {
            string json = "{'actionsList':[" + string.Join(",", actions) + "]}";
            StandInEngine.RegisterPrefab("TestList", new TextAsset(json.Replace('\'', '"')));
            new LoadSceneBootActions().Init("TestList", () => done++);
        }

        private static T Action<T>() where T : EG_BootAction
        {
            return Object.FindObjectOfType<T>();
        }
    }
}
