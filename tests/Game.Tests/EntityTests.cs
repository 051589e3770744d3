using System;
using System.IO;
using System.Linq;
using UnityEngine;
using welvalin;
using welvalin.welvalin.core;
using welvalin.welvalin.data;
using welvalin.welvalin.game;
using Xunit;

namespace Game.Tests
{
    // The hero of level 1 as the game builds it (ActionInitPlayers from the characters data, with
    // the play components the level intro gives it), driven through the pad and the hit messages.
    public class EntityTests : IDisposable
    {
        private const float FrameTime = 0.04f;

        private readonly string dataPath = Path.Combine(Path.GetTempPath(), "entity-tests-" + Guid.NewGuid().ToString("N"));
        private readonly Pad pad = new Pad();
        private readonly EntityController hero;
        private readonly HealthComponent health;
        private readonly CombatComponent combat;

        // A player with a pad goes from the menu into level 1 (A on Play, A on the first hero); the
        // intro plays to its end, the player pressing A on the intro screen.
        public EntityTests()
        {
            Assert.NotNull(TestCore.StartToMenu(dataPath));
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
        public void StayingInTheGasTrapTakesHealthToZeroRunsTheDeathAndPostsPlayerDeadThenGameOver()
        {
            uint dead = uint.MaxValue;
            uint gameOver = uint.MaxValue;
            EG_MessagesController<EG_MessagePlayerDead>.AddObserver((int)GameEnums.MessageTypes.PlayerDead, message => dead = message.PlayerId);
            EG_MessagesController<EG_MessageGameover>.AddObserver((int)GameEnums.MessageTypes.GameOver, message => gameOver = message.PlayerId);

            pad.WalkTo(hero, UnityEngine.Object.FindObjectOfType<TriggerGasTrap>().transform.position, 0.3f, 5f);
            Assert.True(Pad.RunUntil(() => dead != uint.MaxValue, 5f));
            Assert.Equal(hero.IGetId, dead);
            Assert.Equal(uint.MaxValue, gameOver);
            Run(0.5f);

            Assert.Equal(hero.IGetId, gameOver);
            Assert.Equal(0, health.GetHealth);
            Assert.True(hero.IGetIsDead);
            Assert.False(hero.IsAlive);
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

        private void Press(int action)
        {
            Hold(action, 1f);
            Run(0.1f);
            Hold(action, 0f);
            Run(0.1f);
        }

        private void Hold(int action, float value)
        {
            pad.Hold(action, value);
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
    }
}
