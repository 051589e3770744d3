using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Host;
using UnityEngine;
using ValriRix;
using welvalin;
using welvalin.welvalin.data;
using Xunit;

namespace Game.Tests
{
    public class SaveTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
        private readonly int version = Constants.DataVersionId;

        public void Dispose()
        {
            Constants.DataVersionId = version;
            CoreConstants.globalLanguageSelected = LanguageType.ENGLISH;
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
            Assert.True(user.GetStoreData.GetWeaponsState[1].Locked);
            ChangeAndSave(data);

            data = StartAndLoadUser();
            user = data.GetCurrentUserData.GetUser;
            Assert.False(data.GetDataOptions.MusicEnabled);
            Assert.Equal(0.3f, data.GetDataOptions.Volume);
            Assert.Equal("Lädt...", Constants.NakedStrings.LoadingText.GetString());
            Assert.Equal(250, user.GetCoins);
            Assert.False(user.GetStoreData.GetWeaponsState[1].Locked);
            Assert.Equal("Character1", user.GetCharacterId);
        }

        [Fact]
        public void PreferencesOfAnotherDataVersionAreReplacedByDefaults()
        {
            ChangeAndSave(StartAndLoadUser());
            Constants.DataVersionId = version + 1;

            DataDDBB data = StartAndLoadUser();
            Assert.True(data.GetDataOptions.MusicEnabled);
            Assert.Equal(0.8f, data.GetDataOptions.Volume);
            Assert.Equal(250, data.GetCurrentUserData.GetUser.GetCoins);
        }

        // A start of the program up to PublisherScene's sign-in: core, boot data, then the user load.
        private DataDDBB StartAndLoadUser()
        {
            EG_Core core = TestCore.Build();
            // DataManager reads the save once per process; a new start of the program reads it again.
            typeof(DataManager).GetField("saveDataLoaded", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
            LogoScene.RegisterPrefabs();
            Directory.CreateDirectory(folder);
            StandInEngine.PersistentDataPath = folder;
            TestCore.Frames(1);

            DataDDBB data = DataDDBB.GetInstance();
            data.BaseInit();
            bool loaded = false;
            core.InitUser(0, "0_UID", "User");
            core.InitSave();
            data.LoadSavedPreferences(0, () => loaded = true);
            for (int i = 0; i < 100 && !loaded; i++)
            {
                TestCore.Frames(1);
            }
            Assert.True(loaded);
            return data;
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
            GameLogic logic = new GameLogic(250);
            logic.Init(user.GetLevel.GetCurrentLevel);
            data.SaveData(logic);

            EG_Core.GetInstance().SetLoadingScreen(InspectorStorage.GetInstance().GetFirstLoadingScreen);
            EG_Core.GetInstance().FadeOutLoadingScreen();
            Assert.True(File.Exists(Path.Combine(folder, "gamedata.dat")));
        }
    }
}
