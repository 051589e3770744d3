/*
 * Pauses the game and shows a "controller disconnected" popup on request, then unpauses and
 * records the last controller used once that popup is closed. Init has to run first: it caches the
 * popup screen and subscribes to the gamepad's connect and disconnect events. The paused state
 * lives both in a local flag and in the core's GamePaused flag, so the two always change together.
 * A separate list holds queued callbacks that can be added, cleared or destroyed.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using welvalin.welvalin.ui;
using welvalin.welvalin.util;
using UnityEngine;
using UnityEngine.UI;

namespace welvalin.welvalin.core {
    public class EG_GamepadDisconnectionModule {
        /// <summary>
        /// Queued callbacks wrapped in UserActions; 15 is only the starting capacity, not a limit.
        /// </summary>
        private readonly List<UserActions> userActions = new List<UserActions>(15);

        private bool isPaused;

        private PopupScreen popupScreenControllers;
        private EG_Gamepad gamepad;

        public int IdGamepadConnected { get; private set; }

        public bool GetIsPaused => isPaused;

        public bool GetPopupIsOpen => popupScreenControllers.IsOpen;

        public int GetLastControllerIdUsed => popupScreenControllers.GetLastControllerUsedId;

        public void Init(EG_Gamepad pad) {
            gamepad = pad;

            // The popup is looked up once and reused; Init(true) runs only if the screen has not
            // been initialised already.
            if (popupScreenControllers == null) {
                popupScreenControllers = EG_Core.GetInstance().GetScreen<PopupScreen>("PopupScreenControllersDisconnected");

                if (popupScreenControllers != null && !popupScreenControllers.WasInitiated) {
                    popupScreenControllers.Init(true);
                }
            }

            // Unsubscribing before subscribing keeps repeated Init calls from registering each
            // handler twice.
            gamepad.onJoystickConnected -= OnJoystickConnected;
            gamepad.onJoystickDisconnected -= OnJoystickDisconnected;
            gamepad.onJoystickConnected += OnJoystickConnected;
            gamepad.onJoystickDisconnected += OnJoystickDisconnected;
        }

        public void Destroy() {
            // With the reference null, ShowPopupGamepadToBeReplaced and ClosePopup return early
            // from now on.
            popupScreenControllers = null;

            for (int s = userActions.Count - 1; s > -1; s--) {
                userActions[s].Destroy();
            }

            userActions.Clear();
        }

        void Pause() {
            isPaused = true;
            EG_Core.GetInstance().GamePaused = true;
        }

        void UnPause() {
            isPaused = false;
            EG_Core.GetInstance().GamePaused = false;
        }

        public void ClearActions() {
            for (int i = 0; i < userActions.Count; i++) {
                userActions[i].Destroy();
            }

            userActions.Clear();
        }

        public void AddAction(Action callback) {
            UserActions action = new UserActions(callback);
            userActions.Add(action);
        }

        private void ResumeActions() {
            for (int i = 0; i < userActions.Count; i++) {
                userActions[i].ExecuteMethod();
            }

            userActions.Clear();
        }

        private void OnJoystickConnected(int id) {

        }

        private void OnJoystickDisconnected(int id) {
            
        }

        public void ShowPopupGamepadToBeReplaced(Action[] onpopupClosed) {
            // Returning when the popup is already open stops a second call from pausing again or
            // overwriting the callbacks.
            if (popupScreenControllers == null) return;
            if (popupScreenControllers.IsOpen) return;

            Pause();
            string buttonIcon = InspectorStorage.GetInstance().GetImageName("Button_A");
            // Every "%s" in the localised text is replaced with the button image name; "%s" has no
            // special meaning in a regex, so it matches literally.
            string message = Regex.Replace(EG_Core.GetInstance().GetString(Constants.NakedStrings.ControllerPressButtonToChangeGamepad), "%s", buttonIcon);

            popupScreenControllers.Configure(-1, EG_Core.GetInstance().GetString(Constants.NakedStrings.ControllerDisconnectedTitle),
                                            message, .5f, true, onpopupClosed);

            popupScreenControllers.OpenScreen(null);
        }

        public void ClosePopup() {
            if (popupScreenControllers == null) return;

            if (popupScreenControllers.IsOpen) {
                popupScreenControllers.CloseScreen(null);
            }

            // The id is read even if the popup was already closed, and the game is unpaused either
            // way.
            IdGamepadConnected = popupScreenControllers.GetLastControllerUsedId;
            UnPause();
        }

        private class UserActions {
            Action onActionToExecute;
            public UserActions(Action onActionToExecute) {
                this.onActionToExecute = onActionToExecute;
            }

            /// <summary>
            /// Nulling the callback turns any later ExecuteMethod call into a no-op through the
            /// null-conditional invoke.
            /// </summary>
            public void Destroy() {
                onActionToExecute = null;
            }

            public void ExecuteMethod() {
                onActionToExecute?.Invoke();
            }
        }

    }
}
