/*
 * Boss fights are played through the pad from a saved game. TestCore.FinishLevelsAndStartAgain
 * gives the menu of a player who has finished earlier levels, and the tests go on into level two
 * or pick Boss Rush. MeetBoss and Fight walk the hero into the boss's trigger, page through the
 * dialog with A and shoot the boss while its health and HUD bar fall. The tests then use RunUntil
 * to wait for the level's flow stage, the saved boss progression and the screens to follow.
 */
using System.IO;
using System.Linq;
using Host;
using UnityEngine;
using welvalin;
using welvalin.welvalin.core;
using welvalin.welvalin.data;
using welvalin.welvalin.game;
using welvalin.welvalin.ui;
using Xunit;
using static Game.Tests.Pad;

namespace Game.Tests
{
    public class BossTests : PlayedTest
    {
        // Where the host's levels put the boss's trigger.
        private static readonly Vector3 BossTrigger = new Vector3(0f, 0f, 2.6f);

        [Fact]
        public void LevelTwosBossFallsToTheHeroAndFinishingTheLastLevelEndsTheGameWithBossRushOpen()
        {
            Click(TestCore.FinishLevelsAndStartAgain(dataPath, 0, 1), "ButtonContinue");
            GameplayController level = pad.PastTheIntro();
            EntityController hero = level.GetCharacters[0];
            // Assert.Single fetches the boss and also checks that the level holds exactly one
            // enemy of the Boss group.
            EntityController boss = Assert.Single(level.GetEnemiesController.GetAllEnemyByType(GameEnums.GroupTypes.Boss));
            Fight(hero, boss);
            Assert.True(RunUntil(() => Stage(level) == GameEnums.GameFlow.EndLevel, 10f));
            // The boss's death brings the count of completed objectives to exactly one.
            Assert.Equal(1u, level.GetGameLogic.GetTotalObjectivesCompleted);
            // The saved progression marks the first boss completed, and that is what leaves its
            // Boss Rush profile unlocked at the end of this test.
            Assert.True(RunUntil(() => FirstBoss().GetIsCompleted, 10f));
            // Finishing this level ends the campaign, so the end-game screen opens first and the
            // menu follows it.
            pad.Finish(level, hero);
            Assert.True(RunUntil(() => Screen<EndGameScreen>().IsOpen, 10f));
            Assert.True(RunUntil(() => Screen<MenuScreen>().IsOpen, 30f));

            // Back in the menu, A on Continue plays the campaign again from its first level.
            Run(1f);
            pad.Press(EG_Gamepad.PC_ButtonA);
            Assert.Equal(1, pad.PastTheIntro().GetCurrentLevelNumber);

            // A fresh start to the menu reads the saved data back, and the saved user is at level
            // one again.
            MenuScreen menu = TestCore.StartToMenu(dataPath);
            Assert.Equal(1, DataDDBB.GetInstance().GetCurrentUserData.GetUser.GetLevel.GetLevelNumber);
            Click(menu, "ButtonBossRush");
            Assert.True(Screen<BossRushSelectionScreen>().IsOpen);
            // The first profile on the selection screen is the boss beaten above, and it is no
            // longer locked.
            Assert.False(Screen<BossRushSelectionScreen>().GetComponentsInChildren<ProfileBossRushUI>()[0].GetLocked);
        }

        [Fact]
        public void ABeatenBossIsPlayedAgainFromTheBossRushMenuAndItsDeathCompletesTheRunsMission()
        {
            // In this save a boss is already beaten, so Boss Rush opens, and A on the selection
            // picks the first boss, as the flowId check below confirms.
            Click(TestCore.FinishLevelsAndStartAgain(dataPath, 0, 2, true), "ButtonBossRush");
            pad.Press(EG_Gamepad.PC_ButtonA);
            // Level() can be null while the boss rush scene loads, so the condition tests it
            // before reading the stage.
            Assert.True(RunUntil(() => Level() != null && Stage(Level()) == GameEnums.GameFlow.PrimaryObjectives, 30f));
            GameplayController level = Level();
            Assert.IsType<BossRushScene>(EG_Core.GetInstance().CurrentScene);
            // The gameplay flow is keyed by the boss's number: flowId, read through Inspector,
            // must match the first boss in the saved progression.
            Assert.Equal(FirstBoss().GetNumber, (int)Inspector.Get(level.GetGameplayFlowController, "flowId"));
            Fight(level.GetCharacters[0], Assert.Single(level.GetEnemiesController.GetAllEnemyByType(GameEnums.GroupTypes.Boss)));
            Assert.True(RunUntil(() => Stage(level) == GameEnums.GameFlow.EndLevel, 10f));
            Assert.Equal(1u, level.GetGameLogic.GetTotalObjectivesCompleted);
        }

        [Fact]
        public void LevelTwosBossKillsTheHeroAndPlayAgainBringsTheBossBackToFightAgain()
        {
            Click(TestCore.FinishLevelsAndStartAgain(dataPath, 0, 1), "ButtonContinue");
            GameplayController level = pad.PastTheIntro();
            EntityController hero = level.GetCharacters[0];
            MeetBoss(hero);
            // Once the boss wakes, the hero walks on towards it, past its trigger, and falls there.
            Run(1f);
            pad.WalkTo(hero, new Vector3(0f, 0f, 5f), 0.3f, 3f);
            Assert.True(RunUntil(() => hero.IGetIsDead, 60f));
            Assert.True(RunUntil(() => EG_Core.GetInstance().GetScreen<PopupScreen>("PopupScreen").IsOpen, 10f));
            Run(0.5f);
            // A on the popup that opens after the death plays the level again, and the level goes
            // through Restart and back to PrimaryObjectives.
            pad.Press(EG_Gamepad.PC_ButtonA);
            Assert.True(RunUntil(() => Stage(level) == GameEnums.GameFlow.Restart, 5f));
            Assert.True(RunUntil(() => Stage(level) == GameEnums.GameFlow.PrimaryObjectives, 10f));

            EntityController boss = Assert.Single(level.GetEnemiesController.GetAllEnemyByType(GameEnums.GroupTypes.Boss));
            // The restart gives the boss its full initial health back, not the health it had when
            // the hero fell.
            Assert.Equal(boss.GetIComponents.OfType<HealthComponent>().Single().GetInitialHealth, Health(boss));
            // Back in the boss's trigger the fight starts again, without the dialog.
            pad.WalkTo(hero, BossTrigger);
            // Taking the hero's health here lets the next wait see the boss's first hit in the
            // restarted fight.
            int health = Health(hero);
            Assert.True(RunUntil(() => Health(hero) < health, 20f));
            Assert.True(pad.ShootAt(hero, boss));
            Assert.True(RunUntil(() => Stage(level) == GameEnums.GameFlow.EndLevel, 10f));
        }

        // The hero walks into the boss's trigger and reads the boss's dialog through.
        private void MeetBoss(EntityController hero)
        {
            pad.WalkTo(hero, BossTrigger);
            Assert.True(RunUntil(() => Screen<DialogsScreen>().IsOpen, 10f));
            // At most five presses, a second apart, page through the dialog. The loop stops early
            // once the screen closes, and the assertion after it fails if five presses were not
            // enough.
            for (int presses = 0; presses < 5 && Screen<DialogsScreen>().IsOpen; presses++)
            {
                Run(1f);
                pad.Press(EG_Gamepad.PC_ButtonA);
            }
            Assert.False(Screen<DialogsScreen>().IsOpen);
        }

        // The hero meets the boss, takes a hit once the boss wakes, and shoots it dead; its health
        // bar falls on the HUD.
        private void Fight(EntityController hero, EntityController boss)
        {
            MeetBoss(hero);
            int health = Health(hero);
            // A drop in the hero's health shows that the boss has woken and attacked.
            Assert.True(RunUntil(() => Health(hero) < health, 20f));
            // Reaches the fill sprite of the first boss bar through private fields: the HUD's
            // bossGameUi, its bossMultipleGameUis array, that entry's characterGameUI and its
            // barSpr.
            UISprite bar = (UISprite)Inspector.Get(Inspector.Get(((BossMultipleGameUI[])Inspector.Get(Inspector.Get(Screen<GameHudScreen>(), "bossGameUi"), "bossMultipleGameUis"))[0], "characterGameUI"), "barSpr");
            Assert.Equal(1f, bar.fillAmount);
            // The first volley stops once the boss is under 200 health and the bar is under 0.7,
            // so the bar is seen falling mid-fight. The second call, with no stop condition, is
            // the one that ends the fight.
            Assert.True(pad.ShootAt(hero, boss, () => Health(boss) < 200 && bar.fillAmount < 0.7f));
            Assert.True(pad.ShootAt(hero, boss));
            Assert.False(hero.IGetIsDead);
        }

        private static int Health(EntityController entity)
        {
            // Single throws unless the entity carries exactly one HealthComponent.
            return entity.GetIComponents.OfType<HealthComponent>().Single().GetHealth;
        }

        private static BossData FirstBoss()
        {
            // This is the first boss in the saved user's progression, and it is the one both the
            // level-two test and the boss rush test check.
            return DataDDBB.GetInstance().GetCurrentUserData.GetUser.GetBossProgression.GetAllBosses()[0];
        }
    }
}
