/*
 * Extends EG_ScreenBase with a gamepad navigation layer. It is created in InitDefault after the
 * base setup and enabled or disabled along with the base navigation whenever EG_Core reports that
 * a gamepad is in use. The Button_* methods are empty virtual hooks, taking a pressed flag and a
 * controller id, for subclasses to override. Because they are protected instance methods, they
 * also appear in the base class's reflected methods table.
 */
using welvalin.welvalin.util;

namespace welvalin.welvalin.ui
{
    public class EG_ScreenGamepad:EG_ScreenBase
    {
        protected EG_NavigationGamepad navigationGamepad;


        private PopupScreen popupScreenControllers;

        public override void InitDefault()
        {
            // base.InitDefault calls DisableControls through DefaultCloseScreen while
            // navigationGamepad is still null; the null check in DisableControls covers that call.
            base.InitDefault();

            navigationGamepad = new EG_NavigationGamepad();
            navigationGamepad.Init(EG_Singleton<EG_Core>.GetInstance().GetGamepad(),false);
        }

        public override void Destroy()
        {
            if (navigationGamepad != null)
            {
                navigationGamepad.Destroy();
                // Cleared before the base teardown; once this is null, DisableControls skips the
                // gamepad layer.
                navigationGamepad = null;
            }
            base.Destroy();
        }

        public override void EnableControls()
        {
            base.EnableControls();
            // Gamepad navigation is enabled only while EG_Core reports UseGamepad, and
            // navigationGamepad must already exist, so InitDefault has to have run.
            if (EG_Singleton<EG_Core>.GetInstance().UseGamepad)
            {
                navigationGamepad.EnableControls();
            }
        }

        public override void DisableControls()
        {
            base.DisableControls();
            // The base navigation is disabled first, so that still happens when there is no
            // EG_Core instance.
            if (EG_Singleton<EG_Core>.GetInstance() == null) return;
            if (EG_Singleton<EG_Core>.GetInstance().UseGamepad && navigationGamepad != null) navigationGamepad.DisableControls();
        }
       
        protected virtual void Button_UP(bool ispressed, int controllerId)
        {
        }
        protected virtual void Button_DOWN(bool ispressed, int controllerId)
        {
        }
        protected virtual void Button_LEFT(bool ispressed, int controllerId)
        {
        }
        protected virtual void Button_RIGHT(bool ispressed, int controllerId)
        {
        }
        protected virtual void Button_DPAD_UP(bool ispressed, int controllerId)
        {
        }
        protected virtual void Button_DPAD_DOWN(bool ispressed, int controllerId)
        {
        }
        protected virtual void Button_DPAD_LEFT(bool ispressed, int controllerId)
        {
        }
        protected virtual void Button_DPAD_RIGHT(bool ispressed, int controllerId)
        {
        }
        protected virtual void Button_A(bool ispressed, int controllerId)
        {
        }
        protected virtual void Button_B(bool ispressed, int controllerId)
        {
        }
        protected virtual void Button_X(bool ispressed, int controllerId)
        {
        }
        protected virtual void Button_Y(bool ispressed, int controllerId)
        {
        }
        protected virtual void Button_START(bool ispressed, int controllerId)
        {
        }
        protected virtual void Button_SELECT(bool ispressed, int controllerId)
        {
        }
        protected virtual void Button_RT(bool ispressed, int controllerIdr)
        {
        }
        protected virtual void Button_RB(bool ispressed, int controllerId)
        {
        }
        protected virtual void Button_LT(bool ispressed, int controllerId)
        {
        }
        protected virtual void Button_LB(bool ispressed, int controllerId)
        {
        }
        protected virtual void Button_L3(bool ispressed, int controllerId)
        {
        }
        protected virtual void Button_R3(bool ispressed, int controllerId)
        {
        }

        /// <summary>
        /// Forwards to the gamepad navigation, so InitDefault must have created it.
        /// </summary>
        public void SetNavigationExclusive(bool isexclusive,int gamepadId) {
            navigationGamepad.SetNavigationExclusive(isexclusive,gamepadId);
        }
      
      
    }
}
