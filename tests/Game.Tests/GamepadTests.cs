using Rewired;
using UnityEngine;
using welvalin.welvalin.core;
using welvalin.welvalin.game;
using Xunit;

namespace Game.Tests
{
    public class GamepadTests
    {
        private readonly EG_GamepadPC gamepad = new EG_GamepadPC();

        // As EG_Core starts it, and DefaultCoreScene sets the default controls after the boot.
        public GamepadTests()
        {
            StandInEngine.Reset();
            ReInput.Reset();
            gamepad.Init();
            gamepad.InitDefaultControls(false, true);
        }

        [Fact]
        public void JoystickConnectedLaterJoinsTheSystemPlayerUntilDisconnected()
        {
            Joystick pad = ReInput.ConnectJoystick("Pad");
            Assert.Equal(1, gamepad.GetNumOfSystemJoysticksAssigned());
            gamepad.InitDefaultControls(false, true);
            Assert.Equal(pad.id, gamepad.GetDefaultControllerId());

            ReInput.DisconnectJoystick(pad);
            Assert.Equal(0, gamepad.GetNumOfSystemJoysticksAssigned());
        }
    }

    public class GamepadPlayedTests : PlayedTest
    {
        // A stick that rests a little off centre is inside the deadzone: the hero stays put.
        [Fact]
        public void AStickDriftingInsideTheDeadzoneLeavesTheHeroStill()
        {
            EntityController hero = pad.PlayLevelOnePastTheIntro(dataPath).GetCharacters[0];
            Vector3 start = hero.transform.position;
            pad.Hold(EG_Gamepad.PC_LAxisX, 0.05f);
            Pad.Run(1f);
            Assert.True(Vector3.Distance(start, hero.transform.position) < 0.1f);
        }
    }
}
