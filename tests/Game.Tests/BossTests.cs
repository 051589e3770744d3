using System;
using System.IO;
using System.Linq;
using Host;
using UnityEngine;
using ValriRix;
using welvalin;
using welvalin.welvalin.core;
using welvalin.welvalin.data;
using welvalin.welvalin.game;
using welvalin.welvalin.ui;
using Xunit;
using static Game.Tests.Pad;

namespace Game.Tests
{
    public class BossTests : IDisposable
    {
        // Where the host's levels put the spawner, the end point and the boss's trigger.
        private static readonly Vector3 Spawner = new Vector3(0f, 0f, 3.2f);
        private static readonly Vector3 EndPoint = new Vector3(0f, 0f, 1f);
        private static readonly Vector3 BossTrigger = new Vector3(0f, 0f, 2.6f);

        private readonly string dataPath = Path.Combine(Path.GetTempPath(), "boss-tests-" + Guid.NewGuid().ToString("N"));
        private readonly Pad pad = new Pad();

        public void Dispose()
        {
            StandInEngine.Reset();
            Rewired.ReInput.Reset();
            Directory.Delete(dataPath, true);
        }

        [Fact]
        public void LevelTwosBossFallsToTheHeroAndFinishingTheLastLevelEndsTheGameWithBossRushOpen()
        {
            Click(TestCore.StartToMenu(dataPath), "ButtonPlay");
            pad.Press(EG_Gamepad.PC_ButtonA);
            GameplayController level = PastTheIntro();
            EntityController hero = level.GetCharacters[0];
            pad.WalkTo(hero, Spawner);
            Run(1f);
            EntityController enemy = UnityEngine.Object.FindObjectsOfType<EntityController>().Single(entity => entity != hero && entity.gameObject.activeInHierarchy);
            Assert.True(ShootAt(hero, enemy));
            Finish(level, hero);

            level = PastTheIntro();
            hero = level.GetCharacters[0];
            EntityController boss = Assert.Single(level.GetEnemiesController.GetAllEnemyByType(GameEnums.GroupTypes.Boss));
            Fight(hero, boss);
            Assert.True(RunUntil(() => Stage(level) == GameEnums.GameFlow.EndLevel, 10f));
            Assert.Equal(1u, level.GetGameLogic.GetTotalObjectivesCompleted);
            Assert.True(RunUntil(() => FirstBoss().GetIsCompleted, 10f));
            Finish(level, hero);
            Assert.True(RunUntil(() => Screen<EndGameScreen>().IsOpen, 10f));
            Assert.True(RunUntil(() => Screen<MenuScreen>().IsOpen, 30f));

            MenuScreen menu = TestCore.StartToMenu(dataPath);
            Assert.Equal(1, DataDDBB.GetInstance().GetCurrentUserData.GetUser.GetLevel.GetLevelNumber);
            Click(menu, "ButtonBossRush");
            Assert.True(Screen<BossRushSelectionScreen>().IsOpen);
            Assert.False(Screen<BossRushSelectionScreen>().GetComponentsInChildren<ProfileBossRushUI>()[0].GetLocked);
        }

        [Fact]
        public void ABeatenBossIsPlayedAgainFromTheBossRushMenuAndItsDeathCompletesTheRunsMission()
        {
            TestCore.StartToMenu(dataPath);
            // What the ends of the two levels and the boss fight save, written as a loading screen writes it.
            UserProfile user = DataDDBB.GetInstance().GetCurrentUserData.GetUser;
            user.GetBossProgression.Unlock(FirstBoss().GetNumber);
            for (int i = 0; i < 2; i++)
            {
                GameLogic logic = new GameLogic(0);
                logic.Init(user.GetLevel.GetCurrentLevel);
                logic.UnlockLevel();
                DataDDBB.GetInstance().SaveData(logic);
            }
            Singleton<DataManager>.Instance.Save();

            Click(TestCore.StartToMenu(dataPath), "ButtonBossRush");
            pad.Press(EG_Gamepad.PC_ButtonA);
            Assert.True(RunUntil(() => Level() != null && Stage(Level()) == GameEnums.GameFlow.PrimaryObjectives, 30f));
            GameplayController level = Level();
            Assert.IsType<BossRushScene>(EG_Core.GetInstance().CurrentScene);
            Assert.Equal(FirstBoss().GetNumber, (int)Inspector.Get(level.GetGameplayFlowController, "flowId"));
            Fight(level.GetCharacters[0], Assert.Single(level.GetEnemiesController.GetAllEnemyByType(GameEnums.GroupTypes.Boss)));
            Assert.True(RunUntil(() => Stage(level) == GameEnums.GameFlow.EndLevel, 10f));
            Assert.Equal(1u, level.GetGameLogic.GetTotalObjectivesCompleted);
        }

        // The level loads with the hero's walk-in and intro; A takes the intro away.
        private GameplayController PastTheIntro()
        {
            Assert.True(RunUntil(() => Screen<IntroCharactersScreen>().IsOpen, 30f));
            Run(1f);
            pad.Press(EG_Gamepad.PC_ButtonA);
            Run(1f);
            return Level();
        }

        // The hero walks into the boss's trigger, reads the boss's dialog through, takes a hit once
        // the boss wakes, and shoots it dead; its health bar falls on the HUD.
        private void Fight(EntityController hero, EntityController boss)
        {
            pad.WalkTo(hero, BossTrigger);
            Assert.True(RunUntil(() => Screen<DialogsScreen>().IsOpen, 10f));
            for (int presses = 0; presses < 5 && Screen<DialogsScreen>().IsOpen; presses++)
            {
                Run(1f);
                pad.Press(EG_Gamepad.PC_ButtonA);
            }
            Assert.False(Screen<DialogsScreen>().IsOpen);
            int health = Health(hero);
            Assert.True(RunUntil(() => Health(hero) < health, 20f));
            UISprite bar = (UISprite)Inspector.Get(Inspector.Get(((BossMultipleGameUI[])Inspector.Get(Inspector.Get(Screen<GameHudScreen>(), "bossGameUi"), "bossMultipleGameUis"))[0], "characterGameUI"), "barSpr");
            Assert.Equal(1f, bar.fillAmount);
            Assert.True(ShootAt(hero, boss, () => Health(boss) < 200 && bar.fillAmount < 0.7f));
            Assert.True(ShootAt(hero, boss));
            Assert.False(hero.IGetIsDead);
        }

        // The right stick aims at the target and R2 fires until it is dead (or the condition holds).
        private bool ShootAt(EntityController hero, EntityController target, Func<bool> until = null)
        {
            bool done = RunUntil(() =>
            {
                Vector3 aim = (target.transform.position - hero.transform.position).normalized;
                pad.Hold(EG_Gamepad.PC_RAxisX, aim.x);
                pad.Hold(EG_Gamepad.PC_RAxisY, aim.z);
                pad.Hold(EG_Gamepad.PC_R2, 1f);
                return until == null ? target.IGetIsDead : until();
            }, 20f);
            pad.Hold(EG_Gamepad.PC_R2, 0f);
            Run(0.2f);
            return done;
        }

        // Once the objectives are done, the hero walks onto the end point; A closes the finish screen.
        private void Finish(GameplayController level, EntityController hero)
        {
            Assert.True(RunUntil(() => Stage(level) == GameEnums.GameFlow.EndLevel, 10f));
            pad.WalkTo(hero, EndPoint);
            Assert.True(RunUntil(() => Screen<FinishLevelScreen>().IsOpen, 5f));
            Run(1f);
            pad.Press(EG_Gamepad.PC_ButtonA);
            pad.Press(EG_Gamepad.PC_ButtonA);
        }

        private static int Health(EntityController entity)
        {
            return entity.GetIComponents.OfType<HealthComponent>().Single().GetHealth;
        }

        private static BossData FirstBoss()
        {
            return DataDDBB.GetInstance().GetCurrentUserData.GetUser.GetBossProgression.GetAllBosses()[0];
        }
    }
}
