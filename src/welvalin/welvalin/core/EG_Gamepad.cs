/*
 * Abstract base for input handling. It holds dead-zone constants, the keyboard id, and action ids
 * taken from RewiredConsts.Action. It declares the abstract contract that a concrete subclass
 * fills in: controller assignment, player detection, map categories and per-update polling. Its
 * nested ControllerBase carries the state of a single controller, and by default its queries
 * report nothing pressed. Subclasses report input through the public Action fields, passing the
 * ControllerBase that holds the pressed button and axis values.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace welvalin.welvalin.core
{
    public abstract class EG_Gamepad
    {
        /// <summary>
        /// GetDeadZoneValue returns this general threshold, and GetDeadZoneJoystickValue returns
        /// the joystick threshold below it.
        /// </summary>
        public const float DEADZONE = 0.65f;
        public const float DEADZONEJOYSTICK = 0.22f;
        public const float DEADZONEMOUSE = 0.01f;

        /// <summary>
        /// CONTROLLERMOUSEID is defined as keyboardId, so the keyboard and the mouse share id 99.
        /// </summary>
        public const int keyboardId = 99;
        public const int MAXCONTROLLERS = 3;
        public const int CONTROLLERMOUSEID = keyboardId;

        /// <summary>
        /// Each PC_ constant aliases a RewiredConsts.Action id. These ints fit the buttonAction and
        /// axisId arguments of ControllerBase's GetButton methods and GetAxis. They are const, so
        /// the RewiredConsts values must be compile-time constants.
        /// </summary>
        public const int PC_LAxisX = RewiredConsts.Action.Horizontal;
        public const int PC_LAxisY = RewiredConsts.Action.Vertical;
        public const int PC_RAxisX = RewiredConsts.Action.HorizontalRight;
        public const int PC_RAxisY = RewiredConsts.Action.VerticalRight;
        public const int PC_Up = RewiredConsts.Action.Up;
        public const int PC_Down = RewiredConsts.Action.Down;
        public const int PC_Left = RewiredConsts.Action.Left;
        public const int PC_Right = RewiredConsts.Action.Right;
        public const int PC_DPadUp = RewiredConsts.Action.DpadUp;
        public const int PC_DPadDown = RewiredConsts.Action.DpadDown;
        public const int PC_DPadLeft = RewiredConsts.Action.DpadLeft;
        public const int PC_DPadRight = RewiredConsts.Action.DpadRight;
        public const int PC_ButtonA = RewiredConsts.Action.ButtonA;
        public const int PC_ButtonB = RewiredConsts.Action.ButtonB;
        public const int PC_ButtonX = RewiredConsts.Action.ButtonX;
        public const int PC_ButtonY = RewiredConsts.Action.ButtonY;
        public const int PC_R1 = RewiredConsts.Action.ButtonRB;
        public const int PC_L1 = RewiredConsts.Action.ButtonLB;
        public const int PC_R2 = RewiredConsts.Action.ButtonRT;
        public const int PC_L2 = RewiredConsts.Action.ButtonLT;
        public const int PC_R3 = RewiredConsts.Action.ButtonR3;
        public const int PC_L3 = RewiredConsts.Action.ButtonL3;
        /// <summary>
        /// PC_GlobalStart maps to the JoinGame action, which is separate from PC_Start and its
        /// Start action.
        /// </summary>
        public const int PC_GlobalStart = RewiredConsts.Action.JoinGame;

        public const int PC_Start = RewiredConsts.Action.Start;
        public const int PC_Select = RewiredConsts.Action.Select;

        [Serializable]
        public enum ControllerType
        {
            Keyboard = 0,
            Mouse = 1,
            Joystick = 2,
            Custom = 20
        }

        [Serializable]
        public enum Buttons
        {
            A = 0,
            B = 1,
            X = 2,
            Y = 3,
            RT = 4,
            LT = 5,
            RB = 6,
            LB = 7,
            R3 = 8,
            L3 = 9,
            START = 10,
            SELECT = 11,
            UP = 12,
            DOWN = 13,
            LEFT = 14,
            RIGHT = 15,
            DPAD_UP = 16,
            DPAD_DOWN = 17,
            DPAD_LEFT = 18,
            DPAD_RIGHT = 19,
            AXISLEFT = 20,
            AXISRIGHT = 21,
            NONE = 22
        }

        /// <summary>
		/// Button names.
		/// </summary>
		public static readonly string[] ButtonNames = new string[] {
            "Button_A", "Button_B", "Button_X", "Button_Y", "Button_RT", "Button_LT", "Button_RB", "Button_LB", "Button_R3", "Button_L3", "Button_START", "Button_SELECT",
            "Button_UP", "Button_DOWN", "Button_LEFT", "Button_RIGHT",
            "Button_DPAD_UP", "Button_DPAD_DOWN", "Button_DPAD_LEFT", "Button_DPAD_RIGHT",
            "Button_AXISLEFT", "Button_AXISRIGHT"
        };

        /// <summary>
        /// Subclasses invoke these. The ControllerBase argument carries button, pressed and the
        /// axis values at the time of the call.
        /// </summary>
        public Action<ControllerBase> onButtonPressed;
        public Action<ControllerBase> onButtonContinousPressed;
        /// <summary>
        /// Raised with an int, a bool and the ControllerType of the device involved.
        /// </summary>
        public Action<int, bool, ControllerType> onButtonStartToJoin;
        public Action<int> onButtonNoDirectionPressed; //This is for notifying that the player return to the initial position to be free to move in any direction
        /// <summary>
        /// The int passed to both connection events identifies the joystick.
        /// </summary>
        public Action<int> onJoystickConnected;
        public Action<int> onJoystickDisconnected;
        /// <summary>
        /// Both counters have protected setters, so only subclasses update them, typically while
        /// handling connection events.
        /// </summary>
        public int PreviousNumberOfControllers { get; protected set; }
        public int LastControllerDisconnected { get; protected set; }

        public float GetDeadZoneJoystickValue()
        {
            return DEADZONEJOYSTICK;
        }

        public float GetDeadZoneValue()
        {
            return DEADZONE;
        }

        /// <summary>
        /// Toggled through SetContinuousInput for subclasses to read. The protected update hooks
        /// take a separate continuousDetection flag.
        /// </summary>
        protected bool useContinuousInput;

        public void SetContinuousInput(bool _value)
        {
            useContinuousInput = _value;
        }

        public abstract int GetNumOfControllersAssigned();
        public abstract int GetNumOfSystemJoysticksAssigned();
        public abstract int GetFirstEmptyControllerId();

        public abstract void EnablePlayerDetectionOnStart();
        public abstract void DisablePlayerDetectionOnStart();

        /// <summary>
        /// Both flags are optional, so InitDefaultControls() means no keyboard and assignLastPlayer
        /// true.
        /// </summary>
        public abstract void InitDefaultControls(bool useKeyboard = false, bool assignLastPlayer = true);

        public abstract ControllerBase GetActiveController(int index);
        public abstract int GetFirstActiveControllerId();
        public abstract int GetDefaultControllerId();

        public abstract ControllerBase GetSystemController();

        public abstract int GetControllerIdUser(int index);
        /// <summary>
        /// These ulong ids are the kind of value stored in ControllerBase.controllerIDPairedUSer,
        /// which Init resets to 0.
        /// </summary>
        public abstract void SetControllerIdUser(ulong id);
        public abstract bool SetControllerToAnEmptyUserId(ulong id);
        public abstract bool SetControllerToUserId(int index, ulong id);
        public abstract void AddControllerToPlayer(int index, int playerid, bool isKeyboard = false);

        /// <summary>
        /// playerid defaults to -1, the same value ControllerBase.Init gives playerID for an
        /// unassigned controller.
        /// </summary>
        public abstract void AssignJoystickToPlayer(int id, int playerid = -1);
        public abstract void AssignKeyboardToPlayer(int id, int playerid = -1);
        public abstract void RemoveController(int id);

        public abstract void RemoveControllers();

        public abstract bool CheckIfAnyJoystickConnected();
        public abstract bool CheckIfKeyboardIsActive();

        /// <summary>
        /// The two protected update hooks are for subclass use only. UpdateInput is the public
        /// polling entry point.
        /// </summary>
        protected abstract void UpdateAnalogStick(int index, bool continuousDetection, Buttons axisType, Vector2 input, bool iskeyboard = false);

        protected abstract void UpdateJoystick(int index, bool continuousDetection, bool iskeyboard);

        public abstract void UpdateInput();

        /// <summary>
        /// Holds the state of one controller. The base queries return false or 0, so a plain
        /// subclass reports no input until it overrides them.
        /// </summary>
        public abstract class ControllerBase
        {
            public bool controllerIsValid;
            public bool movedAnalog;
            public int controllerID;
            public int channelID;
            public int playerID;
            public ulong controllerIDPairedUSer;
            public int userIdForGamepad;
            public int categoryId;

            public bool pressed;
            public Buttons button;
            public float analogAxisXValue;  // left/right
            public float analogAxisYValue;  // up/down
            public bool isKeyboard;
            public bool usingKeyboard;

            public double axisPressedTime;
            public double axisLeftStickPressedTime;
            public double axisRightStickPressedTime;
            public double axisButton1PressedTime;
            public double axisButton2PressedTime;
            public double axisButton3PressedTime;
            public double axisButton4PressedTime;

            /// <summary>
            /// Resets ids to -1, the paired user to 0 and the button to NONE. It leaves
            /// userIdForGamepad, usingKeyboard and the left and right stick timestamps unchanged,
            /// so those keep their values across a re-Init.
            /// </summary>
            public virtual void Init()
            {
                movedAnalog = false;
                controllerID = -1;
                channelID = -1;
                playerID = -1;
                controllerIDPairedUSer = 0;
                controllerIsValid = false;
                categoryId = -1;
                pressed = false;
                button = Buttons.NONE;
                analogAxisXValue = 0;
                analogAxisYValue = 0;
                axisPressedTime = 0;
                axisButton1PressedTime = 0;
                axisButton2PressedTime = 0;
                axisButton3PressedTime = 0;
                axisButton4PressedTime = 0;
                isKeyboard = false;
            }

            public virtual void Destroy()
            {
            }

            /// <summary>
            /// GetButtonDown, GetButtonUp, GetButton and GetButtonHeld all take an action id such
            /// as PC_ButtonA and answer false unless overridden.
            /// </summary>
            public virtual bool GetButtonDown(int buttonAction)
            {
                return false;
            }

            public virtual bool GetButtonUp(int buttonAction)
            {
                return false;
            }

            public virtual bool GetButton(int buttonAction)
            {
                return false;
            }

            public virtual bool GetButtonHeld(int buttonAction)
            {
                return false;
            }

            public virtual float GetAxis(int axisId)
            {
                return 0;
            }
        }

        /// <summary>
        /// BaseInit, Init and Destroy are empty hooks for subclasses to override.
        /// </summary>
        public virtual void BaseInit()
        {
        }

        public virtual void Init()
        {
        }

        public virtual void Destroy()
        {
        }

        /// <summary>
        /// The map-category methods do nothing in the base. EnableMapCategory("x", true) resolves
        /// to the bool overload, and EnableMapCategory("x", 2) resolves to the playerid overload.
        /// </summary>
        public virtual void EnableMapCategoryForAllSystem(string mapName, bool isActive)
        {
        }

        public virtual void EnableMapCategoryForAll(string mapName, bool isActive)
        {
        }

        public virtual void EnableMapCategoryForSystem(string mapName, bool isActive, bool isKeyboard = false)
        {
        }

        public virtual void EnableMapCategory(string mapName, bool isActive, bool isKeyboard = false)
        {
        }

        public virtual void EnableMapCategory(string mapName, int playerid, bool isActive = true, bool isKeyboard = false)
        {
        }

        /// <summary>
        /// The rebinding methods return false in the base, meaning nothing was replaced.
        /// </summary>
        public virtual bool ReplaceKey(string actionName, string categoryName, int playerIndex)
        {
            return false;
        }

        public virtual bool ReplaceButton(string actionName, string categoryName, int playerIndex)
        {
            return false;
        }

        public virtual bool ReplaceAxis(string actionName, string categoryName, int playerIndex, bool invertAxis)
        {
            return false;
        }

        /// <summary>
        /// The query methods from here on return null in the base, so callers must handle null when
        /// a subclass does not override them.
        /// </summary>
        public virtual string GetJoystickButtonPressed()
        {
            return null;
        }

        public virtual string GetAxisPressed(int playerId)
        {
            return null;
        }

        public virtual string GetKeyPressed()
        {
            return null;
        }

        public virtual string[] GetButtonsNames(ControllerType typeControl, string categoryName, int idPlayer)
        {
            return null;
        }

        public virtual List<string> GetAxisName(ControllerType typeControl, string categoryName, int idPlayer)
        {
            return null;
        }

        public virtual string[] GetDefaultNames()
        {
            return null;
        }
    }
}
