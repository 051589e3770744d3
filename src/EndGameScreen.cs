/*
 * Gamepad screen whose Init only turns off its navigation controls.
 */
using welvalin.welvalin.ui;

public class EndGameScreen : EG_ScreenGamepad
{
    public void Init()
    {
        navigationGamepad.DisableControls();
    }
}
