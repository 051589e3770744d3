/*
 * Every test starts with Play, which goes from the menu into level 1, or into level 2 when given
 * coins. Play stores the level, the hero and its health component in the fields, and these stay
 * null until it runs. The tests then act with Visit, which walks from the level's middle to a
 * target, and Use, which also presses A and waits for the interaction to end. The outcome is
 * checked in the hero's components, the saved user data, the HUD, or private fields read through
 * Inspector.
 */
using System;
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
    // Level 1's objects as a player uses them: the hero walks to each with the left stick from the
    // middle of the level, where its walk-in ends, and uses it with the pad. The armory, in each
    // level, is where a player who finished level 1 spends its coins in level 2.
    public class LevelObjectsTests : PlayedTest
    {
        // Store prices (Data/Weapons, Data/Ammo/Store.json).
        private const int PlasmaCost = 300;
        private const int PlasmaUpdateCost = 150;
        private const int ExplosiveCost = 120;

        /// <summary>
        /// Set by Play from the running level; null until Play has run.
        /// </summary>
        private GameplayController level;
        private EntityController hero;
        private HealthComponent health;

        [Fact]
        public void GasTrapHurtsTheHeroAndAPickedUpHealthPackHealsByItsValueOnX()
        {
            Play();
            PickableHealth pack = UnityEngine.Object.FindObjectOfType<PickableHealth>();
            Assert.True(Visit(pack));
            Run(0.2f);
            // Walking over the pack at full health keeps it rather than using it, so health is
            // still at its initial value.
            Assert.Equal(health.GetInitialHealth, health.GetHealth);

            // The hero stays in the gas until it has lost at least the pack's value. That way the
            // heal on X shows in full and is not cut off at the initial health.
            Assert.True(Visit(UnityEngine.Object.FindObjectOfType<TriggerGasTrap>(), 0.3f, () => health.GetHealth <= health.GetInitialHealth - pack.GetHealthValue));
            // Walking back to the middle leaves the gas, so health stops falling before it is
            // read.
            Assert.True(pad.WalkTo(hero, Vector3.zero));
            int hurt = health.GetHealth;
            Assert.True(hurt <= health.GetInitialHealth - pack.GetHealthValue);

            pad.Press(EG_Gamepad.PC_ButtonX);
            // X uses the held pack and adds exactly its health value.
            Assert.Equal(hurt + pack.GetHealthValue, health.GetHealth);
        }

        [Fact]
        public void AmmoPackPickedUpUnlocksTheNextAmmoSlotOnceItsTipIsClosed()
        {
            Play();
            CombatComponent combat = hero.GetIComponents.OfType<CombatComponent>().Single();
            int slots = combat.GetTotalSlots();
            // Taking the pack pauses the game, which stops the hero.
            Assert.False(Visit(UnityEngine.Object.FindObjectOfType<PickableAmmoPack>()));
            // Picking up the pack opens a tutorial tip, and while the tip is open the slot count
            // does not change.
            Assert.True(RunUntil(() => Screen<TutorialScreen>().IsOpen, 3f));
            Run(1f);
            Assert.Equal(slots, combat.GetTotalSlots());

            pad.Press(EG_Gamepad.PC_ButtonA);
            Run(1f);
            Assert.False(EG_Core.GetInstance().GamePaused);
            // Once A closes the tip and the game resumes, the new slot shows both on the hero's
            // combat component and in the saved user data.
            Assert.Equal(slots + 1, combat.GetTotalSlots());
            Assert.Equal(slots + 1, DataDDBB.GetInstance().GetCurrentUserData.GetUser.GetTotalSlots);
        }

        [Fact]
        public void PickedUpKeyShowsOnTheHudAndOpensTheKeyPanelsDoorWhichThenSlidesOpenForTheHero()
        {
            Play();
            InteractableKeyPanel panel = UnityEngine.Object.FindObjectOfType<InteractableKeyPanel>();
            // The door is the one the panel is wired to, read from its private connectedDoor
            // field.
            OpenDoorsSlidingTrigger door = (OpenDoorsSlidingTrigger)Inspector.Get(panel, "connectedDoor");
            Assert.True(Visit(panel));
            pad.Press(EG_Gamepad.PC_ButtonA);
            Run(1f);
            // Without a key, A at the panel starts no interaction, or ends it within the second.
            Assert.False(panel.GetIsInteracting);

            Assert.True(Visit(UnityEngine.Object.FindObjectOfType<PickableKey>()));
            // After the pickup, the HUD shows exactly one key, the one whose id the door asks for.
            Assert.Equal(new[] { (int)door.GetKeyId }, HeldKeys());
            Use(panel);
            // Using the panel with the key drops the door's key id to 0 and takes the key off the
            // HUD.
            Assert.Equal(0u, door.GetKeyId);
            Assert.Empty(HeldKeys());
            AssertSlidesOpen(door);
        }

        [Fact]
        public void SwitchUnlocksItsDoorWhichThenSlidesOpenForTheHero()
        {
            Play();
            InteractableSwitchForDoors doorSwitch = UnityEngine.Object.FindObjectOfType<InteractableSwitchForDoors>();
            // The switch's connectedDoor field is an array of doors; the test takes the first,
            // which is a sliding trigger door.
            OpenDoorsSlidingTrigger door = (OpenDoorsSlidingTrigger)((AbstractOpenDoors[])Inspector.Get(doorSwitch, "connectedDoor"))[0];
            Assert.True(Visit(door));
            Run(1.5f);
            // Before the switch is used, the hero stands in the door for 1.5 seconds and its first
            // leaf stays at local zero.
            Assert.Equal(Vector3.zero, ((GameObject)Inspector.Get(door, "door1GO")).transform.localPosition);

            Use(doorSwitch);
            Assert.Equal(0u, door.GetKeyId);
            AssertSlidesOpen(door);
        }

        // The hacked computer's screen goes off and its door opens; the generator's light turns on.
        [Fact]
        public void ComputerHackAndGeneratorRunTheirVisualsToTheEndOfTheirInteraction()
        {
            Play();
            InteractableComputerHack hack = UnityEngine.Object.FindObjectOfType<InteractableComputerHack>();
            ObjectVisualsComputer screen = hack.GetComponentInChildren<ObjectVisualsComputer>();
            // The door is the one named in the hack's door visuals, read through that object's
            // private connectedDoor field.
            AbstractOpenDoors door = (AbstractOpenDoors)Inspector.Get(hack.GetComponentInChildren<ObjectVisualsDoorHack>(), "connectedDoor");
            Use(hack);
            Assert.False(((GameObject)Inspector.Get(screen, "currentGO")).activeSelf);
            Assert.True(((GameObject)Inspector.Get(screen, "disabledGO")).activeSelf);
            Assert.Equal(0u, door.GetKeyId);

            InteractableHackGenerator generator = UnityEngine.Object.FindObjectOfType<InteractableHackGenerator>();
            ObjectVisualsTurnOnGenerator light = generator.GetComponentInChildren<ObjectVisualsTurnOnGenerator>();
            Use(generator);
            // The generator's light counts as on when its renderer's shared material is the very
            // object stored as activatedMaterial.
            Assert.Same(Inspector.Get(light, "activatedMaterial"), ((Renderer)Inspector.Get(light, "objectToUse")).sharedMaterial);
        }

        [Fact]
        public void ShootingTheBarrelExplodesItAndHurtsTheHeroStandingNearIt()
        {
            Play();
            DestructableObject barrel = UnityEngine.Object.FindObjectOfType<DestructableObject>();
            // toBarrel is the unit vector from the origin towards the barrel. The hero stops 1.5
            // units short of the barrel on that line: a barrel at (0, 0, 4) gives a stand point at
            // (0, 0, 2.5).
            Vector3 toBarrel = barrel.transform.position.normalized;
            Assert.True(pad.WalkTo(hero, barrel.transform.position - toBarrel * 1.5f));
            // The right stick aims along the same line, its X and Y taking toBarrel's x and z.
            pad.Hold(EG_Gamepad.PC_RAxisX, toBarrel.x);
            pad.Hold(EG_Gamepad.PC_RAxisY, toBarrel.z);
            pad.Hold(EG_Gamepad.PC_R2, 1f);
            Assert.True(RunUntil(() => !barrel.IsAlive, 10f));
            pad.Hold(EG_Gamepad.PC_R2, 0f);
            Run(0.5f);

            // Damage is added as a signed value, as the ammo data's -10 is. The hero, at full
            // health before, ends at the initial health plus the barrel's damage, so the blast hit
            // it exactly once.
            Assert.Equal(health.GetInitialHealth + (int)Inspector.Get(barrel, "damage"), health.GetHealth);
        }

        [Fact]
        public void TutorialTriggerShowsTheControlsThenItsTipAndAGoesBackToTheMissions()
        {
            Play();
            // The tutorial takes the hero's controls, which stops it.
            Assert.False(Visit(UnityEngine.Object.FindObjectOfType<TriggerTutorial>()));
            TutorialScreen tutorial = Screen<TutorialScreen>();
            TutorialItemsUI panel = tutorial.GetComponentsInChildren<TutorialItemsUI>(true).Single();
            string[] titles = new string[2];
            string[] messages = new string[2];
            // Two tips show one after another. Each is read while open, left for 1.5 seconds,
            // closed with A, and followed by one second before the next opens.
            for (int tips = 0; tips < 2; tips++)
            {
                Assert.True(RunUntil(() => tutorial.IsOpen, 3f));
                Assert.Equal(GameEnums.GameFlow.Tutorial, Stage(level));
                Assert.True(panel.panelGO.activeSelf);
                titles[tips] = panel.titleLbl.text;
                messages[tips] = panel.messagesLbl.Single().text;
                Run(1.5f);
                pad.Press(EG_Gamepad.PC_ButtonA);
                Run(1f);
            }
            // The controls tip (its first message names the stick), then the tip of the trigger's step.
            Assert.Equal(EG_Core.GetInstance().GetString("ControlsTutorial"), titles[0]);
            // The controls text holds a %s placeholder, so only the part before it is looked for
            // in the message as shown.
            Assert.Contains(EG_Core.GetInstance().GetString("TutorialControls1").Split("%s")[0], messages[0]);
            Assert.Equal(EG_Core.GetInstance().GetString("EnemyTutorial"), titles[1]);
            Assert.StartsWith(EG_Core.GetInstance().GetString("TutorialEnemies1"), messages[1]);
            Assert.False(tutorial.IsOpen);
            // After the second tip, the flow is back at PrimaryObjectives with the tutorial screen
            // closed.
            Assert.Equal(GameEnums.GameFlow.PrimaryObjectives, Stage(level));
        }

        [Fact]
        public void WithTutorialsDisabledTheTutorialTriggerShowsNothing()
        {
            Play(disableTutorial: true);
            // Here the visit completes, because with tutorials off the trigger does not take the
            // hero's controls.
            Assert.True(Visit(UnityEngine.Object.FindObjectOfType<TriggerTutorial>()));
            Run(2f);
            Assert.False(Screen<TutorialScreen>().IsOpen);
            Assert.Equal(GameEnums.GameFlow.PrimaryObjectives, Stage(level));
        }

        [Fact]
        public void PickingUpTheMissionObjectCompletesTheSecondaryMissionOnTheHud()
        {
            Play();
            // The mission row is found among the HUD's items, hidden ones included, as the active
            // row showing the MissionPickupItem text; Single fails if no row or more than one row
            // matches.
            MissionItemUI mission = Screen<GameHudScreen>().GetComponentsInChildren<MissionItemUI>(true)
                .Single(item => item.gameObject.activeSelf && ((UILabel)Inspector.Get(item, "textLbl")).text == EG_Core.GetInstance().GetString("MissionPickupItem"));
            Assert.False(((GameObject)Inspector.Get(mission, "markerCompletedGO")).activeSelf);

            Assert.True(Visit(UnityEngine.Object.FindObjectOfType<PickableObject>()));
            // Picking up the object turns on the row's completed marker within three seconds.
            Assert.True(RunUntil(() => ((GameObject)Inspector.Get(mission, "markerCompletedGO")).activeSelf, 3f));
        }

        [Fact]
        public void ArmorySellsAndUpgradesAWeaponAndRefusesOneWhenCoinsAreShort()
        {
            // With 500 coins, buying the plasma gun leaves 200. That is not enough for
            // HeavyPlasma, which stays locked below, but it covers the 150 upgrade.
            Play(500);
            // toTheEnd is false because the armory stays in use while its screen is open; the test
            // goes on as soon as the interaction has begun.
            Use(UnityEngine.Object.FindObjectOfType<InteractableArmory>(), false);
            Run(1f);
            Assert.True(Screen<UpdateAndPurchaseWeaponScreen>().IsOpen);

            // The presses buy the plasma gun, then try HeavyPlasma further down, and the asserts
            // below show the first bought and the second still locked.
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
            // The coins left are 500 - 300 - 150 = 50, after the gun and its first upgrade.
            Assert.Equal(500 - PlasmaCost - PlasmaUpdateCost, level.GetGameLogic.GetCoins);
            Assert.Equal(1, StoredWeapon("Plasma").GetCurrentUpdateNumber(0));
            Assert.True(StoredWeapon("Plasma").WasEquipped);
            // The upgraded plasma gun was equipped, and it now sits in the hero's second weapon
            // slot, GetWeapon(1).
            Assert.Equal("Plasma", hero.GetIComponents.OfType<CombatComponent>().Single().GetWeapon(1).WeaponName);
            Assert.False(Screen<HubWeaponsScreen>().IsOpen);
        }

        [Fact]
        public void ArmorySellsAnAmmoPackForTheHerosSlotAndAsksBeforeOverwritingIt()
        {
            Play(500);
            CombatComponent combat = hero.GetIComponents.OfType<CombatComponent>().Single();
            Use(UnityEngine.Object.FindObjectOfType<InteractableArmory>(), false);
            Run(1f);
            // R1 moves the armory from the weapons screen to the ammo screen.
            pad.Press(EG_Gamepad.PC_R1);
            Run(1f);
            Assert.True(Screen<PurchaseAmmoScreen>().IsOpen);

            pad.Press(EG_Gamepad.PC_ButtonA);
            Run(2f);
            Assert.Equal("Explosive", combat.GetAmmopack(1).ClassName);
            // The Explosive pack goes into slot 1, the slot found in level 1, and costs 120, which
            // leaves 380 coins.
            Assert.Equal(500 - ExplosiveCost, level.GetGameLogic.GetCoins);

            // Another pack for the filled slot asks first.
            pad.Press(EG_Gamepad.PC_DPadDown);
            pad.Press(EG_Gamepad.PC_ButtonA);
            Run(1f);
            PopupScreen popup = EG_Core.GetInstance().GetScreen<PopupScreen>("PopupScreen");
            Assert.True(popup.IsOpen);
            Assert.Equal(EG_Core.GetInstance().GetString(Constants.NakedStrings.OverwriteAmmoPack), popup.GetComponentsInChildren<UILabel>().First(label => label.name == "Description").text);
            Assert.Equal("Explosive", combat.GetAmmopack(1).ClassName);
            // While the popup waits for an answer, the slot and the coins are unchanged.
            Assert.Equal(500 - ExplosiveCost, level.GetGameLogic.GetCoins);
        }

        // A player with a pad goes from the menu into level 1 (Play, A on the first hero) and presses
        // A on the intro until the hero is in play. A player with coins has finished level 1 with
        // them and the ammo slot found there, and continues in level 2; a player who turned
        // tutorials off did so in the options.
        private void Play(int coins = 0, bool disableTutorial = false)
        {
            // With coins, the save is that of a player who finished level 1 with one ammo slot
            // found; without coins, it is the menu of a fresh start.
            MenuScreen menu = coins > 0 ? TestCore.FinishLevelsAndStartAgain(dataPath, coins, 1, slotsFound: 1) : TestCore.StartToMenu(dataPath);
            if (disableTutorial)
            {
                // The tutorial row is the seventh of the options.
                Click(menu, "ButtonOptions");
                for (int row = 0; row < 6; row++)
                {
                    pad.Press(EG_Gamepad.PC_DPadDown);
                }
                // A toggles the tutorial row and B leaves the options, which writes the setting
                // into the data options checked below.
                pad.Press(EG_Gamepad.PC_ButtonA);
                pad.Press(EG_Gamepad.PC_ButtonB);
                Run(1f);
                Assert.True(DataDDBB.GetInstance().GetDataOptions.DisableTutorial);
            }
            Click(menu, coins > 0 ? "ButtonContinue" : "ButtonPlay");
            // Only a new game asks for a hero, so only then does A take the first one.
            if (coins == 0)
            {
                pad.Press(EG_Gamepad.PC_ButtonA);
            }
            // Each check presses A if the intro screen is open and refreshes level and hero. The
            // wait ends once the hero has its input component and the level is at
            // PrimaryObjectives.
            Assert.True(RunUntil(() =>
            {
                if (Screen<IntroCharactersScreen>().IsOpen)
                {
                    pad.Press(EG_Gamepad.PC_ButtonA);
                }
                level = Level();
                hero = level?.GetCharacters.FirstOrDefault();
                return hero != null && hero.GetIComponents.Any(component => component is EntityInputActionsComponent) && Stage(level) == GameEnums.GameFlow.PrimaryObjectives;
            }, 60f));
            Run(0.5f);
            // The fields are filled only now, after the hero is under the player's control.
            health = hero.GetIComponents.OfType<HealthComponent>().Single();
        }

        // The hero walks from the middle of the level to an object, and stays there until the
        // condition holds (at once without one).
        private bool Visit(Component target, float within = 0.3f, Func<bool> stay = null)
        {
            // The && stops at the first step that fails. A walk that does not arrive, as when a
            // pickup pauses the game, returns false without waiting on the condition.
            return pad.WalkTo(hero, Vector3.zero) && pad.WalkTo(hero, target.transform.position, within, 4f) && (stay == null || RunUntil(stay, 10f));
        }

        // The hero walks to an interactable, presses A beside it and waits out its interaction.
        private void Use(Interactable interactable, bool toTheEnd = true)
        {
            Assert.True(Visit(interactable));
            pad.Press(EG_Gamepad.PC_ButtonA);
            // The interaction must begin on the same press.
            Assert.True(interactable.GetIsInteracting);
            if (toTheEnd)
            {
                // Up to 15 for the interaction to end, then half a second more before the test
                // checks its results.
                Assert.True(RunUntil(() => !interactable.GetIsInteracting, 15f));
                Run(0.5f);
            }
        }

        // The unlocked door's leaves slide apart as the hero walks into it.
        private void AssertSlidesOpen(OpenDoorsSlidingTrigger door)
        {
            Assert.True(pad.WalkTo(hero, door.transform.position));
            Run(1.5f);
            // After 1.5 seconds, the first leaf has reached the end position stored in the door's
            // endPositionDoor1 field.
            Assert.Equal((Vector3)Inspector.Get(door, "endPositionDoor1"), ((GameObject)Inspector.Get(door, "door1GO")).transform.localPosition);
        }

        // The keys that the HUD's keys panel shows.
        private static int[] HeldKeys()
        {
            // Inactive items are searched too, so only those reporting GetIsActive count as held
            // keys.
            return Screen<GameHudScreen>().GetComponentsInChildren<KeysPlayerUI>(true).Where(key => key.GetIsActive).Select(key => key.GetKeyNumber).ToArray();
        }

        private static WeaponStateStorage StoredWeapon(string name)
        {
            // Single requires exactly one stored state per weapon name.
            return DataDDBB.GetInstance().GetCurrentUserData.GetUser.GetStoreData.GetWeaponsState.Single(weapon => weapon.Name == name);
        }
    }
}
