using System.IO;
using Host;
using Rewired;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using ValriRix;
using welvalin;
using Xunit;

namespace Game.Tests
{
    public class StartTests
    {
        private static string NewSaveFolder()
        {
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
            SceneManager.sceneLoaded += (scene, mode) =>
            {
                if (scene.name == "Core")
                {
                    dataReadyAtCore = Singleton<DataManager>.Instance.IsInitialized();
                }
            };
            Scenes.Run(12f);
            Assert.True(dataReadyAtCore);
            Assert.True(Object.FindObjectOfType<EG_Core>().coreLoadingDone);
        }

        [Fact]
        public void NewsletterRefusesAMalformedAddress()
        {
            StandInEngine.Reset();
            ReInput.Reset();
            GameObject popup = Scenes.NewObject("NewsletterPopup", typeof(NewsletterScript), typeof(EventSystem), typeof(Animator));
            InputField input = Scenes.NewChild(popup, "NewsletterInput", typeof(InputField)).GetComponent<InputField>();
            NewsletterScript newsletter = popup.GetComponent<NewsletterScript>();
            Inspector.Set(newsletter, "eventSystem", popup.GetComponent<EventSystem>());
            Inspector.Set(newsletter, "newsletterInput", input);
            Inspector.Set(newsletter, "animator", popup.GetComponent<Animator>());
            popup.SetActive(true);

            newsletter.OpenNewsletterPopup();
            input.text = "player@example";
            ReInput.players.GetSystemPlayer().SetButton("JM_SubmitPopup", true);
            Scenes.Run(2 * Scenes.FrameTime);

            Assert.False(Singleton<JSManager>.Instance.emailSubmitted);
            Assert.True(newsletter.PopupActive);
            Assert.Same(input.gameObject, popup.GetComponent<EventSystem>().currentSelectedGameObject);
        }
    }
}
