/*
 * Checks that a profile and its preferences survive a new start of the program within one test
 * process. Each test starts to the main menu on its own temporary save folder, changes the
 * options, buys a weapon and saves a level result with 250 coins. A loading screen is then faded
 * out so the save file is written, the program is started again, and the test checks what was
 * loaded. Dispose puts back the data version and the language, which the tests change, and deletes
 * the folder.
 */
using System;
using System.IO;
using System.Linq;
using welvalin;
using welvalin.welvalin.data;
using Xunit;

namespace Game.Tests
{
    public class SaveTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own folder; "N" formats
        /// the Guid as 32 hex digits with no hyphens.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Read before any test changes the static, so Dispose can restore it for the tests that
        /// follow.
        /// </summary>
        private readonly int version = Constants.DataVersionId;

        public void Dispose()
        {
            Constants.DataVersionId = version;
            CoreConstants.globalLanguageSelected = LanguageType.ENGLISH;
            // Directory.Delete throws on a missing folder, so the check covers a test that failed
            // before anything was written.
            if (Directory.Exists(folder))
            {
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void FirstRunCreatesAProfileAndTheNextRunLoadsItAndThePreferencesFromTheFile()
        {
            DataDDBB data = StartAndLoadUser();
            UserProfile user = data.GetCurrentUserData.GetUser;
            Assert.Equal("Character1", user.GetCharacterId);
            Assert.Equal(1, user.GetLevel.GetLevelNumber);
            Assert.Equal(new[] { "MachineGun", "Plasma", "Shotgun", "HeavyPlasma" }, user.GetStoreData.GetWeaponsState.Select(w => w.Name));
            // Index 1 is "Plasma" in the order asserted above; it starts locked, and the purchase
            // in ChangeAndSave unlocks it.
            Assert.True(user.GetStoreData.GetWeaponsState[1].Locked);
            ChangeAndSave(data);

            data = StartAndLoadUser();
            user = data.GetCurrentUserData.GetUser;
            Assert.False(data.GetDataOptions.MusicEnabled);
            Assert.Equal(0.3f, data.GetDataOptions.Volume);
            // The German text shows that the saved DEUTSCH choice was applied again on load.
            Assert.Equal("Lädt...", Constants.NakedStrings.LoadingText.GetString());
            // 250 comes from the GameLogic built with 250 in ChangeAndSave.
            Assert.Equal(250, user.GetCoins);
            Assert.False(user.GetStoreData.GetWeaponsState[1].Locked);
            Assert.Equal("Character1", user.GetCharacterId);
        }

        [Fact]
        public void PreferencesOfAnotherDataVersionAreReplacedByDefaults()
        {
            ChangeAndSave(StartAndLoadUser());
            // The saved preferences now carry an older version than the current one. The options
            // fall back to their defaults, while the profile's 250 coins are still loaded.
            Constants.DataVersionId = version + 1;

            DataDDBB data = StartAndLoadUser();
            Assert.True(data.GetDataOptions.MusicEnabled);
            Assert.Equal(0.8f, data.GetDataOptions.Volume);
            Assert.Equal(250, data.GetCurrentUserData.GetUser.GetCoins);
        }

        // A start of the program up to the main menu: the publisher scene signs the user in and
        // loads the profile and the preferences from the save folder.
        private DataDDBB StartAndLoadUser()
        {
            Assert.NotNull(TestCore.StartToMenu(folder));
            return DataDDBB.GetInstance();
        }

        // The options screen and the weapon store change and save; the next loading screen writes the file.
        private void ChangeAndSave(DataDDBB data)
        {
            data.GetDataOptions.MusicEnabled = false;
            data.GetDataOptions.Volume = 0.3f;
            data.GetDataOptions.GlobalLanguage = LanguageType.DEUTSCH;
            data.SavePreferences();
            UserProfile user = data.GetCurrentUserData.GetUser;
            user.GetStoreData.Purchase("Plasma");
            // The level result reaches the profile through SaveData, which takes it from this
            // logic after Init sets the profile's current level.
            GameLogic logic = new GameLogic(250);
            logic.Init(user.GetLevel.GetCurrentLevel);
            data.SaveData(logic);

            EG_Core.GetInstance().SetLoadingScreen(InspectorStorage.GetInstance().GetFirstLoadingScreen);
            EG_Core.GetInstance().FadeOutLoadingScreen();
            Assert.True(File.Exists(Path.Combine(folder, "gamedata.dat")));
        }
    }
}
