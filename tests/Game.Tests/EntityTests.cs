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
    // the play components the level intro gives it), driven through the pad.
    public class EntityTests : PlayedTest
    {
        private const float FrameTime = 0.04f;

        private readonly EntityController hero;
        private readonly CombatComponent combat;

        // A player with a pad goes from the menu into level 1 (A on Play, A on the first hero); the
        // intro plays to its end, the player pressing A on the intro screen.
        public EntityTests()
        {
            hero = pad.PlayLevelOnePastTheIntro(dataPath).GetCharacters[0];
            combat = hero.GetIComponents.OfType<CombatComponent>().Single();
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
            pad.Hold(EG_Gamepad.PC_R2, 1f);
            Frames(heldFrames);
            pad.Hold(EG_Gamepad.PC_R2, 0f);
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
            pad.Hold(EG_Gamepad.PC_R2, 1f);
            for (int frame = 0; frame < 200 && combat.GetCurrentAmmoFromWeapon() <= ammo; frame++)
            {
                ammo = combat.GetCurrentAmmoFromWeapon();
                Frames(1);
            }
            pad.Hold(EG_Gamepad.PC_R2, 0f);

            Assert.Equal(clip, shots);
            Assert.Equal(clip, combat.GetCurrentAmmoFromWeapon());
        }

        [Fact]
        public void ReloadButtonRefillsAPartlyUsedClip()
        {
            int clip = combat.GetCurrentAmmoFromWeapon();
            pad.Hold(EG_Gamepad.PC_R2, 1f);
            Frames(10);
            pad.Hold(EG_Gamepad.PC_R2, 0f);
            Frames(5);
            Assert.InRange(combat.GetCurrentAmmoFromWeapon(), 1, clip - 1);

            pad.Press(EG_Gamepad.PC_R1);
            Assert.Equal(clip, combat.GetCurrentAmmoFromWeapon());
        }

        private static void Frames(int count)
        {
            for (int i = 0; i < count; i++)
            {
                StandInEngine.RunFrame(FrameTime);
            }
        }
    }
}
