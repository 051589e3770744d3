using System;
using System.Collections;
using System.Reflection;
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

namespace Game.Tests
{
    public class LevelTests : IDisposable
    {
        // A bullet of the hero's machine gun and of a heavy bot (Data/Ammo/Bullets.json); the
        // credits of level 1's kill-all mission and of its finish (Data/Flows/Level1.json).
        private const int MachineGunDamage = -10;
        private const int HeavyBotDamage = -5;
        private const int MissionCredits = 50;
        private const int LevelOneCredits = 100;
        // Store prices (Data/Weapons, Data/Ammo/Store.json).
        private const int PlasmaCost = 300;
        private const int PlasmaUpdateCost = 150;
        private const int ExplosiveCost = 120;

        private readonly string dataPath = Path.Combine(Path.GetTempPath(), "level-tests-" + Guid.NewGuid().ToString("N"));
        private readonly Rewired.Joystick pad;

        // The player plays with a pad.
        public LevelTests()
        {
            Rewired.ReInput.Reset();
            pad = Rewired.ReInput.ConnectJoystick("Pad");
        }

        public void Dispose()
        {
            StandInEngine.Reset();
            Rewired.ReInput.Reset();
            Directory.Delete(dataPath, true);
        }

        [Fact]
        public void ChoosingAHeroLoadsLevelOneAndItsFlowReachesTheIntroWithTheHeroInTheLevel()
        {
            MenuScreen menu = Host.MenuScene.StartToMenu(dataPath);
            Click(menu, "ButtonPlay");
            Click(Screen<CharacterSelectionScreen>(), "CharacterPanel2Button");
            Press(EG_Gamepad.PC_ButtonA);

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
            GameplayController level = PlayLevelOne();
            Assert.Empty(Missions());

            Press(EG_Gamepad.PC_ButtonA);
            Run(1f);

            Assert.False(Screen<IntroCharactersScreen>().IsOpen);
            Assert.Equal(GameEnums.GameFlow.PrimaryObjectives, Stage(level));
            Assert.Equal(new[] { EG_Core.GetInstance().GetString("MissionKillAllEnemies") }, Missions());
        }

        [Fact]
        public void CompletingThePrimaryMissionsEndsTheLevelAddsTheCreditsAndSavesTheNextLevelUnlocked()
        {
            GameplayController level = PlayLevelOnePastTheIntro();
            EntityController hero = level.GetCharacters[0];

            EntityController enemy = MeetEnemy(level);
            while (!enemy.IGetIsDead)
            {
                Shoot(hero, enemy, MachineGunDamage);
            }
            Assert.True(RunUntil(() => Stage(level) == GameEnums.GameFlow.EndLevel, 5f));
            Touch(level.GetEndLevelPoint.GetDetection, hero);
            Assert.True(RunUntil(() => Screen<FinishLevelScreen>().IsOpen, 5f));
            Run(1f);
            Press(EG_Gamepad.PC_ButtonA);
            Press(EG_Gamepad.PC_ButtonA);
            // The next level loads; its loading screen writes the save, which the game started
            // again reads.
            Assert.True(RunUntil(() => SceneManager.GetActiveScene().name == "Level2" && Screen<GameHudScreen>().IsOpen, 20f));
            Assert.NotNull(Host.MenuScene.StartToMenu(dataPath));
            UserProfile user = DataDDBB.GetInstance().GetCurrentUserData.GetUser;
            Assert.Equal(2, user.GetLevel.GetLevelNumber);
            Assert.Equal(LevelOneCredits + MissionCredits, user.GetCoins);
        }

        [Fact]
        public void TheHerosDeathLeadsToGameOverAndPlayAgainRestartsTheLevel()
        {
            GameplayController level = PlayLevelOnePastTheIntro();
            EntityController hero = level.GetCharacters[0];
            EntityController enemy = MeetEnemy(level);

            while (!hero.IGetIsDead)
            {
                Shoot(enemy, hero, HeavyBotDamage);
            }
            PopupScreen popup = EG_Core.GetInstance().GetScreen<PopupScreen>("PopupScreen");
            Assert.True(RunUntil(() => popup.IsOpen, 10f));
            Assert.Equal(GameEnums.GameFlow.Gameover, Stage(level));
            Assert.Equal(EG_Core.GetInstance().GetString(Constants.NakedStrings.PlayAgain), Label(popup, "Description"));

            Run(0.5f);
            Press(EG_Gamepad.PC_ButtonA);
            Assert.True(RunUntil(() => Stage(level) == GameEnums.GameFlow.Restart, 5f));
            Assert.True(RunUntil(() => Stage(level) == GameEnums.GameFlow.PrimaryObjectives, 10f));
            HealthComponent health = hero.GetIComponents.OfType<HealthComponent>().Single();
            Assert.Equal(health.GetInitialHealth, health.GetHealth);
            Assert.Equal(new[] { EG_Core.GetInstance().GetString("MissionKillAllEnemies") }, Missions());
        }

        [Fact]
        public void BuyingAndUpgradingAWeaponSpendsCoinsRefusesWhenTheyAreShortAndEquipsIt()
        {
            GameplayController level = ContinueWithCoins(500);
            OpenArmory();
            Assert.True(Screen<UpdateAndPurchaseWeaponScreen>().IsOpen);

            Press(EG_Gamepad.PC_DPadDown);
            Press(EG_Gamepad.PC_ButtonA);
            Run(3f);
            Press(EG_Gamepad.PC_DPadDown);
            Press(EG_Gamepad.PC_DPadDown);
            Press(EG_Gamepad.PC_ButtonA);
            Run(1f);
            Assert.Equal(500 - PlasmaCost, level.GetGameLogic.GetCoins);
            Assert.False(StoredWeapon("Plasma").Locked);
            Assert.True(StoredWeapon("HeavyPlasma").Locked);

            Press(EG_Gamepad.PC_DPadUp);
            Press(EG_Gamepad.PC_DPadUp);
            Press(EG_Gamepad.PC_DPadRight);
            Press(EG_Gamepad.PC_ButtonX);
            Run(1f);
            Press(EG_Gamepad.PC_DPadLeft);
            Press(EG_Gamepad.PC_ButtonA);
            Run(2f);
            Press(EG_Gamepad.PC_ButtonB);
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
            Press(EG_Gamepad.PC_R1);
            Run(1f);
            Assert.True(Screen<PurchaseAmmoScreen>().IsOpen);

            Press(EG_Gamepad.PC_ButtonA);
            Run(2f);
            Assert.Equal("Explosive", combat.GetAmmopack(1).ClassName);
            Assert.Equal(500 - ExplosiveCost, level.GetGameLogic.GetCoins);

            Press(EG_Gamepad.PC_DPadDown);
            Press(EG_Gamepad.PC_ButtonA);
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
            GameplayController level = PlayLevelOnePastTheIntro();

            Press(EG_Gamepad.PC_Start);
            uint paused = GameTime(level);
            Run(2f);
            Assert.True(Screen<PauseGameScreen>().IsOpen);
            Assert.Equal(paused, GameTime(level));

            Press(EG_Gamepad.PC_ButtonA);
            Run(2f);
            Assert.False(Screen<PauseGameScreen>().IsOpen);
            Assert.True(GameTime(level) > paused);
        }

        // Plays on from a profile that finished level 1 with the given coins, as the end of level 1
        // saves it: the game starts again on it, and Continue loads level 2 up to its gameplay.
        private GameplayController ContinueWithCoins(int coins)
        {
            Assert.NotNull(Host.MenuScene.StartToMenu(dataPath));
            GameLogic logic = new GameLogic(coins);
            logic.Init(DataDDBB.GetInstance().GetCurrentUserData.GetUser.GetLevel.GetCurrentLevel);
            logic.UnlockLevel();
            DataDDBB.GetInstance().SaveData(logic);
            Singleton<DataManager>.Instance.Save();
            MenuScreen menu = Host.MenuScene.StartToMenu(dataPath);
            Click(menu, "ButtonContinue");
            Assert.True(RunUntil(() => Screen<IntroCharactersScreen>().IsOpen, 20f));
            Run(1f);
            Press(EG_Gamepad.PC_ButtonA);
            Run(1f);
            return Level();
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

        // The engine's physics telling a trigger that a hero is inside it (the stand-in simulates no
        // physics): Unity sends OnTriggerEnter, then OnTriggerStay, to the components of an enabled
        // trigger collider.
        private static void Touch(Component trigger, EntityController hero)
        {
            Assert.True(trigger.GetComponent<Collider>().enabled);
            foreach (string message in new[] { "OnTriggerEnter", "OnTriggerStay" })
            {
                foreach (MonoBehaviour behaviour in trigger.GetComponents<MonoBehaviour>())
                {
                    behaviour.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(behaviour, new object[] { hero.GetComponent<Collider>() });
                }
            }
        }

        // The hero walks into the trigger of the level's spawner, which sends out its enemy.
        private static EntityController MeetEnemy(GameplayController level)
        {
            EntityController hero = level.GetCharacters[0];
            Touch(UnityEngine.Object.FindObjectOfType<SpawnerEnemies>().GetComponentInChildren<DetectionComponentGO>(), hero);
            Run(1f);
            return UnityEngine.Object.FindObjectsOfType<EntityController>().Single(entity => entity != hero && entity.gameObject.activeInHierarchy);
        }

        // A bullet of the shooter hitting the target, as the bullet controller reports it.
        private static void Shoot(EntityController shooter, EntityController target, int damage)
        {
            EG_MessageHitCharacters hit = new EG_MessageHitCharacters();
            hit.SetData(shooter.IGetId, damage, target.IGetId, 1f, target.transform.position, Vector3.back, shooter.GetData.GetGroupType, GameEnums.BulletNameType.Atlas);
            EG_MessagesController<EG_MessageHitCharacters>.Post((int)GameEnums.MessageTypes.HitCharacterReceived, hit);
            Run(0.2f);
        }

        private static string Label(EG_ScreenBase screen, string name)
        {
            return screen.GetComponentsInChildren<UILabel>().First(label => label.name == name).text;
        }

        // Plays from the menu into level 1 with the first hero, as a pad player does, up to the
        // intro characters screen, which takes A once its dialog is shown.
        private GameplayController PlayLevelOne()
        {
            MenuScreen menu = Host.MenuScene.StartToMenu(dataPath);
            Click(menu, "ButtonPlay");
            Press(EG_Gamepad.PC_ButtonA);
            Assert.True(RunUntil(() => Screen<IntroCharactersScreen>().IsOpen, 20f));
            Run(1f);
            return Level();
        }

        // The intro-characters screen waits for A; after it the hero has its controls.
        private GameplayController PlayLevelOnePastTheIntro()
        {
            GameplayController level = PlayLevelOne();
            Press(EG_Gamepad.PC_ButtonA);
            Run(1f);
            return level;
        }

        private static GameplayController Level()
        {
            EG_Scene scene = EG_Core.GetInstance().CurrentScene;
            return scene is BossRushScene bossRush ? bossRush.GameplayController : ((GameplayScene)scene).GameplayController;
        }

        // The stage the level's flow is in, as the host's level log reads it.
        private static GameEnums.GameFlow Stage(GameplayController level)
        {
            GameplayFlowController flow = level.GetGameplayFlowController;
            int current = (int)Inspector.Get(flow, "currentStage");
            if (current < 0)
            {
                return GameEnums.GameFlow.None;
            }
            return (GameEnums.GameFlow)Inspector.Get(((IList)Inspector.Get(flow, "stages"))[current], "flow");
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

        private static T Screen<T>() where T : EG_ScreenBase
        {
            return EG_Core.GetInstance().GetScreen<T>();
        }

        // A click on a navigation item's button.
        private static void Click(EG_ScreenBase screen, string item)
        {
            EventDelegate.Execute(screen.GetComponentsInChildren<EG_NavigationItem>(true).First(i => i.name == item).GetComponent<UIButton>().onClick);
            Run(1f);
        }

        // A press and release of a button of the pad, which the system player holds until the hero's
        // controls give it to player 0.
        private void Press(int action)
        {
            Rewired.Player player = Rewired.ReInput.players.GetPlayer(0).controllers.Joysticks.Contains(pad) ? Rewired.ReInput.players.GetPlayer(0) : Rewired.ReInput.players.GetSystemPlayer();
            player.SetButton(action, true, pad);
            Run(0.1f);
            player.SetButton(action, false, pad);
            Run(0.1f);
        }

        private static bool RunUntil(Func<bool> condition, float maxSeconds)
        {
            for (float time = 0f; time < maxSeconds; time += Scenes.FrameTime)
            {
                StandInEngine.RunFrame(Scenes.FrameTime);
                if (condition())
                {
                    return true;
                }
            }
            return false;
        }

        private static void Run(float seconds)
        {
            Scenes.Run(seconds);
        }
    }
}
