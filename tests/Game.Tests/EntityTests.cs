using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Host;
using UnityEngine;
using UnityEngine.SceneManagement;
using welvalin;
using welvalin.game;
using welvalin.welvalin.core;
using welvalin.welvalin.data;
using welvalin.welvalin.game;
using welvalin.welvalin.ui;
using welvalin.welvalin.util;
using Xunit;

namespace Game.Tests
{
    // The hero of level 1 as the game builds it (ActionInitPlayers from the characters data, with
    // the play components the level intro gives it), driven through the pad, the hit messages and
    // the triggers of the level's objects.
    public class EntityTests : IDisposable
    {
        private const float FrameTime = 0.04f;
        private const uint DoorKey = 7;

        private readonly string dataPath = Path.Combine(Path.GetTempPath(), "entity-tests-" + Guid.NewGuid().ToString("N"));
        private readonly Rewired.Joystick joystick;
        private readonly EntityController hero;
        private readonly HealthComponent health;
        private readonly CombatComponent combat;

        private PickableHealth healthPack;
        private PickableAmmoPack ammoPack;
        private InteractableSwitchForDoors doorSwitch;
        private OpenDoorsSlidingTrigger door;

        // A player with a pad goes from the menu into level 1 (A on Play, A on the first hero), which
        // holds a health pack, an ammo pack and a locked door with its switch; the intro plays to
        // its end, the player pressing A on the intro screen.
        public EntityTests()
        {
            Rewired.ReInput.Reset();
            joystick = Rewired.ReInput.ConnectJoystick("Pad");
            Assert.NotNull(TestCore.StartToMenu(dataPath));
            SceneManager.sceneLoaded += BuildLevelObjects;
            Press(EG_Gamepad.PC_ButtonA);
            Run(1f);
            Assert.True(EG_Core.GetInstance().GetScreen<CharacterSelectionScreen>().IsOpen);
            Press(EG_Gamepad.PC_ButtonA);
            for (float time = 0f; hero == null && time < 60f; time += 0.2f)
            {
                if (EG_Core.GetInstance().GetScreen<IntroCharactersScreen>().IsOpen)
                {
                    Press(EG_Gamepad.PC_ButtonA);
                }
                Run(0.2f);
                GameplayScene scene = EG_Core.GetInstance().CurrentScene as GameplayScene;
                EntityController first = scene?.GameplayController?.GetCharacters.FirstOrDefault();
                if (first != null && first.GetIComponents.Any(component => component is EntityInputActionsComponent))
                {
                    hero = first;
                }
            }
            Assert.NotNull(hero);
            Run(0.5f);
            health = Component<HealthComponent>();
            combat = Component<CombatComponent>();
        }

        public void Dispose()
        {
            SceneManager.sceneLoaded -= BuildLevelObjects;
            StandInEngine.Reset();
            Rewired.ReInput.Reset();
            // The level's observers stay in the game's static message tables: the next test starts without them.
            foreach (Type type in typeof(EG_Message).Assembly.GetTypes().Where(type => typeof(EG_Message).IsAssignableFrom(type) && !type.IsAbstract && !type.IsGenericType))
            {
                typeof(EG_MessagesController<>).MakeGenericType(type).GetMethod("ClearMessageTable", Type.EmptyTypes).Invoke(null, null);
            }
            Directory.Delete(dataPath, true);
        }

        [Fact]
        public void PoisonedHitTakesTheBulletsDamageThenThePoisonEachSecondItLasts()
        {
            AmmoPack poison = DataDDBB.GetInstance().GetPacksData.First(pack => pack.NameId == "Poison");
            ModifierData poisonData = poison.Data.Modifier.GetData;

            Hit(poison.Data.Damage, poison.Data.Modifier);
            Assert.Equal(health.GetInitialHealth + poison.Data.Damage + (int)poisonData.Value, health.GetHealth);

            Run(poisonData.TimeActive + 0.5f);
            Assert.Equal(health.GetInitialHealth + poison.Data.Damage + poisonData.TimeActive * (int)poisonData.Value, health.GetHealth);
        }

        [Fact]
        public void HitTakingHealthToZeroRunsTheDeathAndPostsPlayerDeadThenGameOver()
        {
            uint dead = uint.MaxValue;
            uint gameOver = uint.MaxValue;
            EG_MessagesController<EG_MessagePlayerDead>.AddObserver((int)GameEnums.MessageTypes.PlayerDead, message => dead = message.PlayerId);
            EG_MessagesController<EG_MessageGameover>.AddObserver((int)GameEnums.MessageTypes.GameOver, message => gameOver = message.PlayerId);

            Hit(-(health.GetHealth + 20));
            Run(0.2f);
            Assert.Equal(hero.IGetId, dead);
            Assert.Equal(uint.MaxValue, gameOver);
            Run(0.5f);

            Assert.Equal(hero.IGetId, gameOver);
            Assert.True(hero.IGetIsDead);
            Assert.False(hero.IsAlive);
        }

        [Fact]
        public void HealthPackPickedUpHealsByItsValueWhenThePlayerUsesIt()
        {
            Hit(-60);
            int hurt = health.GetHealth;
            Enter(healthPack.gameObject.GetComponentInChildren<DetectionComponentGO>().gameObject);
            Run(0.2f);
            Assert.Equal(hurt, health.GetHealth);

            Press(EG_Gamepad.PC_ButtonX);
            Assert.Equal(hurt + healthPack.GetHealthValue, health.GetHealth);
        }

        [Fact]
        public void AmmoPackPickedUpUnlocksTheNextAmmoSlotOnceItsTipIsClosed()
        {
            int slots = combat.GetTotalSlots();
            Enter(ammoPack.gameObject.GetComponentInChildren<DetectionComponentGO>().gameObject);
            Run(2f);
            TutorialScreen tip = EG_Core.GetInstance().GetScreen<TutorialScreen>();
            Assert.True(tip.IsOpen);
            Assert.Equal(slots, combat.GetTotalSlots());

            Press(EG_Gamepad.PC_ButtonA);
            Run(1f);
            Assert.False(EG_Core.GetInstance().GamePaused);
            Assert.Equal(slots + 1, combat.GetTotalSlots());
            Assert.Equal(slots + 1, DataDDBB.GetInstance().GetCurrentUserData.GetUser.GetTotalSlots);
        }

        [Fact]
        public void SwitchUnlocksItsDoorWhichThenSlidesOpenForTheHero()
        {
            Transform leaf = ((GameObject)Inspector.Get(door, "door1GO")).transform;
            Vector3 open = (Vector3)Inspector.Get(door, "endPositionDoor1");
            Enter(door.gameObject);
            Run(1.5f);
            Assert.Equal(Vector3.zero, leaf.localPosition);
            Exit(door.gameObject);

            Enter(doorSwitch.gameObject.GetComponentInChildren<DetectionComponentGO>().gameObject);
            Run(0.2f);
            Press(EG_Gamepad.PC_ButtonA);
            Run((float)Inspector.Get(doorSwitch, "interactionTime") + 0.5f);
            Assert.Equal(0u, door.GetKeyId);

            Enter(door.gameObject);
            Run(1.5f);
            Assert.Equal(open, leaf.localPosition);
        }

        [Fact]
        public void HeldTriggerFiresOneShotPerAttackRateFromAFullClip()
        {
            BaseWeapon gun = combat.GetCurrentWeapon();
            int clip = combat.GetCurrentAmmoFromWeapon();
            Assert.Equal(gun.WeaponStats.MaxBullets, clip);

            // At 0.04 s a frame, a shot goes out on the first frame at least AttackRate after the last.
            int framesPerShot = Mathf.CeilToInt(gun.WeaponStats.AttackRate / FrameTime);
            int heldFrames = 10 * framesPerShot;
            Hold(EG_Gamepad.PC_R2, 1f);
            Frames(heldFrames);
            Hold(EG_Gamepad.PC_R2, 0f);
            Frames(5);

            Assert.Equal(clip - heldFrames / framesPerShot, combat.GetCurrentAmmoFromWeapon());
        }

        // The shot that empties the clip starts a reload, so a held trigger fires exactly one clip
        // before the clip is full again.
        [Fact]
        public void HeldTriggerFiresOneClipThenTheEmptyClipReloadsInsteadOfFiring()
        {
            int clip = combat.GetCurrentAmmoFromWeapon();
            int shots = 0;
            EG_MessagesController<EG_MessagePlayerShoot>.AddObserver((int)GameEnums.MessageTypes.PlayerShoot, message => shots++);
            int ammo = clip;
            Hold(EG_Gamepad.PC_R2, 1f);
            for (int frame = 0; frame < 200 && combat.GetCurrentAmmoFromWeapon() <= ammo; frame++)
            {
                ammo = combat.GetCurrentAmmoFromWeapon();
                Frames(1);
            }
            Hold(EG_Gamepad.PC_R2, 0f);

            Assert.Equal(clip, shots);
            Assert.Equal(clip, combat.GetCurrentAmmoFromWeapon());
        }

        [Fact]
        public void ReloadButtonRefillsAPartlyUsedClip()
        {
            int clip = combat.GetCurrentAmmoFromWeapon();
            Hold(EG_Gamepad.PC_R2, 1f);
            Frames(10);
            Hold(EG_Gamepad.PC_R2, 0f);
            Frames(5);
            Assert.InRange(combat.GetCurrentAmmoFromWeapon(), 1, clip - 1);

            Press(EG_Gamepad.PC_R1);
            Assert.Equal(clip, combat.GetCurrentAmmoFromWeapon());
        }

        // A hit as BulletController posts it when an enemy's bullet reaches the hero: the damage,
        // then the modifier its ammo carries.
        private void Hit(int damage, Modifier modifier = null)
        {
            uint shooter = IdGenerator.GetNewUId();
            EG_MessageHitCharacters hit = new EG_MessageHitCharacters();
            hit.SetData(shooter, damage, hero.IGetId, 1f, hero.transform.position, Vector3.back, GameEnums.GroupTypes.Enemies, GameEnums.BulletNameType.Atlas);
            EG_MessagesController<EG_MessageHitCharacters>.Post((int)GameEnums.MessageTypes.HitCharacterReceived, hit);
            if (modifier != null)
            {
                EG_MessageHitModifierCharacters hitModifier = new EG_MessageHitModifierCharacters();
                hitModifier.SetData(shooter, hero.IGetId, damage, modifier, GameEnums.GroupTypes.Enemies, 0, 0.2f);
                EG_MessagesController<EG_MessageHitModifierCharacters>.Post((int)GameEnums.MessageTypes.HitCharacterWithModifierReceived, hitModifier);
            }
        }

        // The physics engine's part: the hero's collider entering or leaving a trigger.
        private void Enter(GameObject trigger)
        {
            Trigger(trigger, "OnTriggerEnter");
        }

        private void Exit(GameObject trigger)
        {
            Trigger(trigger, "OnTriggerExit");
        }

        private void Trigger(GameObject trigger, string message)
        {
            Collider body = hero.GetComponent<Collider>();
            foreach (MonoBehaviour behaviour in trigger.GetComponents<MonoBehaviour>())
            {
                for (Type type = behaviour.GetType(); type != typeof(MonoBehaviour); type = type.BaseType)
                {
                    MethodInfo method = type.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, new[] { typeof(Collider) }, null);
                    if (method != null)
                    {
                        method.Invoke(behaviour, new object[] { body });
                        break;
                    }
                }
            }
        }

        private void Press(int action)
        {
            Hold(action, 1f);
            Run(0.1f);
            Hold(action, 0f);
            Run(0.1f);
        }

        private void Hold(int action, float value)
        {
            foreach (Rewired.Player player in Holders())
            {
                player.SetAxis(action, value, joystick);
            }
        }

        // The pad's buttons reach the Rewired players that hold it: the system player in the menu,
        // the hero's player once the hero takes the pad.
        private IEnumerable<Rewired.Player> Holders()
        {
            Rewired.Player[] players = { Rewired.ReInput.players.GetSystemPlayer(), Rewired.ReInput.players.GetPlayer(0) };
            return players.Where(player => player.controllers.Joysticks.Contains(joystick));
        }

        private static void Run(float seconds)
        {
            Frames(Mathf.CeilToInt(seconds / FrameTime));
        }

        private static void Frames(int count)
        {
            for (int i = 0; i < count; i++)
            {
                StandInEngine.RunFrame(FrameTime);
            }
        }

        private T Component<T>() where T : BaseComponent
        {
            return (T)hero.GetIComponents.First(component => component is T);
        }

        // The level's tip screen, under the UI root's screens controller as the game's UI holds it.
        // The level's objects that these tests use, built with the level scene.
        private void BuildLevelObjects(Scene scene, LoadSceneMode mode)
        {
            if (!(EG_Core.GetInstance().CurrentScene is GameplayScene))
            {
                return;
            }
            int playerLayer = InspectorStorage.GetInstance().GetLayerNumber(Constants.NakedStrings.PlayerLayer);

            GameObject healthObject = NewPickable<PickableHealth>("HealthPack", 1, playerLayer, new Vector3(3f, 0f, 0f));
            healthPack = healthObject.GetComponent<PickableHealth>();
            GameObject ammoObject = NewPickable<PickableAmmoPack>("AmmoPack", 2, playerLayer, new Vector3(-3f, 0f, 0f));
            ammoPack = ammoObject.GetComponent<PickableAmmoPack>();
            Inspector.Set(ammoPack, "slotNum", DataDDBB.GetInstance().GetCurrentUserData.GetUser.GetTotalSlots + 1);

            GameObject doorObject = Scenes.NewObject("Door", typeof(OpenDoorsSlidingTrigger), typeof(BoxCollider));
            doorObject.transform.position = new Vector3(0f, 0f, 8f);
            door = doorObject.GetComponent<OpenDoorsSlidingTrigger>();
            Inspector.Set(door, "keyId", DoorKey);
            Inspector.Set(door, "doorTriggerCollider", doorObject.GetComponent<BoxCollider>());
            Inspector.Set(door, "endPositionDoor1", new Vector3(-2f, 0f, 0f));
            Inspector.Set(door, "endPositionDoor2", new Vector3(2f, 0f, 0f));
            Inspector.Set(door, "visuals", Placeholders.NewPart<ObjectVisualsDisableObjects>(doorObject, "Visuals"));
            Placeholders.Fill(door);

            GameObject switchObject = Scenes.NewObject("DoorSwitch", typeof(InteractableSwitchForDoors));
            switchObject.transform.position = new Vector3(2f, 0f, 6f);
            doorSwitch = switchObject.GetComponent<InteractableSwitchForDoors>();
            Inspector.Set(doorSwitch, "isActive", true);
            Inspector.Set(doorSwitch, "interactionTime", 0.5f);
            Inspector.Set(doorSwitch, "connectedDoor", new AbstractOpenDoors[] { door });
            Inspector.Set(doorSwitch, "detection", NewDetection(switchObject, playerLayer));
            Inspector.Set(doorSwitch, "objectVisuals", new ObjectVisualsBase[] { Placeholders.NewPart<ObjectVisualsDisableObjects>(switchObject, "Visuals") });
            Inspector.Set(doorSwitch, "hudView", NewHudView(switchObject));
            Placeholders.Fill(doorSwitch);

            healthObject.SetActive(true);
            ammoObject.SetActive(true);
            doorObject.SetActive(true);
            switchObject.SetActive(true);
        }

        private static GameObject NewPickable<T>(string name, uint id, int playerLayer, Vector3 position) where T : Pickable
        {
            GameObject go = Scenes.NewObject(name, typeof(T));
            go.transform.position = position;
            T pickable = go.GetComponent<T>();
            Inspector.Set(pickable, "isActive", true);
            Inspector.Set(pickable, "customId", id);
            Inspector.Set(pickable, "detection", NewDetection(go, playerLayer));
            Inspector.Set(pickable, "pickableUsage", new ObjectVisualsBase[] { Placeholders.NewPart<ObjectVisualsItem>(go, "Visuals") });
            Placeholders.Fill(pickable);
            return go;
        }

        private static DetectionComponentGO NewDetection(GameObject parent, int layer)
        {
            DetectionComponentGO detection = Placeholders.NewPart<DetectionComponentGO>(parent, "Detection", 0, typeof(SphereCollider));
            Inspector.Set(detection, "collisionLayer1", (LayerMask)(1 << layer));
            return detection;
        }

        // The prompt and progress bar over an interactable: their prefabs are kept as assets.
        private static HUDObjectsViewUI NewHudView(GameObject parent)
        {
            HUDObjectsViewUI view = Placeholders.NewPart<HUDObjectsViewUI>(parent, "HudView", 0);
            GameObject bar = Scenes.NewObject("ProgressBar", typeof(ProgressBarUI));
            Placeholders.FillUI(bar.GetComponent<ProgressBarUI>());
            GameObject prompt = Scenes.NewObject("InteractionPrompt");
            Placeholders.FillUI(Scenes.NewChild(prompt, "Text", typeof(HUDTextImage)).GetComponent<HUDTextImage>());
            bar.SetActive(true);
            prompt.SetActive(true);
            Inspector.Set(view, "progressBarGO", bar);
            Inspector.Set(view, "hudTextInteractionGO", prompt);
            Placeholders.Fill(view);
            return view;
        }
    }
}
