using System;
using System.Collections;
using System.IO;
using System.Linq;
using Host;
using UnityEngine;
using UnityEngine.SceneManagement;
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
    public class LevelTests : IDisposable
    {
        // A bullet of a heavy bot (Data/Ammo/Bullets.json); the credits of level 1's kill-all
        // mission and of its finish (Data/Flows/Level1.json).
        private const int MissionCredits = 50;
        private const int LevelOneCredits = 100;
        // Store prices (Data/Weapons, Data/Ammo/Store.json).
        private const int PlasmaCost = 300;
        private const int PlasmaUpdateCost = 150;
        private const int ExplosiveCost = 120;

        private readonly string dataPath = Path.Combine(Path.GetTempPath(), "level-tests-" + Guid.NewGuid().ToString("N"));
        // The player plays with a pad.
        private readonly Pad pad = new Pad();

        public void Dispose()
        {
            StandInEngine.Reset();
            Rewired.ReInput.Reset();
            Directory.Delete(dataPath, true);
        }

        [Fact]
        public void ChoosingAHeroLoadsLevelOneAndItsFlowReachesTheIntroWithTheHeroInTheLevel()
        {
            MenuScreen menu = TestCore.StartToMenu(dataPath);
            Click(menu, "ButtonPlay");
            Click(Screen<CharacterSelectionScreen>(), "CharacterPanel2Button");
            pad.Press(EG_Gamepad.PC_ButtonA);

            Assert.True(RunUntil(() => Screen<IntroCharactersScreen>().IsOpen, 20f));
            GameplayController level = Level();
            Assert.Equal("Level1", SceneManager.GetActiveScene().name);
            Assert.Equal(GameEnums.GameFlow.Intro, Stage(level));
            Assert.Equal("Character2", DataDDBB.GetInstance().GetCurrentUserData.GetUser.GetCharacterId);
            EntityController hero = Assert.Single(level.GetCharacters);
            Assert.Equal("Character2", hero.GetData.GetClassName);
            Assert.True(hero.gameObject.activeInHierarchy);
            Assert.True(hero.transform.position.z > level.GetSpawnPointGO.transform.position.z);
        }

        [Fact]
        public void TheFlowRunsTheIntroStepsInOrderThenChangesToThePrimaryObjectives()
        {
            GameplayController level = pad.PlayLevelOne(dataPath);
            Assert.Empty(Missions());

            pad.Press(EG_Gamepad.PC_ButtonA);
            Run(1f);

            Assert.False(Screen<IntroCharactersScreen>().IsOpen);
            Assert.Equal(GameEnums.GameFlow.PrimaryObjectives, Stage(level));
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
            Assert.InRange(Vector3.Distance(start, hero.transform.position), 3f, 7f);

            EntityController enemy = MeetEnemy(level);
            Assert.True(RunUntil(() => health.GetHealth < health.GetInitialHealth, 10f));
            // The health bar over the hero follows the hits.
            UISprite bar = (UISprite)Inspector.Get(Inspector.Get(Inspector.Get(hero.GetCharacterVisuals, "hudViewUI"), "characterGameUI"), "barSpr");
            Assert.True(bar.enabled);
            Assert.Equal((float)health.GetHealth / health.GetInitialHealth, bar.fillAmount, 2);
            Assert.True(pad.ShootAt(hero, enemy));
            pad.Finish(level, hero);
            Assert.Equal(1u, level.GetGameLogic.GetTotalEnemiesDead);
            // The next level loads; its loading screen writes the save, which the game started
            // again reads.
            Assert.True(RunUntil(() => SceneManager.GetActiveScene().name == "Level2" && Screen<GameHudScreen>().IsOpen, 20f));
            Assert.NotNull(TestCore.StartToMenu(dataPath));
            UserProfile user = DataDDBB.GetInstance().GetCurrentUserData.GetUser;
            Assert.Equal(2, user.GetLevel.GetLevelNumber);
            Assert.Equal(LevelOneCredits + MissionCredits, user.GetCoins);
        }

        [Fact]
        public void TheHeroShotDeadByTheEnemyLeadsToGameOverAndPlayAgainRestartsTheLevel()
        {
            GameplayController level = pad.PlayLevelOnePastTheIntro(dataPath);
            EntityController hero = level.GetCharacters[0];
            MeetEnemy(level);
            Assert.True(RunUntil(() => hero.IGetIsDead, 60f));
            Assert.False(hero.IsAlive);
            PopupScreen popup = EG_Core.GetInstance().GetScreen<PopupScreen>("PopupScreen");
            Assert.True(RunUntil(() => popup.IsOpen, 10f));
            Assert.Equal(GameEnums.GameFlow.Gameover, Stage(level));
            Assert.Equal(EG_Core.GetInstance().GetString(Constants.NakedStrings.PlayAgain), Label(popup, "Description"));

            Run(0.5f);
            pad.Press(EG_Gamepad.PC_ButtonA);
            Assert.True(RunUntil(() => Stage(level) == GameEnums.GameFlow.Restart, 5f));
            Assert.True(RunUntil(() => Stage(level) == GameEnums.GameFlow.PrimaryObjectives, 10f));
            HealthComponent health = hero.GetIComponents.OfType<HealthComponent>().Single();
            Assert.Equal(health.GetInitialHealth, health.GetHealth);
            Assert.Equal(new[] { EG_Core.GetInstance().GetString("MissionKillAllEnemies"), EG_Core.GetInstance().GetString("MissionPickupItem") }, Missions());
        }

        [Fact]
        public void BuyingAndUpgradingAWeaponSpendsCoinsRefusesWhenTheyAreShortAndEquipsIt()
        {
            GameplayController level = ContinueWithCoins(500);
            OpenArmory();
            Assert.True(Screen<UpdateAndPurchaseWeaponScreen>().IsOpen);

            pad.Press(EG_Gamepad.PC_DPadDown);
            pad.Press(EG_Gamepad.PC_ButtonA);
            Run(3f);
            pad.Press(EG_Gamepad.PC_DPadDown);
            pad.Press(EG_Gamepad.PC_DPadDown);
            pad.Press(EG_Gamepad.PC_ButtonA);
            Run(1f);
            Assert.Equal(500 - PlasmaCost, level.GetGameLogic.GetCoins);
            Assert.False(StoredWeapon("Plasma").Locked);
            Assert.True(StoredWeapon("HeavyPlasma").Locked);

            pad.Press(EG_Gamepad.PC_DPadUp);
            pad.Press(EG_Gamepad.PC_DPadUp);
            pad.Press(EG_Gamepad.PC_DPadRight);
            pad.Press(EG_Gamepad.PC_ButtonX);
            Run(1f);
            pad.Press(EG_Gamepad.PC_DPadLeft);
            pad.Press(EG_Gamepad.PC_ButtonA);
            Run(2f);
            pad.Press(EG_Gamepad.PC_ButtonB);
            Run(2f);

            Assert.Equal(500 - PlasmaCost - PlasmaUpdateCost, level.GetGameLogic.GetCoins);
            Assert.Equal(1, StoredWeapon("Plasma").GetCurrentUpdateNumber(0));
            Assert.True(StoredWeapon("Plasma").WasEquipped);
            Assert.Equal("Plasma", level.GetCharacters[0].GetIComponents.OfType<CombatComponent>().Single().GetWeapon(1).WeaponName);
            Assert.False(Screen<HubWeaponsScreen>().IsOpen);
        }

        [Fact]
        public void BuyingAnAmmoPackFillsASlotAndAsksBeforeOverwritingIt()
        {
            GameplayController level = ContinueWithCoins(500);
            CombatComponent combat = level.GetCharacters[0].GetIComponents.OfType<CombatComponent>().Single();
            EG_MessagePickupAmmo pickup = new EG_MessagePickupAmmo();
            pickup.SetData(0, 1);
            EG_MessagesController<EG_MessagePickupAmmo>.Post((int)GameEnums.MessageTypes.PickedUpAmmoPackage, pickup);
            OpenArmory();
            pad.Press(EG_Gamepad.PC_R1);
            Run(1f);
            Assert.True(Screen<PurchaseAmmoScreen>().IsOpen);

            pad.Press(EG_Gamepad.PC_ButtonA);
            Run(2f);
            Assert.Equal("Explosive", combat.GetAmmopack(1).ClassName);
            Assert.Equal(500 - ExplosiveCost, level.GetGameLogic.GetCoins);

            pad.Press(EG_Gamepad.PC_DPadDown);
            pad.Press(EG_Gamepad.PC_ButtonA);
            Run(1f);
            PopupScreen popup = EG_Core.GetInstance().GetScreen<PopupScreen>("PopupScreen");
            Assert.True(popup.IsOpen);
            Assert.Equal(EG_Core.GetInstance().GetString(Constants.NakedStrings.OverwriteAmmoPack), Label(popup, "Description"));
            Assert.Equal("Explosive", combat.GetAmmopack(1).ClassName);
            Assert.Equal(500 - ExplosiveCost, level.GetGameLogic.GetCoins);
        }

        [Fact]
        public void PauseStopsTheGameTimeAndContinueResumesIt()
        {
            GameplayController level = pad.PlayLevelOnePastTheIntro(dataPath);

            pad.Press(EG_Gamepad.PC_Start);
            uint paused = GameTime(level);
            Run(2f);
            Assert.True(Screen<PauseGameScreen>().IsOpen);
            Assert.Equal(paused, GameTime(level));

            pad.Press(EG_Gamepad.PC_ButtonA);
            Run(2f);
            Assert.False(Screen<PauseGameScreen>().IsOpen);
            Assert.True(GameTime(level) > paused);
        }

        // Plays on from a profile that finished level 1 with the given coins: Continue loads level 2
        // up to its gameplay.
        private GameplayController ContinueWithCoins(int coins)
        {
            Click(TestCore.FinishLevelsAndStartAgain(dataPath, coins, 1), "ButtonContinue");
            return pad.PastTheIntro();
        }

        // The hero uses the level's armory, which asks the HUD to open the store; the store opens
        // on its weapons tab.
        private static void OpenArmory()
        {
            EG_MessageOpenCloseArmory open = new EG_MessageOpenCloseArmory();
            open.SetData(0);
            EG_MessagesController<EG_MessageOpenCloseArmory>.Post((int)GameEnums.MessageTypes.OpenArmoryUI, open);
            Run(1f);
        }

        private static WeaponStateStorage StoredWeapon(string name)
        {
            return DataDDBB.GetInstance().GetCurrentUserData.GetUser.GetStoreData.GetWeaponsState.Single(weapon => weapon.Name == name);
        }

        // The hero meets the spawner's enemy and walks back out of it.
        private EntityController MeetEnemy(GameplayController level)
        {
            EntityController hero = level.GetCharacters[0];
            Vector3 start = hero.transform.position;
            EntityController enemy = pad.MeetEnemy(hero);
            pad.WalkTo(hero, start);
            return enemy;
        }

        private static string Label(EG_ScreenBase screen, string name)
        {
            return screen.GetComponentsInChildren<UILabel>().First(label => label.name == name).text;
        }

        // The units of game time that the level's clock has counted.
        private static uint GameTime(GameplayController level)
        {
            return (uint)Inspector.Get(Inspector.Get(level, "gameTimeController"), "unitsPassed");
        }

        // The texts of the missions listed on the HUD.
        private static string[] Missions()
        {
            return Screen<GameHudScreen>().GetComponentsInChildren<MissionItemUI>(true).Where(mission => mission.gameObject.activeSelf)
                .Select(mission => ((UILabel)Inspector.Get(mission, "textLbl")).text).ToArray();
        }
    }
}
