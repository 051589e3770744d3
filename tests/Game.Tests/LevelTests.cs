/*
 * End-to-end tests that start the game from dataPath, press buttons on a virtual gamepad (pad) and
 * the menu screens, and advance frames with Run and RunUntil. Each test reaches level one, either
 * through the menu or through a pad helper, and then checks the flow stage, the HUD, the hero's
 * health, the enemy count and the saved profile. The private helpers read inner fields by name
 * through Inspector.Get and hand plain values to the assertions.
 */
using System.Collections;
using System.IO;
using System.Linq;
using Host;
using UnityEngine;
using UnityEngine.SceneManagement;
using welvalin;
using welvalin.welvalin.core;
using welvalin.welvalin.data;
using welvalin.welvalin.game;
using welvalin.welvalin.ui;
using Xunit;
using static Game.Tests.Pad;

namespace Game.Tests
{
    /// <summary>
    /// The pad and dataPath come from PlayedTest, and every Fact drives its own run from the start
    /// of the game.
    /// </summary>
    public class LevelTests : PlayedTest
    {
        // The credits of level 1's kill-all mission and of its finish (Data/Flows/Level1.json).
        private const int MissionCredits = 50;
        /// <summary>
        /// Finishing level one with its mission done should leave 100 + 50 = 150 coins in the saved
        /// profile.
        /// </summary>
        private const int LevelOneCredits = 100;

        [Fact]
        public void ChoosingAHeroLoadsLevelOneAndItsFlowReachesTheIntroWithTheHeroInTheLevel()
        {
            // The menu path presses Play, picks the second character panel and confirms with A.
            MenuScreen menu = TestCore.StartToMenu(dataPath);
            Click(menu, "ButtonPlay");
            Click(Screen<CharacterSelectionScreen>(), "CharacterPanel2Button");
            pad.Press(EG_Gamepad.PC_ButtonA);

            // The intro screen opening marks the end of the scene load, and the 20 seconds give
            // that load room.
            Assert.True(RunUntil(() => Screen<IntroCharactersScreen>().IsOpen, 20f));
            GameplayController level = Level();
            Assert.Equal("Level1", SceneManager.GetActiveScene().name);
            Assert.Equal(GameEnums.GameFlow.Intro, Stage(level));
            Assert.Equal("Character2", DataDDBB.GetInstance().GetCurrentUserData.GetUser.GetCharacterId);
            EntityController hero = Assert.Single(level.GetCharacters);
            Assert.Equal("Character2", hero.GetData.GetClassName);
            Assert.True(hero.gameObject.activeInHierarchy);
            // The hero stands beyond the spawn point along z, so it has moved after spawning.
            Assert.True(hero.transform.position.z > level.GetSpawnPointGO.transform.position.z);
        }

        [Fact]
        public void TheFlowRunsTheIntroStepsInOrderThenChangesToThePrimaryObjectives()
        {
            GameplayController level = pad.PlayLevelOne(dataPath);
            // No missions are listed until the intro is left.
            Assert.Empty(Missions());

            pad.Press(EG_Gamepad.PC_ButtonA);
            Run(1f);

            Assert.False(Screen<IntroCharactersScreen>().IsOpen);
            Assert.Equal(GameEnums.GameFlow.PrimaryObjectives, Stage(level));
            // The order matters: the kill-all mission comes before the pickup mission, as read
            // from the active HUD items.
            Assert.Equal(new[] { EG_Core.GetInstance().GetString("MissionKillAllEnemies"), EG_Core.GetInstance().GetString("MissionPickupItem") }, Missions());
        }

        [Fact]
        public void TheHeroMeetsTheSpawnersEnemyShootsItDeadAndTheEndPointLeadsToLevelTwoSaved()
        {
            GameplayController level = pad.PlayLevelOnePastTheIntro(dataPath);
            EntityController hero = level.GetCharacters[0];
            HealthComponent health = hero.GetIComponents.OfType<HealthComponent>().Single();
            Vector3 start = hero.transform.position;
            pad.Hold(EG_Gamepad.PC_LAxisX, 1f);
            Run(1f);
            pad.Hold(EG_Gamepad.PC_LAxisX, 0f);
            // One second of full stick should cover between 3 and 7 units, a range that allows for
            // acceleration and frame timing.
            Assert.InRange(Vector3.Distance(start, hero.transform.position), 3f, 7f);

            EntityController enemy = MeetEnemy(level);
            // The enemy's shots must lower the hero's health before the hero fires back.
            Assert.True(RunUntil(() => health.GetHealth < health.GetInitialHealth, 10f));
            // The health bar over the hero follows the hits.
            UISprite bar = (UISprite)Inspector.Get(Inspector.Get(Inspector.Get(hero.GetCharacterVisuals, "hudViewUI"), "characterGameUI"), "barSpr");
            Assert.True(bar.enabled);
            // The fill must match the health ratio to two decimals, so 60 of 100 health gives
            // 0.60.
            Assert.Equal((float)health.GetHealth / health.GetInitialHealth, bar.fillAmount, 2);
            Assert.True(pad.ShootAt(hero, enemy));
            // Where the walk-in stopped, the end point is still ahead: only stepping onto it ends
            // the level.
            pad.WalkTo(hero, start);
            // The stage must reach EndLevel and still be there a second later.
            Assert.True(RunUntil(() => Stage(level) == GameEnums.GameFlow.EndLevel, 10f));
            Run(1f);
            Assert.Equal(GameEnums.GameFlow.EndLevel, Stage(level));
            pad.Finish(level, hero);
            // Exactly one enemy died, the one from the spawner.
            Assert.Equal(1u, level.GetGameLogic.GetTotalEnemiesDead);
            // The next level loads; its loading screen writes the save, which the game started
            // again reads.
            Assert.True(RunUntil(() => SceneManager.GetActiveScene().name == "Level2" && Screen<GameHudScreen>().IsOpen, 20f));
            // The profile read below comes from the restarted game, not from the running level.
            Assert.NotNull(TestCore.StartToMenu(dataPath));
            UserProfile user = DataDDBB.GetInstance().GetCurrentUserData.GetUser;
            Assert.Equal(2, user.GetLevel.GetLevelNumber);
            // 100 + 50 = 150.
            Assert.Equal(LevelOneCredits + MissionCredits, user.GetCoins);
        }

        [Fact]
        public void TheHeroShotDeadByTheEnemyLeadsToGameOverAndPlayAgainRestartsTheLevel()
        {
            GameplayController level = pad.PlayLevelOnePastTheIntro(dataPath);
            EntityController hero = level.GetCharacters[0];
            MeetEnemy(level);
            // The hero dies firing: the game over waits for the death animation (a second), not
            // for the end of the shot animation that was still running.
            pad.Hold(EG_Gamepad.PC_R2, 1f);
            Assert.True(RunUntil(() => hero.IGetIsDead, 60f));
            pad.Hold(EG_Gamepad.PC_R2, 0f);
            Assert.False(hero.IsAlive);
            // For the first second after death the stage must not yet be Gameover.
            Assert.False(RunUntil(() => Stage(level) == GameEnums.GameFlow.Gameover, 1f));
            PopupScreen popup = EG_Core.GetInstance().GetScreen<PopupScreen>("PopupScreen");
            Assert.True(RunUntil(() => popup.IsOpen, 10f));
            Assert.Equal(GameEnums.GameFlow.Gameover, Stage(level));
            Assert.Equal(EG_Core.GetInstance().GetString(Constants.NakedStrings.PlayAgain), Label(popup, "Description"));

            Run(0.5f);
            pad.Press(EG_Gamepad.PC_ButtonA);
            // After A, the flow passes through Restart and lands on PrimaryObjectives with no
            // further press.
            Assert.True(RunUntil(() => Stage(level) == GameEnums.GameFlow.Restart, 5f));
            Assert.True(RunUntil(() => Stage(level) == GameEnums.GameFlow.PrimaryObjectives, 10f));
            HealthComponent health = hero.GetIComponents.OfType<HealthComponent>().Single();
            // A restart gives the hero back full health.
            Assert.Equal(health.GetInitialHealth, health.GetHealth);
            Assert.Equal(new[] { EG_Core.GetInstance().GetString("MissionKillAllEnemies"), EG_Core.GetInstance().GetString("MissionPickupItem") }, Missions());
        }

        [Fact]
        public void PauseStopsTheGameTimeAndContinueResumesIt()
        {
            GameplayController level = pad.PlayLevelOnePastTheIntro(dataPath);

            pad.Press(EG_Gamepad.PC_Start);
            // The clock is read right after Start is pressed, and it must not move while paused.
            uint paused = GameTime(level);
            Run(2f);
            Assert.True(Screen<PauseGameScreen>().IsOpen);
            Assert.Equal(paused, GameTime(level));

            pad.Press(EG_Gamepad.PC_ButtonA);
            Run(2f);
            Assert.False(Screen<PauseGameScreen>().IsOpen);
            // Once play resumes, the clock counts past the paused value.
            Assert.True(GameTime(level) > paused);
        }

        // The hero meets the spawner's enemy and walks back out of it.
        private EntityController MeetEnemy(GameplayController level)
        {
            // Walking back to the starting spot lets the callers' next moves begin where the
            // walk-in stopped.
            EntityController hero = level.GetCharacters[0];
            Vector3 start = hero.transform.position;
            EntityController enemy = pad.MeetEnemy(hero);
            pad.WalkTo(hero, start);
            return enemy;
        }

        private static string Label(EG_ScreenBase screen, string name)
        {
            // First throws when no child label has that name.
            return screen.GetComponentsInChildren<UILabel>().First(label => label.name == name).text;
        }

        // The units of game time that the level's clock has counted.
        private static uint GameTime(GameplayController level)
        {
            // The cast to uint only succeeds when unitsPassed holds a boxed uint.
            return (uint)Inspector.Get(Inspector.Get(level, "gameTimeController"), "unitsPassed");
        }

        // The texts of the missions listed on the HUD.
        private static string[] Missions()
        {
            // Inactive items are fetched and then filtered by activeSelf, so hidden items are
            // dropped, and an empty array means that no mission is shown.
            return Screen<GameHudScreen>().GetComponentsInChildren<MissionItemUI>(true).Where(mission => mission.gameObject.activeSelf)
                .Select(mission => ((UILabel)Inspector.Get(mission, "textLbl")).text).ToArray();
        }
    }
}
