/*
 * Plays the main menu through the pad and through button clicks. Each test begins on a new profile
 * in its own save folder, which the constructor boots up to the menu screen. The tests check that
 * an options change reaches the saved preferences, that Continue and Play react to level progress,
 * that boss rush stays shut, and which hero a reopened selection screen starts. The helpers at the
 * end look up screens by name and navigation items by object name, and read the saved game data
 * held by the data manager.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using ValriRix;
using welvalin;
using welvalin.welvalin.core;
using welvalin.welvalin.data;
using welvalin.welvalin.ui;
using Xunit;
using static Game.Tests.Pad;

namespace Game.Tests
{
    public class MenuTests : PlayedTest
    {
        private readonly MenuScreen menu;

        public MenuTests()
        {
            // The base-class fields dataPath and pad are set before this body runs, so the menu
            // boots on this test's own folder with the pad already connected.
            menu = TestCore.StartToMenu(dataPath);
            Assert.NotNull(menu);
        }

        [Fact]
        public void OptionsSaveTheNewLanguageAndMusicVolumeOnClose()
        {
            LanguageType[] languages = EG_Core.GetInstance().GetLanguagesSupported();
            // This is an index into the supported array; with one DPadRight press the expected
            // saved language is the next entry, languages[language + 1].
            int language = DataDDBB.GetInstance().GetDataOptions.LanguageId;
            Click(menu, "ButtonOptions");
            OptionsScreen options = Screen<OptionsScreen>("OptionsScreen");
            Assert.True(options.IsOpen);

            // The language row is selected on opening; the music volume is three rows below it.
            pad.Press(EG_Gamepad.PC_DPadRight);
            pad.Press(EG_Gamepad.PC_DPadDown);
            pad.Press(EG_Gamepad.PC_DPadDown);
            pad.Press(EG_Gamepad.PC_DPadDown);
            // On the music volume row, one left press is expected to leave the saved volume at
            // 0.4, compared to three decimals.
            pad.Press(EG_Gamepad.PC_DPadLeft);
            // B closes the options screen, and that close writes the preferences read below.
            pad.Press(EG_Gamepad.PC_ButtonB);
            Run(1f);

            // Preferences are stored as a JSON string inside the saved game data, so they are
            // parsed back into GameDataPreferences before comparing.
            GameDataPreferences saved = JsonUtility.FromJson<GameDataPreferences>(SavedGame().preferencesDataJson);
            Assert.Equal(languages[language + 1], saved.globalLanguage);
            Assert.Equal(0.4f, saved.volumeMusic, 3);
            Assert.True(menu.IsOpen);
            // The label must show the "Language" string as looked up now, in the newly chosen
            // language, so it is refreshed on the change.
            Assert.Equal(EG_Core.GetInstance().GetString("Language"), Item(options, "LanguageButton").GetComponentInChildren<UILabel>(true).text);
        }

        [Fact]
        public void ContinueIsHiddenOnAFreshProfileAndShownAfterLevelOne()
        {
            Assert.False(Item(menu, "ButtonContinue").activeSelf);

            // Returns a fresh menu screen on the same save folder, now with progress past level
            // one.
            MenuScreen next = TestCore.FinishLevelsAndStartAgain(dataPath, 0, 1);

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
            MenuScreen next = TestCore.FinishLevelsAndStartAgain(dataPath, 0, 1);

            Click(next, "ButtonPlay");

            PopupScreen popup = Screen<PopupScreen>("PopupScreen");
            Assert.True(popup.IsOpen);
            Assert.Equal(EG_Core.GetInstance().GetString("OverwriteGameDescription"), popup.GetComponentsInChildren<UILabel>().First(label => label.name == "Description").text);
            Assert.False(Screen<CharacterSelectionScreen>("CharacterSelectionScreen").IsOpen);
            // The level number is still 2 after level one, so nothing is reset while the popup
            // waits for an answer.
            Assert.Equal(2, DataDDBB.GetInstance().GetCurrentUserData.GetUser.GetLevel.GetLevelNumber);
        }

        [Fact]
        public void ReopenedHeroSelectionStartsTheFirstHeroItShows()
        {
            // A on the menu's first selected item opens hero selection.
            pad.Press(EG_Gamepad.PC_ButtonA);
            Run(1f);
            Assert.True(Screen<CharacterSelectionScreen>("CharacterSelectionScreen").IsOpen);
            pad.Press(EG_Gamepad.PC_DPadRight);
            pad.Press(EG_Gamepad.PC_ButtonB);
            Run(1f);
            Assert.True(menu.IsOpen);

            // Reopening selection and pressing A at once picks whatever hero the screen shows
            // first, not the one scrolled to earlier.
            pad.Press(EG_Gamepad.PC_ButtonA);
            Run(1f);
            pad.Press(EG_Gamepad.PC_ButtonA);
            Run(1f);

            // The first entry of the Players group in the character data is the hero the screen is
            // expected to start on.
            EntityData first = DataDDBB.GetInstance().GetCharactersData.First(hero => hero.GetGroupType == GameEnums.GroupTypes.Players);
            Assert.Equal(first.GetClassName, DataDDBB.GetInstance().GetCurrentUserData.GetUser.GetCharacterId);
        }

        private static T Screen<T>(string name) where T : EG_ScreenBase
        {
            return EG_Core.GetInstance().GetScreen<T>(name);
        }

        private static GameObject Item(EG_ScreenBase screen, string name)
        {
            // Passing true includes inactive children, which the Continue check needs because that
            // button is hidden; First throws if no item has the name.
            return screen.GetComponentsInChildren<EG_NavigationItem>(true).First(item => item.name == name).gameObject;
        }

        private static ValriRixGameData SavedGame()
        {
            return Singleton<DataManager>.Instance.m_data.GetComponent<ValriRixSaveData>().allData.gameData;
        }
    }
}
