/*
 * Checks the boot order on a fresh save folder: the Core scene must wait until DataManager is
 * initialised. Each test clears the statics of an earlier run, starts the scenes and runs 12
 * seconds of frames. It then checks which scene is active and whether EG_Core exists and finished
 * loading.
 */
using System.IO;
using Host;
using UnityEngine;
using UnityEngine.SceneManagement;
using ValriRix;
using welvalin;
using Xunit;

namespace Game.Tests
{
    public class StartTests
    {
        private static string NewSaveFolder()
        {
            // A random name under a shared temp directory gives each test an empty save folder.
            string folder = Path.Combine(Path.GetTempPath(), "game-tests", Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            return folder;
        }

        [Fact]
        public void CoreBootWaitsUntilTheSaveDataIsReady()
        {
            TestCore.ForgetLastRun();
            Scenes.Start(NewSaveFolder());
            // Without its save container DataManager never initialises, so the logo scene must hold.
            StandInEngine.RegisterPrefab("SaveDataDefinition", null);
            Scenes.Run(12f);
            Assert.Equal("ValriRixLogoScene", SceneManager.GetActiveScene().name);
            Assert.Null(Object.FindObjectOfType<EG_Core>());
        }

        [Fact]
        public void CoreBootStartsAfterTheSaveDataIsReady()
        {
            TestCore.ForgetLastRun();
            Scenes.Start(NewSaveFolder());
            bool dataReadyAtCore = false;
            // The handler records readiness at the moment Core loads, not at the end of the run.
            SceneManager.sceneLoaded += (scene, mode) =>
            {
                if (scene.name == "Core")
                {
                    dataReadyAtCore = Singleton<DataManager>.Instance.IsInitialized();
                }
            };
            Scenes.Run(12f);
            Assert.True(dataReadyAtCore);
            // This would throw on null if Core never loaded an EG_Core.
            Assert.True(Object.FindObjectOfType<EG_Core>().coreLoadingDone);
        }
    }
}
