// The hero's own means in level 1, played with the pad: grenades, the bars over the hero, the pause menu and cheat mode.
using System;
using System.IO;
using System.Linq;
using Host;
using UnityEngine.SceneManagement;
using ValriRix;
using welvalin;
using welvalin.welvalin.core;
using welvalin.welvalin.game;
using Xunit;
using static Game.Tests.Pad;

namespace Game.Tests
{
    /// <summary>
    /// Each test first plays level one past its intro through Pad, so the hero holds the pad.
    /// Internal state such as canRoll and the HUD sprite is read through Inspector.
    /// </summary>
    public class PlayerHudTests : PlayedTest
    {
        // A grenade's damage (Data/Ammo/Grenade.json) grows by a quarter when thrown.
        private const int GrenadeDamage = -25;

        [Fact]
        public void LtThrowsAGrenadeThatExplodesAndDamagesTheEnemyNearTheHeroThenR2AndLtActAgain()
        {
            // Index 0 of GetCharacters is taken as the hero the pad drives.
            EntityController hero = pad.PlayLevelOnePastTheIntro(dataPath).GetCharacters[0];
            HealthComponent enemy = Health(pad.MeetEnemy(hero));

            CombatComponent combat = hero.GetIComponents.OfType<CombatComponent>().Single();
            // L2 is the LT button; one press throws one grenade.
            pad.Press(EG_Gamepad.PC_L2);

            // Two are left after one throw, so the hero starts with three grenades.
            Assert.Equal(2, combat.GetCurrentAmmoFromSecondaryWeapon());
            Assert.Equal(enemy.GetInitialHealth, enemy.GetHealth);
            Assert.True(RunUntil(() => enemy.GetHealth != enemy.GetInitialHealth, 2f));
            // Health starts full, so after the blast it must equal the initial value plus
            // GrenadeDamage, for example 100 + (-25) = 75.
            Assert.Equal(enemy.GetInitialHealth + GrenadeDamage, enemy.GetHealth);

            // The throw ends with its animation: within 3 s R2 fires and LT throws again, until no grenade is left.
            bool Within3Seconds(int button, Func<bool> done)
            {
                // Holds the button and polls done each frame for up to 3 s, then releases and lets
                // 0.1 s pass so the next action starts from a released button.
                pad.Hold(button, 1f);
                bool acted = RunUntil(done, 3f);
                pad.Hold(button, 0f);
                Run(0.1f);
                return acted;
            }
            // Trace: with left = 1 the shot lowers the clip and LT brings the grenades from 2 to
            // 1; with left = 0 they go from 1 to 0.
            for (int left = 1; left >= 0; left--)
            {
                int clip = combat.GetCurrentAmmoFromWeapon();
                Assert.True(Within3Seconds(EG_Gamepad.PC_R2, () => combat.GetCurrentAmmoFromWeapon() < clip));
                Assert.True(Within3Seconds(EG_Gamepad.PC_L2, () => combat.GetCurrentAmmoFromSecondaryWeapon() == left));
            }
            // No grenade is left, so the count stays 0 and the condition never holds; false means
            // LT did nothing.
            Assert.False(Within3Seconds(EG_Gamepad.PC_L2, () => combat.GetCurrentAmmoFromSecondaryWeapon() != 0));
            int lastClip = combat.GetCurrentAmmoFromWeapon();
            // With the grenades spent, R2 must still fire the main weapon.
            Assert.True(Within3Seconds(EG_Gamepad.PC_R2, () => combat.GetCurrentAmmoFromWeapon() < lastClip));
        }

        [Fact]
        public void ARollSpendsTheStaminaBarAndTheHeroRollsAgainOnceItHasRefilled()
        {
            EntityController hero = pad.PlayLevelOnePastTheIntro(dataPath).GetCharacters[0];
            RollComponent roll = hero.GetIComponents.OfType<RollComponent>().Single();
            // staminaBarSpr is read from the hero's HUD object by reflection; its fillAmount is 1
            // when the bar is full.
            UISprite stamina = (UISprite)Inspector.Get(HudView(hero), "staminaBarSpr");
            pad.Hold(EG_Gamepad.PC_LAxisX, 1f);

            // L1 rolls; right after the press canRoll is false and the bar has started to drain.
            pad.Press(EG_Gamepad.PC_L1);
            Assert.False((bool)Inspector.Get(roll, "canRoll"));
            Assert.True(stamina.fillAmount < 1f);

            // The roll's clip lasts 1 s; without the bar the roll would wait for its 3.5 s fallback.
            Assert.True(RunUntil(() => (bool)Inspector.Get(roll, "canRoll"), 1.5f));
            // When canRoll comes back the bar has refilled to exactly 1.
            Assert.Equal(1f, stamina.fillAmount);
            pad.Press(EG_Gamepad.PC_L1);
            Assert.True(stamina.fillAmount < 1f);
        }

        [Fact]
        public void PauseOpensTheOptionsAndBackThenExitSavesAndReturnsToTheMenu()
        {
            pad.PlayLevelOnePastTheIntro(dataPath);
            string save = Path.Combine(dataPath, "gamedata.dat");
            // The timestamp of the save file before pausing, used to prove that exit writes it
            // again.
            DateTime saved = File.GetLastWriteTimeUtc(save);

            pad.Press(EG_Gamepad.PC_Start);
            Run(1f);
            Assert.True(Screen<PauseGameScreen>().IsOpen);
            // One row down from the first pause item leads to the in-game options.
            pad.Press(EG_Gamepad.PC_DPadDown);
            pad.Press(EG_Gamepad.PC_ButtonA);
            Run(1f);
            // The in-game options are a separate screen instance, named apart from the menu's
            // OptionsScreen.
            OptionsScreen options = EG_Core.GetInstance().GetScreen<OptionsScreen>("OptionsInGameScreen");
            Assert.True(options.IsOpen);

            pad.Press(EG_Gamepad.PC_ButtonB);
            Run(1f);
            Assert.False(options.IsOpen);
            Assert.True(Screen<PauseGameScreen>().IsOpen);
            // From where the cursor stands after options closes, two rows down is expected to
            // reach the exit item.
            pad.Press(EG_Gamepad.PC_DPadDown);
            pad.Press(EG_Gamepad.PC_DPadDown);
            pad.Press(EG_Gamepad.PC_ButtonA);

            // Up to 20 s of frames are allowed for the Menu scene to load.
            Assert.True(RunUntil(() => Screen<MenuScreen>().IsOpen, 20f));
            Assert.Equal("Menu", SceneManager.GetActiveScene().name);
            Assert.True(File.GetLastWriteTimeUtc(save) > saved);
        }

        [Fact]
        public void TheCheatSequenceOnThePadTurnsCheatModeOn()
        {
            pad.PlayLevelOnePastTheIntro(dataPath);
            // Cheat mode must be off before the sequence starts, so the final check shows the
            // sequence turned it on.
            Assert.False(JSManager.Instance.eltadexMode);

            // Nine presses in this exact order; each Press holds the action for 0.1 s and then
            // releases it for 0.1 s.
            foreach (int action in new[] { RewiredConsts.Action.JM_Down, RewiredConsts.Action.JM_Down, RewiredConsts.Action.JM_Up, RewiredConsts.Action.JM_Up,
                RewiredConsts.Action.JM_Right, RewiredConsts.Action.JM_Left, RewiredConsts.Action.JM_Right, RewiredConsts.Action.JM_Left, RewiredConsts.Action.JM_A })
            {
                pad.Press(action);
            }

            Assert.True(JSManager.Instance.eltadexMode);
        }

        private static HealthComponent Health(EntityController entity)
        {
            return entity.GetIComponents.OfType<HealthComponent>().Single();
        }

        /// <summary>
        /// Returns object because hudViewUI is only reachable by reflection, and callers read its
        /// fields the same way.
        /// </summary>
        private static object HudView(EntityController hero)
        {
            return Inspector.Get(hero.GetCharacterVisuals, "hudViewUI");
        }
    }
}
