using Rewired;
using UnityEngine;
using welvalin.welvalin.core;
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
}
