using System;
using System.IO;
using System.Linq;
using UnityEngine;
using ValriRix;
using welvalin;
using welvalin.welvalin.core;
using welvalin.welvalin.data;
using welvalin.welvalin.ui;
using Xunit;

namespace Game.Tests
{
    public class MenuTests : IDisposable
    {
        private readonly string dataPath = Path.Combine(Path.GetTempPath(), "menu-tests-" + Guid.NewGuid().ToString("N"));
        private readonly MenuScreen menu;

        public MenuTests()
        {
            menu = TestCore.StartToMenu(dataPath);
            Assert.NotNull(menu);
        }

        public void Dispose()
        {
            StandInEngine.Reset();
            Directory.Delete(dataPath, true);
        }

        [Fact]
        public void OptionsSaveTheNewLanguageAndMusicVolumeOnClose()
        {
            LanguageType[] languages = EG_Core.GetInstance().GetLanguagesSupported();
            int language = DataDDBB.GetInstance().GetDataOptions.LanguageId;
            Click(menu, "ButtonOptions");
            OptionsScreen options = Screen<OptionsScreen>("OptionsScreen");
            Assert.True(options.IsOpen);

            // The language row is selected on opening; the music volume is three rows below it.
            Press(EG_Gamepad.PC_DPadRight);
            Press(EG_Gamepad.PC_DPadDown);
            Press(EG_Gamepad.PC_DPadDown);
            Press(EG_Gamepad.PC_DPadDown);
            Press(EG_Gamepad.PC_DPadLeft);
            Press(EG_Gamepad.PC_ButtonB);
            Run(1f);

            GameDataPreferences saved = JsonUtility.FromJson<GameDataPreferences>(SavedGame().preferencesDataJson);
            Assert.Equal(languages[language + 1], saved.globalLanguage);
            Assert.Equal(0.4f, saved.volumeMusic, 3);
            Assert.True(menu.IsOpen);
            Assert.Equal(EG_Core.GetInstance().GetString("Language"), Item(options, "LanguageButton").GetComponentInChildren<UILabel>(true).text);
        }

        [Fact]
        public void ContinueIsHiddenOnAFreshProfileAndShownAfterLevelOne()
        {
            Assert.False(Item(menu, "ButtonContinue").activeSelf);

            MenuScreen next = FinishLevelOneAndStartAgain();

            Assert.True(Item(next, "ButtonContinue").activeSelf);
        }

        [Fact]
        public void BossRushIsRefusedWhileLevelsRemain()
        {
            Click(menu, "ButtonBossRush");

            Assert.False(Screen<BossRushSelectionScreen>("BossRushSelectionScreen").IsOpen);
            Assert.True(menu.IsOpen);
        }

        [Fact]
        public void PlayOnAProfileWithProgressAsksBeforeOverwriting()
        {
            MenuScreen next = FinishLevelOneAndStartAgain();

            Click(next, "ButtonPlay");

            PopupScreen popup = Screen<PopupScreen>("PopupScreen");
            Assert.True(popup.IsOpen);
            Assert.Equal(EG_Core.GetInstance().GetString("OverwriteGameDescription"), popup.GetComponentsInChildren<UILabel>().First(label => label.name == "Description").text);
            Assert.False(Screen<CharacterSelectionScreen>("CharacterSelectionScreen").IsOpen);
            Assert.Equal(2, DataDDBB.GetInstance().GetCurrentUserData.GetUser.GetLevel.GetLevelNumber);
        }

        // What the end of level 1 saves, written to disk as the next loading screen writes it; then
        // the game starts again on that profile.
        private MenuScreen FinishLevelOneAndStartAgain()
        {
            GameLogic logic = new GameLogic(0);
            logic.Init(DataDDBB.GetInstance().GetCurrentUserData.GetUser.GetLevel.GetCurrentLevel);
            logic.UnlockLevel();
            DataDDBB.GetInstance().SaveData(logic);
            Singleton<DataManager>.Instance.Save();
            MenuScreen next = TestCore.StartToMenu(dataPath);
            Assert.NotNull(next);
            return next;
        }

        private static T Screen<T>(string name) where T : EG_ScreenBase
        {
            return EG_Core.GetInstance().GetScreen<T>(name);
        }

        private static GameObject Item(EG_ScreenBase screen, string name)
        {
            return screen.GetComponentsInChildren<EG_NavigationItem>(true).First(item => item.name == name).gameObject;
        }

        // A click on a navigation item's button.
        private static void Click(EG_ScreenBase screen, string item)
        {
            EventDelegate.Execute(Item(screen, item).GetComponent<UIButton>().onClick);
            Run(1f);
        }

        // A press and release of a pad or keyboard button.
        private static void Press(int action)
        {
            Rewired.Player player = Rewired.ReInput.players.GetSystemPlayer();
            player.SetButton(action, true);
            Run(0.1f);
            player.SetButton(action, false);
            Run(0.1f);
        }

        private static ValriRixGameData SavedGame()
        {
            return Singleton<DataManager>.Instance.m_data.GetComponent<ValriRixSaveData>().allData.gameData;
        }

        private static void Run(float seconds)
        {
            Host.Scenes.Run(seconds);
        }
    }
}
