/*
 * Boot step that gets the core's MenuScreen, calls its Init and then marks itself complete.
 */
namespace welvalin {
	using global::welvalin.welvalin.core;

    public class ActionInitMenuScreen : EG_BootAction {
        protected override void DoStart() {
            MenuScreen screen = EG_Core.GetInstance().GetScreen<MenuScreen>();
            screen.Init();

            Complete();
        }
    }
}
