// The host's core scene for tests: EG_Core with its serialized parts, held back from booting unless asked; and new starts of the program in one test process.
using System;
using System.Reflection;
using Host;
using UnityEngine;
using ValriRix;
using welvalin;
using welvalin.welvalin.data;
using welvalin.welvalin.util;
using Xunit;

namespace Game.Tests
{
    internal static class TestCore
    {
        public static EG_Core Build(bool boot = false)
        {
            StandInEngine.Reset();
            Rewired.ReInput.Reset();
            ForgetLastRun();
            CoreScene.Build();
            EG_Core core = EG_Core.GetInstance();
            Inspector.Set(core, "startInCoreScene", boot);
            return core;
        }

        // What the ends of the first levels (and of the first boss's fight) save, with the given
        // coins (and the ammo slots found there), written to disk as the next loading screen writes
        // it; then the game starts again on that profile.
        public static MenuScreen FinishLevelsAndStartAgain(string persistentDataPath, int coins, int levels, bool firstBossBeaten = false, int slotsFound = 0)
        {
            Assert.NotNull(StartToMenu(persistentDataPath));
            UserProfile user = DataDDBB.GetInstance().GetCurrentUserData.GetUser;
            for (int slot = 0; slot < slotsFound; slot++)
            {
                user.UnlockSlot();
            }
            if (firstBossBeaten)
            {
                user.GetBossProgression.Unlock(user.GetBossProgression.GetAllBosses()[0].GetNumber);
            }
            for (int i = 0; i < levels; i++)
            {
                GameLogic logic = new GameLogic(coins);
                logic.Init(user.GetLevel.GetCurrentLevel);
                logic.UnlockLevel();
                DataDDBB.GetInstance().SaveData(logic);
            }
            Singleton<DataManager>.Instance.Save();
            MenuScreen menu = StartToMenu(persistentDataPath);
            Assert.NotNull(menu);
            return menu;
        }

        // The program started from its first scene up to the main menu, as a new start of it.
        public static MenuScreen StartToMenu(string persistentDataPath)
        {
            ForgetLastRun();
            return MenuScene.StartToMenu(persistentDataPath);
        }

        // A start after another one in the same process begins as a new player would: the statics the
        // game keeps across scenes (message observers, the loaded-save flag, the intro flag, the language) start over.
        public static void ForgetLastRun()
        {
            foreach (Type type in typeof(EG_Message).Assembly.GetTypes())
            {
                if (typeof(EG_Message).IsAssignableFrom(type) && !type.IsAbstract && !type.IsGenericType)
                {
                    typeof(EG_MessagesController<>).MakeGenericType(type).GetMethod("ClearMessageTable", Type.EmptyTypes).Invoke(null, null);
                }
                // A quit in the last run leaves each singleton type refusing new instances.
                Type singleton = type.BaseType;
                if (singleton != null && singleton.IsGenericType && !singleton.ContainsGenericParameters
                    && (singleton.GetGenericTypeDefinition() == typeof(EG_Singleton<>) || singleton.GetGenericTypeDefinition() == typeof(Singleton<>)))
                {
                    singleton.GetField("isAppClosing", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, false);
                }
            }
            typeof(DataManager).GetField("saveDataLoaded", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, false);
            Constants.IntroGameWasPlayed = false;
            CoreConstants.globalLanguageSelected = LanguageType.ENGLISH;
        }

        public static void Frames(int count, float deltaTime = 0.05f)
        {
            for (int i = 0; i < count; i++)
            {
                StandInEngine.RunFrame(deltaTime);
            }
        }
    }
}
