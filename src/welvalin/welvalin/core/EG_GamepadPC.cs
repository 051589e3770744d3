/*
 * Binds Rewired Players and their joysticks, keyboard and mouse to a fixed array of controller
 * slots, and turns their input into the base gamepad's button, axis and join events. Slot 0 holds
 * the Rewired system Player, which InitDefaultControls fills with every connected device. Slots 1
 * and up get numbered Players through AddControllerToPlayer and the Assign methods, which move
 * devices off the system Player and then often rebuild slot 0. Init must run first to allocate the
 * slots and subscribe to Rewired connect and disconnect events. UpdateInput then polls valid slots
 * each frame, and the rebinding methods read keyInfo, which a poll method fills beforehand.
 */
using System.Collections.Generic;

using System.Linq;
using UnityEngine;
using System;

using Rewired;


namespace welvalin.welvalin.core
{
    public class EG_GamepadPC : EG_Gamepad
    {
        /// <summary>
        /// State for one slot: the Rewired Player it reads, plus fields inherited from
        /// ControllerBase that the outer class writes before each callback. The same instance goes
        /// to onButtonPressed and onButtonContinousPressed every time, so its fields describe only
        /// the most recent event raised for this slot.
        /// </summary>
        public class Controller : ControllerBase
        {
            /// <summary>
            /// Rewired Player this slot polls. Slot 0 gets the system Player and other slots get
            /// numbered Players. When it is null, GetButtonDown, GetButtonUp and GetAxis return
            /// false or 0 instead of reading Rewired.
            /// </summary>
            public Player playerControls;

            public override void Init()
            {
                base.Init();
                 
            }
            /// <summary>
            /// Input event delegate that InitDefaultControls, AddControllerToPlayer and the slot 0
            /// rebuilds register on a slot's Player with UpdateLoopType.Update. Keyboard or mouse
            /// input frees the Unity cursor and shows it, and joystick or custom controller input
            /// hides and locks it. The usingKeyboard flag limits this to one switch per change of
            /// device rather than one per event. Cursor is global, so a device change on any slot
            /// moves the cursor for the whole game.
            /// </summary>
            public void OnInputUpdate(Rewired.InputActionEventData data)
            {
                if (data.IsCurrentInputSource(Rewired.ControllerType.Keyboard) | data.IsCurrentInputSource(Rewired.ControllerType.Mouse))
                {
                    if (!usingKeyboard)
                    {
                        Cursor.lockState = CursorLockMode.None;
                        Cursor.visible = true;
                        usingKeyboard = true;
                        // Returning here skips the gamepad check below for the event that caused
                        // the switch.
                        return;
                    }

                }
                if (data.IsCurrentInputSource(Rewired.ControllerType.Joystick) || data.IsCurrentInputSource(Rewired.ControllerType.Custom))
                {
                    if (usingKeyboard)
                    {
                        Cursor.visible = false;
                        Cursor.lockState = CursorLockMode.Locked;
                        usingKeyboard = false;
                    }

                }
            }

            /// <summary>
            /// Drops the Player reference after the base cleanup, so any later GetButtonDown,
            /// GetButtonUp or GetAxis on this object returns false or 0.
            /// </summary>
            public override void Destroy()
            {
                base.Destroy();
                this.playerControls = null;
            }

            /// <summary>
            /// Edge read that is true only in the frame the action goes down. NormalButtons and
            /// UpdateJoystick rely on it for one-shot press events, and a slot without a Player
            /// reports false.
            /// </summary>
            public override bool GetButtonDown(int buttonAction)
            {
                if (playerControls == null)
                    return false;

                return playerControls.GetButtonDown(buttonAction);
            }

            public override bool GetButtonUp(int buttonAction)
            {
                if (playerControls == null)
                    return false;

                return playerControls.GetButtonUp(buttonAction);
            }

            /// <summary>
            /// Held-state read that is true every frame the action is down. ContinousButton uses it
            /// for repeating events. Unlike the reads around it there is no null guard, so
            /// playerControls must be set when this runs.
            /// </summary>
            public override bool GetButton(int buttonAction)
            {

                return playerControls.GetButton(buttonAction);


            }


            /// <summary>
            /// Returns the action's axis value from Rewired, or 0 with no Player. UpdateJoystick
            /// reads the four stick axes through here, and ContinousButton reads the two triggers.
            /// </summary>
            public override float GetAxis(int axis)
            {
                if (playerControls == null)
                    return 0.0f;

                return playerControls.GetAxis(axis);
            }


        }

		/// <summary>
		/// Slot array of MAXCONTROLLERS entries, created by Init and nulled by Destroy. Index 0 is
		/// the system slot, and the counting and search methods start at 1, so they see only player
		/// slots. A slot's array index is not its controllerID. GetActiveController and the Enable
		/// overload with playerid match controllerID, while AddControllerToPlayer,
		/// GetControllerIdUser and GetControllerMap take the index.
		/// </summary>
		private	Controller[] controllers;
        /// <summary>
        /// Result of the last poll made by GetKeyPressed, GetJoystickButtonPressed or
        /// GetAxisPressed. ReplaceKey, ReplaceButton and ReplaceAxis build the new binding from it,
        /// so a poll must run before the replace call. Each poll overwrites it even when nothing
        /// was pressed.
        /// </summary>
        private ControllerPollingInfo keyInfo;
        /// <summary>
        /// Gate for DetectPlayerWithStartButton, toggled by EnablePlayerDetectionOnStart and
        /// DisablePlayerDetectionOnStart. While it is false, no join event is raised.
        /// </summary>
        private bool detectPlayerwithStartButton;
    	/// <summary>
    	/// Joystick id found by the CurrentJoystick getter, and -1 until the getter first finds
    	/// one. GetAxisPressed polls this id, so it sees a joystick only after something has read
    	/// CurrentJoystick, which here is GetControllerMap for the joystick type.
    	/// </summary>
    	private int currentJoystickId = -1;
    
        /// <summary>
        /// Chooses where JoystickConnected puts a newly connected joystick: 0 sends it to the
        /// system Player, and any other value sends it to Rewired Player 0. AddControllerToPlayer
        /// sets it to 0 or 1 from the id of the Player it attaches. InitDefaultControls resets it
        /// to 0 when assignLastPlayer is true.
        /// </summary>
        public int lastDisconnectedPlayerId = 0;
	
        public bool ps4FreeSpace = false;

        /// <summary>
        /// Counts valid player slots and skips slot 0. For example, with slots 1 and 3 valid and
        /// the rest empty the result is 2, whatever slot 0 holds.
        /// </summary>
        public override int GetNumOfControllersAssigned()
        {
            int num = 0;

         
            for (int i = 1; i < controllers.Length; i++)
            {
                if (controllers[i].controllerIsValid)
                    num++;
            }

            return num;
        }

        /// <summary>
        /// Asks Rewired directly how many joysticks the system Player owns, without consulting the
        /// slot array. The count falls as AddControllerToPlayer moves joysticks to numbered
        /// Players.
        /// </summary>
        public override int GetNumOfSystemJoysticksAssigned()
        {           
            return ReInput.players.GetSystemPlayer().controllers.joystickCount;
        }

        /// <summary>
        /// Returns the array index of the first invalid player slot, or -1 when every slot from 1
        /// onward is valid. AddControllerToPlayer returns at once on -1, so this result can be
        /// passed straight to it.
        /// </summary>
        public override int GetFirstEmptyControllerId()
        {
            int result = -1;

            for (int i = 1; i < controllers.Length; i++)
            {
                if (!controllers[i].controllerIsValid)
                {
                    result = i;
                    break;
                }
            }

            return result;
        }

        public override void EnablePlayerDetectionOnStart()
        {
            detectPlayerwithStartButton = true;
        }

        public override void DisablePlayerDetectionOnStart()
        {
            detectPlayerwithStartButton = false;
        }

        /// <summary>
        /// Finds a slot by controllerID, not by array index, and slot 0 is scanned too. Slots reset
        /// by InitDefaultControls or RemoveController hold -1, so passing -1 returns the first such
        /// slot. With no match it returns a new Controller that is neither initialised nor stored,
        /// and its reads give false or 0 because it has no Player.
        /// </summary>
        public override ControllerBase GetActiveController(int index)
        {
            for (int i = 0; i < controllers.Length; i++)
            {
                if (controllers[i].controllerID == index)
                {
                    return controllers[i];
                }
            }

            return new Controller();
        }

        /// <summary>
        /// Returns the controllerID, not the index, of the first valid player slot from 1 upward,
        /// or -1 when none is valid.
        /// </summary>
        public override int GetFirstActiveControllerId()
        {
            for (int i = 1; i < controllers.Length; i++)
            {
                if (controllers[i].controllerIsValid)
                {
                    return controllers[i].controllerID;
                }
            }

            return -1;
        }

        public override ControllerBase GetSystemController()
        {
            return controllers[0];
        }

        /// <summary>
        /// The id is a joystick id, the keyboard id or CONTROLLERMOUSEID, depending on which branch
        /// of InitDefaultControls or of a slot 0 rebuild set it. It is -1 when none of them found a
        /// device.
        /// </summary>
        public override int GetDefaultControllerId()
        {
            return controllers[0].controllerID;
        }

        /// <summary>
        /// Creates and initialises every slot before subscribing, so a connect or disconnect
        /// handler always finds the array in place. Init and Destroy must be paired, because each
        /// Init adds the three handlers again.
        /// </summary>
        public override void Init()
        {
            base.Init();

            controllers = new Controller[MAXCONTROLLERS];
            for (int i = 0; i < MAXCONTROLLERS; i++)
            {
                controllers[i] = new Controller();
                controllers[i].Init();
            }

            // The connect handler hands new joysticks to a Player. The pre-disconnect handler
            // strips a leaving joystick and updates its slot while Rewired can still resolve it.
            // The disconnect handler only records the id.
            ReInput.ControllerConnectedEvent += JoystickConnected;
            ReInput.ControllerPreDisconnectEvent += JoystickPreDisconnected;
            ReInput.ControllerDisconnectedEvent += JoystickDisconnected;

        }

        /// <summary>
        /// Unsubscribes before tearing down the slots, because the pre-disconnect handler walks the
        /// array through RemoveController and would fail on a null array. Each slot then drops its
        /// Player, and the array is cleared and released. Any call that reads controllers between
        /// this and the next Init throws.
        /// </summary>
        public override void Destroy()
        {
            ReInput.ControllerConnectedEvent -= JoystickConnected;
            ReInput.ControllerPreDisconnectEvent -= JoystickPreDisconnected;
            ReInput.ControllerDisconnectedEvent -= JoystickDisconnected;
            if (controllers != null)
            {
                for (int i = 0; i < controllers.Length; i++)
                {
                    controllers[i].Destroy();
                }
                Array.Clear(controllers, 0, controllers.Length);
            }
            controllers = null;
            base.Destroy();

        }


        /// <summary>
        /// Resets the whole mapping to one shared system Player. Every Rewired device is taken back
        /// from other Players and every slot is emptied. Slot 0 then points at the system Player,
        /// with controllerID taken from the preferred device: a keyboard first when useKeyboard is
        /// true, otherwise the first joystick. When assignLastPlayer is true,
        /// lastDisconnectedPlayerId is reset so joysticks connected later also land on the system
        /// Player.
        /// </summary>
        public override void InitDefaultControls(bool useKeyboard = false, bool assignLastPlayer = true)
        {
            // Starts from an empty system Player so that its device list is exactly what the loop
            // below adds.
            ReInput.players.GetSystemPlayer().controllers.ClearAllControllers();
            if (assignLastPlayer)
            {
                lastDisconnectedPlayerId = 0;
            }

            // Walks every controller Rewired knows. The true argument removes each device from any
            // other Player as it is added, so numbered Players lose their devices here. The
            // keyboard and mouse are added by id 0, not by the loop variable's id.
            foreach (Rewired.Controller joystick in Rewired.ReInput.controllers.Controllers)
            {
                if (joystick.type == Rewired.ControllerType.Joystick)
                {
                    // Assign Joystick to System Player
                    ReInput.players.GetSystemPlayer().controllers.AddController<Rewired.Joystick>(joystick.id, true);
                    
                }

                if (joystick.type == Rewired.ControllerType.Keyboard)
                {
                    // Assign Keyboard to System Player
                    ReInput.players.GetSystemPlayer().controllers.AddController<Rewired.Keyboard>(0, true);
                }

                if (joystick.type == Rewired.ControllerType.Mouse)
                {
                    // Assign Mouse to System Player
                    ReInput.players.GetSystemPlayer().controllers.AddController<Rewired.Mouse>(0, true);
                }                
            }

            if (useKeyboard)
            {
                // Assign Keyboard to System Player
                ReInput.players.GetSystemPlayer().controllers.AddController<Rewired.Keyboard>(0, true);
                ReInput.players.GetSystemPlayer().controllers.AddController<Rewired.Mouse>(0, true);
            }
            
            // Ids and validity are cleared on every slot before slot 0 is filled. The Player
            // references and isKeyboard flags are left as they were, and UpdateInput skips these
            // slots while they are invalid. SetControllerToAnEmptyUserId can revalidate such a
            // slot if its kept Player holds joysticks.
            for (int i = 0; i<MAXCONTROLLERS; i++)
            {
                controllers[i].playerID = -1;
                controllers[i].controllerID = -1;
                controllers[i].controllerIsValid = false;
            }

            // Clearing the delegates before adding OnInputUpdate keeps repeated calls from
            // stacking the same handler on the system Player. The same clear-then-add pair appears
            // wherever a slot's Player is reassigned.
            controllers[0].playerControls = ReInput.players.GetSystemPlayer();            
            controllers[0].playerControls.ClearInputEventDelegates();
            controllers[0].playerControls.AddInputEventDelegate(controllers[0].OnInputUpdate, UpdateLoopType.Update);

            // Both values are read after the assignments above, so they describe what the system
            // Player now owns.
            int numjoystick = ReInput.players.GetSystemPlayer().controllers.Joysticks.Count;
            bool haskeyboard = false;
            haskeyboard = ReInput.players.GetSystemPlayer().controllers.hasKeyboard;
            // With useKeyboard, a keyboard wins and sets controllerID to CONTROLLERMOUSEID with
            // isKeyboard true, and a joystick is used only without one. Without useKeyboard, the
            // first joystick wins and the keyboard is the fallback with its own id. If neither
            // exists, slot 0 keeps the system Player but stays invalid with controllerID -1, so
            // UpdateInput skips it.
            if (useKeyboard)
            {
                if (ReInput.players.GetSystemPlayer().controllers.Keyboard != null)
                {
                    controllers[0].playerControls = ReInput.players.GetSystemPlayer();
                    controllers[0].playerControls.ClearInputEventDelegates();
                    controllers[0].playerControls.AddInputEventDelegate(controllers[0].OnInputUpdate, UpdateLoopType.Update);
                    controllers[0].controllerID = CONTROLLERMOUSEID;
                    controllers[0].controllerIsValid = true;
                    controllers[0].isKeyboard = true;
                }
                else if (numjoystick >0)
                {
                    controllers[0].playerControls = ReInput.players.GetSystemPlayer();
                    controllers[0].playerControls.ClearInputEventDelegates();
                    controllers[0].playerControls.AddInputEventDelegate(controllers[0].OnInputUpdate, UpdateLoopType.Update);
                    controllers[0].controllerID = ReInput.players.GetSystemPlayer().controllers.Joysticks[0].id;
                    controllers[0].controllerIsValid = true;
                    controllers[0].isKeyboard = false;
                }
            }
            else
            {
                if (numjoystick > 0)
                {
                    controllers[0].playerControls = ReInput.players.GetSystemPlayer();
                    controllers[0].playerControls.ClearInputEventDelegates();
                    controllers[0].playerControls.AddInputEventDelegate(controllers[0].OnInputUpdate, UpdateLoopType.Update);
                    controllers[0].controllerID = ReInput.players.GetSystemPlayer().controllers.Joysticks[0].id;
                    controllers[0].controllerIsValid = true;
                    controllers[0].isKeyboard = false;
                }
                else if (haskeyboard)
                {
                    controllers[0].playerControls = ReInput.players.GetSystemPlayer();
                    controllers[0].playerControls.ClearInputEventDelegates();
                    controllers[0].playerControls.AddInputEventDelegate(controllers[0].OnInputUpdate, UpdateLoopType.Update);
                    controllers[0].controllerID = ReInput.players.GetSystemPlayer().controllers.Keyboard.id;
                    controllers[0].controllerIsValid = true;
                    // The keyboard fallback still marks the slot as non-keyboard.
                    // UpdateAnalogStick therefore reads its sticks as axes rather than the mouse
                    // position, and CheckIfKeyboardIsActive does not count it.
                    controllers[0].isKeyboard = false;
                }
            }
        }

        /// <summary>
        /// Takes the id of the first joystick on the first slot that has any, and stores it in
        /// currentJoystickId. Slots with no Player are skipped.
        /// Once currentJoystickId is set it is never reset to -1 here, so later calls keep scanning
        /// with the old value.
        /// </summary>
        private Joystick CurrentJoystick
        {
            get {
                for (int i = 0; i < this.controllers.Length; i++)
                {
                    if (this.controllers[i].playerControls == null)
                    {
                        continue;
                    }
                    foreach (Rewired.Joystick controller in this.controllers[i].playerControls.controllers.Joysticks)
                    {
                        // Only the first joystick of each Player is read, so keyboard and mouse
                        // ids are never passed to GetJoystick.
                        this.currentJoystickId = controller.id;
                        break;
                    }
                    
                    // Once an id is known the scan stops at the first slot that has a Player. For
                    // example, with slot 0's system Player holding no joysticks and
                    // currentJoystickId already 5, the loop breaks at i = 0 and joystick 5 is
                    // looked up again.
                    if (this.currentJoystickId != -1)
                        break;
                }

                if (this.currentJoystickId != -1)
                {
                    return Rewired.ReInput.controllers.GetJoystick(this.currentJoystickId);
                }
                else
                {
                    this.currentJoystickId = -1;
                    return null;
                }
                
            }
        }

        /// <summary>
        /// A keyboard alone counts here: the result is false only when Rewired sees no joystick and
        /// no keyboard. GetAxisName uses this as its first gate.
        /// </summary>
        public override bool CheckIfAnyJoystickConnected()
        {
            if (ReInput.controllers.joystickCount == 0
                && ReInput.controllers.Keyboard == null)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// True when any slot, slot 0 included, has isKeyboard set. The keyboard fallbacks in
        /// InitDefaultControls and RemoveController leave isKeyboard false, so slots set up by them
        /// are not counted.
        /// </summary>
        public override bool CheckIfKeyboardIsActive()
        {
            for (int i = 0; i < this.controllers.Length; i++)
            {
                if(controllers[i].isKeyboard)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Finds the first map in a category for one device type on a slot's Player, where
        /// playerIndex is the array index. Keyboard maps use the Player's keyboard id. Joystick
        /// maps use the id from CurrentJoystick, which scans the slots in order rather than only
        /// this one. Mouse maps are looked up with id 0. Custom and other types return null, as do
        /// a missing Player or device.
        /// </summary>
        private ControllerMap GetControllerMap(int playerIndex, int mapCategoryId, Rewired.ControllerType type)
        {
            if (this.controllers[playerIndex].playerControls == null)
            {
                return null;
            }
            int controllerid = 0;
            switch (type)
            {

                case Rewired.ControllerType.Keyboard:
                    if (this.controllers[playerIndex].playerControls.controllers.hasKeyboard)
                    {
                        controllerid = this.controllers[playerIndex].playerControls.controllers.Keyboard.id;
                    }
                    else
                    {
                        return null;
                    }
                    break;
                case Rewired.ControllerType.Joystick:

                    if (this.controllers[playerIndex].playerControls.controllers.joystickCount > 0)
                    {
                        var joystick = this.CurrentJoystick;
                        if (joystick == null)
                        {
                            return null;
                        }
                        controllerid = joystick.id;
                    }
                    else
                    {
                        return null;
                    }
                    
                    break;
                default:
                    return null;

                // The mouse case sits after default, but C# matches cases by value, not by order,
                // so mouse types still reach it. It passes controllerid 0 because nothing above
                // set it for this type.
                case Rewired.ControllerType.Mouse:
                    return this.controllers[playerIndex].playerControls.controllers.maps.GetFirstMapInCategory(type, controllerid, mapCategoryId);
               
            }

            return this.controllers[playerIndex].playerControls.controllers.maps.GetFirstMapInCategory(type, controllerid, mapCategoryId);
        }

        /// <summary>
        /// Toggles every map of the named category on the system Player, whatever device type the
        /// map belongs to. Player slots are untouched; EnableMapCategoryForAll covers them.
        /// </summary>
        public override void EnableMapCategoryForAllSystem(string mapName, bool isActive)
        {
            if (controllers[0].playerControls == null)
            {
                return;
            }

            var allMaps = controllers[0].playerControls.controllers.maps.GetAllMapsInCategory(mapName);
            foreach (var map in allMaps)
            {
                                       
                map.enabled = isActive;

            }

        }

        /// <summary>
        /// Applies the same toggle to every player slot from 1 upward that has a Player, including
        /// invalid slots that kept one. The system Player is left as it is.
        /// </summary>
        public override void EnableMapCategoryForAll(string mapName, bool isActive)
        {
            for (int i = 1; i < controllers.Length; i++)
            {
                if (controllers[i].playerControls != null)
                {
                    var allMaps = controllers[i].playerControls.controllers.maps.GetAllMapsInCategory(mapName);
                    foreach (var map in allMaps)
                    {                                               
                        map.enabled = isActive;

                    }
                }
            }
        }

        /// <summary>
        /// Works on the system Player only and splits the maps by device. With isKeyboard true,
        /// only keyboard and mouse maps are toggled; otherwise every other map type is toggled,
        /// joystick and custom controller maps included. For example, isKeyboard false with
        /// isActive false disables the category's joystick maps while its keyboard maps stay on.
        /// </summary>
        public override void EnableMapCategoryForSystem(string mapName, bool isActive, bool isKeyboard = false)
        {
            if (controllers[0].playerControls == null)
            {
                return;
            }

            var allMaps = controllers[0].playerControls.controllers.maps.GetAllMapsInCategory(mapName);

            foreach (var map in allMaps)
            {
                if (isKeyboard)
                {
                    if (map.controllerType == Rewired.ControllerType.Keyboard || map.controllerType == Rewired.ControllerType.Mouse)
                    {
                        map.enabled = isActive;
                    }
                }
                else
                {
                    if (map.controllerType != Rewired.ControllerType.Keyboard && map.controllerType != Rewired.ControllerType.Mouse)
                    {
                        map.enabled = isActive;
                    }
                }
            }
        }

        /// <summary>
        /// Applies the device split of EnableMapCategoryForSystem to each player slot that has a
        /// Player; slot 0 is skipped.
        /// </summary>
        public override void EnableMapCategory(string mapName, bool isActive, bool isKeyboard = false)
        {
            for (int i = 1; i < controllers.Length; i++)
            {
                if (controllers[i].playerControls != null)
                {
                    var allMaps = controllers[i].playerControls.controllers.maps.GetAllMapsInCategory(mapName);

                    foreach (var map in allMaps)
                    {
                        if (isKeyboard)
                        {
                            if (map.controllerType == Rewired.ControllerType.Keyboard || map.controllerType == Rewired.ControllerType.Mouse)
                            {
                                map.enabled = isActive;
                            }
                        }
                        else
                        {
                            if (map.controllerType != Rewired.ControllerType.Keyboard && map.controllerType != Rewired.ControllerType.Mouse)
                            {
                                map.enabled = isActive;
                            }
                        }
                    }
                }
            }

        }

        /// <summary>
        /// Targets slots whose controllerID equals playerid, so the argument is a controller id,
        /// not a slot index or playerID. The value -1 means every player slot with a Player, as in
        /// the overload without playerid. More than one slot can match, and slot 0 is never
        /// considered.
        /// </summary>
        public override void EnableMapCategory(string mapName, int playerid, bool isActive, bool isKeyboard = false)
        {
            for (int i = 1; i < controllers.Length; i++)
            {
                if (playerid != -1)
                {
                    if (controllers[i].controllerID == playerid && controllers[i].playerControls != null)
                    {
                        var allMaps = controllers[i].playerControls.controllers.maps.GetAllMapsInCategory(mapName);

                        foreach (var map in allMaps)
                        {
                            if (isKeyboard)
                            {
                                if (map.controllerType == Rewired.ControllerType.Keyboard || map.controllerType == Rewired.ControllerType.Mouse)
                                {
                                    map.enabled = isActive;
                                }
                            }
                            else
                            {
                                if (map.controllerType != Rewired.ControllerType.Keyboard && map.controllerType != Rewired.ControllerType.Mouse)
                                {
                                    map.enabled = isActive;
                                }
                            }
                        }
                    }
                }
                else
                {
                    if (controllers[i].playerControls != null)
                    {
                        var allMaps = controllers[i].playerControls.controllers.maps.GetAllMapsInCategory(mapName);

                        foreach (var map in allMaps)
                        {
                            if (isKeyboard)
                            {
                                if (map.controllerType == Rewired.ControllerType.Keyboard || map.controllerType == Rewired.ControllerType.Mouse)
                                {
                                    map.enabled = isActive;
                                }
                            }
                            else
                            {
                                if (map.controllerType != Rewired.ControllerType.Keyboard && map.controllerType != Rewired.ControllerType.Mouse)
                                {
                                    map.enabled = isActive;
                                }
                            }
                        }
                    }
                }
            }

        }

        /// <summary>
        /// Attaches a numbered Rewired Player to slot index and moves devices to it; index -1 is
        /// ignored. With playerid 0 and isKeyboard true, the keyboard path picks the Player from
        /// the slot index. Every other call uses Rewired Player playerid and hands it all connected
        /// joysticks. PreviousNumberOfControllers grows by one each time a path completes.
        /// </summary>
        public override void AddControllerToPlayer(int index, int playerid, bool isKeyboard = false)
        {
            int id = index;
            if (id == -1)
                return;

            Player systemPlayer = ReInput.players.GetSystemPlayer();

            if (playerid == 0)
            {
                if (isKeyboard)
                {
                    var kb = systemPlayer.controllers.Keyboard;
                    // The keyboard path picks Rewired Player id - 1, so slot 1 gets Player 0 and
                    // slot 2 gets Player 1. Here playerid only becomes the slot's playerID.
                    var customPlayer = ReInput.players.GetPlayer(id - 1);                    
                    // The Player's id sets lastDisconnectedPlayerId: 9999999 gives 0, so later
                    // joysticks go to the system Player, and any other id gives 1, so they go to
                    // Rewired Player 0.
                    if (customPlayer.id == 9999999)
                    {
                        lastDisconnectedPlayerId = 0;
                    }
                    else
                    {
                        lastDisconnectedPlayerId = 1;
                    }
                    controllers[id].playerControls = customPlayer;
                    controllers[id].playerControls.ClearInputEventDelegates();
                    controllers[id].playerControls.AddInputEventDelegate(controllers[id].OnInputUpdate, UpdateLoopType.Update);
                    // Resolves to the private overload taking a Keyboard. That overload adds the
                    // system Player's keyboard and the mouse with removal from other Players, so
                    // the system Player loses them.
                    AssignKeyboardToPlayer(id, playerid, kb);
                    PreviousNumberOfControllers++;

                }
                else
                {
                    var joystick = systemPlayer.controllers.Joysticks.FirstOrDefault();
                    // Proceeds only if the system Player still owns a joystick or Rewired has a
                    // keyboard at all. Otherwise nothing changes and the counter is not increased.
                    if (joystick != null || ReInput.controllers.Keyboard != null)
                    {
                        var customPlayer = ReInput.players.GetPlayer(playerid);
                        if (customPlayer.id == 9999999)
                        {
                            lastDisconnectedPlayerId = 0;
                        }
                        else
                        {
                            lastDisconnectedPlayerId = 1;
                        }
                        // Marks the Rewired Player as playing. RemoveController and
                        // RemoveControllers clear this flag again through the slot's playerID.
                        customPlayer.isPlaying = true;
                        controllers[id].playerControls = customPlayer;
                        controllers[id].playerControls.ClearInputEventDelegates();
                        controllers[id].playerControls.AddInputEventDelegate(controllers[id].OnInputUpdate, UpdateLoopType.Update);
                        // Every connected joystick, not only the system Player's first, is moved
                        // to this Player, and each call also adds keyboard and mouse when a
                        // keyboard exists. The slot then ends with controllerID set to the
                        // Player's first joystick. With no joysticks the loop body never runs, so
                        // the slot keeps its new Player but gets no new id or validity.
                        foreach (var controller in ReInput.controllers.Joysticks)
                        {
                            AssignJoystickToPlayer(id, playerid, controller);
                        }
                        PreviousNumberOfControllers++;
                    }

                }
            }
            else
            {
                // Same flow as the non-keyboard branch above, for any playerid other than 0.
                var joystick = systemPlayer.controllers.Joysticks.FirstOrDefault();

                if (joystick != null || ReInput.controllers.Keyboard != null)
                {
                    var customPlayer = ReInput.players.GetPlayer(playerid);
                    if (customPlayer.id == 9999999)
                    {
                        lastDisconnectedPlayerId = 0;
                    }
                    else
                    {
                        lastDisconnectedPlayerId = 1;
                    }
                    customPlayer.isPlaying = true;
                    controllers[id].playerControls = customPlayer;
                    controllers[id].playerControls.ClearInputEventDelegates();
                    controllers[id].playerControls.AddInputEventDelegate(controllers[id].OnInputUpdate, UpdateLoopType.Update);
                    foreach (var controller in ReInput.controllers.Joysticks)
                    {
                        AssignJoystickToPlayer(id, playerid, controller);
                    }

                    PreviousNumberOfControllers++;
                }

            }
        }

        /// <summary>
        /// Clears the first valid player slot whose controllerID equals id. If that slot's Player
        /// still lists joystick id, the joystick is removed, the Rewired Player stops playing and
        /// the slot is emptied. If the Player has no joysticks but has a keyboard, the slot stays
        /// valid and takes the keyboard's id. Both paths rebuild slot 0 and return, so only the
        /// first matching slot is handled.
        /// </summary>
        public override void RemoveController(int id)
        {
            for (int i = 1; i < controllers.Length; i++)
            {
                if (controllers[i].controllerIsValid && controllers[i].playerControls != null && controllers[i].controllerID == id)
                {                  
                    // A Player whose joysticks do not include id falls through without any change,
                    // and the loop goes on to later slots.
                    if (controllers[i].playerControls.controllers.Joysticks.Count > 0)
                    {
                        var pController = controllers[i].playerControls.controllers.Joysticks.FirstOrDefault(o => o.id == id);
                        if (pController != null)
                        {
                            ReInput.players.GetPlayer(controllers[i].playerID).isPlaying = false;
                            controllers[i].playerControls.controllers.RemoveController<Rewired.Joystick>(id);
                            controllers[i].playerControls = null;
                            controllers[i].controllerID = -1;
                            controllers[i].playerID = -1;
                            controllers[i].controllerIsValid = false;
                            controllers[i].isKeyboard = false;

                            // Slot 0 is rebuilt after each removal: it takes the system Player's
                            // first joystick when there is one and is emptied otherwise.
                            // isKeyboard is cleared in both cases, so slot 0 stops being counted
                            // by CheckIfKeyboardIsActive.
                            if (ReInput.players.GetSystemPlayer().controllers.Joysticks.Count > 0)
                            {
                                controllers[0].playerControls = ReInput.players.GetSystemPlayer();
                                controllers[0].playerControls.ClearInputEventDelegates();
                                controllers[0].playerControls.AddInputEventDelegate(controllers[0].OnInputUpdate, UpdateLoopType.Update);
                                controllers[0].controllerID = controllers[0].playerControls.controllers.Joysticks[0].id;
                                controllers[0].controllerIsValid = true;
                            }
                            else
                            {
                                controllers[0].playerControls = null;
                                controllers[0].controllerID = -1;
                                controllers[0].controllerIsValid = false;
                            }
                            controllers[0].isKeyboard = false;

                            return;

                        }

                    }
                    else if(controllers[i].playerControls.controllers.hasKeyboard)
                    {
                        // Adding the keyboard again with removal from other Players leaves this
                        // Player as its only owner, the system Player included. The slot stays
                        // valid but with isKeyboard false, so its sticks are still read as axes.
                        controllers[i].playerControls.controllers.AddController(ReInput.controllers.Keyboard, true);
                        controllers[i].controllerID = controllers[i].playerControls.controllers.Keyboard.id;
                        controllers[i].controllerIsValid = true;
                        controllers[i].isKeyboard = false;

                        if (ReInput.players.GetSystemPlayer().controllers.Joysticks.Count > 0)
                        {
                            controllers[0].playerControls = ReInput.players.GetSystemPlayer();
                            controllers[0].playerControls.ClearInputEventDelegates();
                            controllers[0].playerControls.AddInputEventDelegate(controllers[0].OnInputUpdate, UpdateLoopType.Update);
                            controllers[0].controllerID = controllers[0].playerControls.controllers.Joysticks[0].id;
                            controllers[0].controllerIsValid = true;
                        }
                        else
                        {
                            controllers[0].playerControls = null;
                            controllers[0].controllerID = -1;
                            controllers[0].controllerIsValid = false;
                        }
                        controllers[0].isKeyboard = false;

                        return;

                    }

                }
            }
        }

        /// <summary>
        /// Empties every slot, slot 0 included, from the last index down. Slots whose Player has
        /// joysticks lose all of them, and slots with only a keyboard lose the keyboard instead.
        /// Invalid slots and slots without a Player are skipped. Devices are removed from the
        /// Players only and are not handed back to the system Player.
        /// </summary>
        public override void RemoveControllers()
        {

            for (int i = controllers.Length - 1; i > -1; i--)
            {
                if (controllers[i].controllerIsValid && controllers[i].playerControls != null)
                {
                    if (controllers[i].playerControls.controllers.Joysticks.Count > 0)
                    {
                        // Walking j downward keeps the indexes of joysticks not yet visited stable
                        // while RemoveController shrinks the list.
                        for (int j = controllers[i].playerControls.controllers.Joysticks.Count - 1; j > -1; j-- )
                        {
                            var pController = controllers[i].playerControls.controllers.Joysticks[j];
                            if (pController != null)
                            {
                                // This Player lookup uses playerID, so it runs before the slot is
                                // reset below. A slot without a playerID has no Player to update.
                                if (controllers[i].playerID != -1)
                                    ReInput.players.GetPlayer(controllers[i].playerID).isPlaying = false;
                                controllers[i].playerControls.controllers.RemoveController<Rewired.Joystick>(pController.id);


                            }
                        }
                        // The slot is reset only after every joystick has been removed.
                        controllers[i].playerControls = null;
                        controllers[i].controllerID = -1;
                        controllers[i].playerID = -1;
                        controllers[i].controllerIsValid = false;
                        
                    }
                    else if (controllers[i].playerControls.controllers.hasKeyboard)
                    {
                        if (controllers[i].playerID != -1)
                            ReInput.players.GetPlayer(controllers[i].playerID).isPlaying = false;
                        // The keyboard is removed by CONTROLLERMOUSEID, the id this class gives
                        // keyboard slots. isKeyboard is cleared only on this path.
                        controllers[i].playerControls.controllers.RemoveController<Rewired.Keyboard>(CONTROLLERMOUSEID);
                        controllers[i].playerControls = null;
                        controllers[i].controllerID = -1;
                        controllers[i].playerID = -1;
                        controllers[i].controllerIsValid = false;
                        controllers[i].isKeyboard = false;
                    }


                }
            }
        }
        /// <summary>
        /// Puts a custom controller on slot id's Player in place of its mouse and keyboard, then
        /// marks the slot valid with the given playerid. A null controller still marks the slot
        /// valid and keeps the old controllerID. Slot 0 is then rebuilt from the system Player's
        /// custom controllers rather than its joysticks.
        /// </summary>
        private void AssignCustomControllerToPlayer(int id, int playerid, CustomController controller)
        {

            if (controller != null)
            {
                if (controllers[id].playerControls.controllers.hasMouse)
                {
                    controllers[id].playerControls.controllers.RemoveController(controllers[id].playerControls.controllers.Mouse);
                }
                if (controllers[id].playerControls.controllers.hasKeyboard)
                {
                    controllers[id].playerControls.controllers.RemoveController(controllers[id].playerControls.controllers.Keyboard);
                }

                controllers[id].playerControls.controllers.AddController(controller, true);
                // controllerID becomes the Player's first listed custom controller, which is the
                // new one only if the Player had none before.
                controllers[id].controllerID = controllers[id].playerControls.controllers.CustomControllers[0].id;
            }

            controllers[id].playerID = playerid;

            controllers[id].controllerIsValid = true;
            controllers[id].isKeyboard = false;
            if (ReInput.players.GetSystemPlayer().controllers.CustomControllers.Count > 0)
            {
                controllers[0].playerControls = ReInput.players.GetSystemPlayer();
                controllers[0].playerControls.ClearInputEventDelegates();
                controllers[0].playerControls.AddInputEventDelegate(controllers[0].OnInputUpdate, UpdateLoopType.Update);
                controllers[0].controllerID = controllers[0].playerControls.controllers.CustomControllers[0].id;
                controllers[0].controllerIsValid = true;
            }
            else
            {
                controllers[0].playerControls = null;
                controllers[0].controllerID = -1;
                controllers[0].controllerIsValid = false;
            }
            controllers[0].isKeyboard = false;
        }

        /// <summary>
        /// Adds keyboard and mouse, when a keyboard exists, and then the joystick to slot id's
        /// Player, each taken from other Players. controllerID ends as the keyboard id when
        /// joystick is null. Otherwise it is the Player's first listed joystick, which need not be
        /// the one just added. The slot is marked valid and non-keyboard with the given playerid.
        /// </summary>
        private void AssignJoystickToPlayer(int id, int playerid, Joystick joystick)
        {
            if (ReInput.controllers.Keyboard != null)
            {                
                controllers[id].playerControls.controllers.AddController(Rewired.ReInput.controllers.Keyboard, true);
                controllers[id].playerControls.controllers.AddController(Rewired.ReInput.controllers.Mouse, true);
                controllers[id].controllerID = controllers[id].playerControls.controllers.Keyboard.id;
            }

            if (joystick != null)
            {
                controllers[id].playerControls.controllers.AddController(joystick, true);
                controllers[id].controllerID = controllers[id].playerControls.controllers.Joysticks[0].id;
                // Logs each assignment through Debug.LogError with the joystick name and the
                // Player id.
                Debug.LogError("ASSIGN JOYSTICK " + joystick.name + " TO PLAYER " + controllers[id].playerControls.id);
            }

            controllers[id].playerID = playerid;

            controllers[id].controllerIsValid = true;
            controllers[id].isKeyboard = false;
            // The joystick was just taken from the system Player, so moving its last one empties
            // slot 0 here. While the system Player still has joysticks, slot 0 points at its first
            // one, or at its keyboard when joystick is null.
            if (ReInput.players.GetSystemPlayer().controllers.Joysticks.Count > 0)
            {
                controllers[0].playerControls = ReInput.players.GetSystemPlayer();
                controllers[0].playerControls.ClearInputEventDelegates();
                controllers[0].playerControls.AddInputEventDelegate(controllers[0].OnInputUpdate, UpdateLoopType.Update);
                if (joystick == null)
                {
                    controllers[0].controllerID = controllers[0].playerControls.controllers.Keyboard.id;
                }
                else
                {
                    controllers[0].controllerID = controllers[0].playerControls.controllers.Joysticks[0].id;
                }
                
                controllers[0].controllerIsValid = true;
            }
            else
            {
                controllers[0].playerControls = null;
                controllers[0].controllerID = -1;
                controllers[0].controllerIsValid = false;
            }
            controllers[0].isKeyboard = false;


        }

        /// <summary>
        /// Gives slot id's Player the keyboard and the mouse with id CONTROLLERMOUSEID, removing
        /// both from other Players. The slot becomes a valid keyboard slot with controllerID
        /// CONTROLLERMOUSEID. Unlike the joystick overload, slot 0 is not rebuilt here.
        /// </summary>
        private void AssignKeyboardToPlayer(int id, int playerid, Keyboard keyboard)
        {
        
            controllers[id].playerControls.controllers.AddController(keyboard, true);
            controllers[id].playerControls.controllers.AddController<Rewired.Mouse>(CONTROLLERMOUSEID, true);
            controllers[id].controllerID = CONTROLLERMOUSEID;
            controllers[id].playerID = playerid;
            controllers[id].controllerIsValid = true;

            controllers[id].isKeyboard = true;
        }

        /// <summary>
        /// Moves the system Player's first joystick to slot id's Player and marks the slot valid as
        /// a joystick slot; the slot must already have a Player. The isPlaying flag set here
        /// belongs to the system Player, not the slot's Player. With no joystick on the system
        /// Player nothing changes. playerid -1 keeps the previous playerID, and slot 0 is not
        /// rebuilt.
        /// </summary>
        public override void AssignJoystickToPlayer(int id, int playerid = -1)
        {
            Player systemPlayer = ReInput.players.GetSystemPlayer();
            var joystick = systemPlayer.controllers.Joysticks.FirstOrDefault();
            if (joystick != null)
            {
                systemPlayer.isPlaying = true;
                controllers[id].playerControls.controllers.AddController(joystick, true);
                controllers[id].controllerID = joystick.id;
                controllers[id].controllerIsValid = true;
                controllers[id].isKeyboard = false;


                if (playerid != -1)
                {
                    controllers[id].playerID = playerid;
                }
            }

        }

        /// <summary>
        /// Turns slot id into a keyboard slot; the slot must already have a Player. Its Player's
        /// joysticks go back to the system Player. It then gets the system Player's keyboard and
        /// the mouse CONTROLLERMOUSEID without removing them from other Players, so the system
        /// Player keeps them too. playerid -1 keeps the old playerID.
        /// </summary>
        public override void AssignKeyboardToPlayer(int id, int playerid = -1)
        {
            var kb = ReInput.players.GetSystemPlayer().controllers.Keyboard;

           
            // Walking down keeps unvisited indexes valid while joysticks are removed. Each
            // joystick leaves this Player before the system Player takes it, with false so that no
            // other Player loses it.
            for (int i = controllers[id].playerControls.controllers.Joysticks.Count - 1; i > -1; i--)
            {
                var pController = controllers[id].playerControls.controllers.Joysticks[i];
                if (pController != null)
                {
                    controllers[id].playerControls.controllers.RemoveController<Joystick>(pController.id);
                    ReInput.players.GetSystemPlayer().controllers.AddController<Joystick>(pController.id, false);
                }
            }
            // The old keyboard and mouse are removed by the slot's current controllerID, which is
            // CONTROLLERMOUSEID when the slot was already a keyboard slot.
            controllers[id].playerControls.controllers.RemoveController<Keyboard>( controllers[id].controllerID);
            controllers[id].playerControls.controllers.RemoveController<Mouse>(controllers[id].controllerID);
            controllers[id].playerControls.controllers.AddController(kb, false);
            controllers[id].playerControls.controllers.AddController<Mouse>(CONTROLLERMOUSEID, false);

            controllers[id].controllerID = CONTROLLERMOUSEID;
            controllers[id].controllerIsValid = true;
            controllers[id].isKeyboard = true;
            if (playerid != -1)
            {
                controllers[id].playerID = playerid;
            }
        }

        /// <summary>
        /// Stores in the slot's categoryId the map category of the first joystick source currently
        /// driving the named action. The Player is looked up again by the id of the slot's Player.
        /// If no joystick source is active, categoryId is left as it was.
        /// </summary>
        private void SetCategoryIdForAction(int indexId, string name)
        {
            var prevAction = ReInput.players.GetPlayer(controllers[indexId].playerControls.id).GetCurrentInputSources(name);
            for (int i = 0; i < prevAction.Count; i++)
            {
                var input = prevAction[i];
                if (input.controllerType == Rewired.ControllerType.Joystick)
                {
                    var ccontroller = input.controllerMap;
                    controllers[indexId].categoryId = ccontroller.categoryId;

                    break;
                }

            }
        }

        /// <summary>
        /// Handles joysticks only; keyboard, mouse and custom connections return at once. The
        /// joystick is added with removal from other Players: to the system Player when
        /// lastDisconnectedPlayerId is 0, otherwise to Rewired Player 0. Only Rewired's lists
        /// change here. No slot's controllerID or validity is updated, so UpdateInput reaches the
        /// joystick only through a slot whose Player now has it.
        /// </summary>
        private void JoystickConnected(ControllerStatusChangedEventArgs args)
        {
            if (lastDisconnectedPlayerId == 0)
            {
                if (args.controllerType != Rewired.ControllerType.Joystick)
                    return;

                ReInput.players.GetSystemPlayer().controllers.AddController<Joystick>(args.controllerId, true);
            }
            else
            {

                if (args.controllerType != Rewired.ControllerType.Joystick)
                    return;

                ReInput.players.GetPlayer(0).controllers.AddController<Joystick>(args.controllerId, true);
            }
        }

        /// <summary>
        /// Joystick removal runs before the device is gone. It is taken away from every Player, and
        /// then the matching slot is updated while Rewired can still resolve its id.
        /// </summary>
        private void JoystickPreDisconnected(ControllerStatusChangedEventArgs args)
        {
            if (args.controllerType == Rewired.ControllerType.Joystick)
            {
                // when a joystick is about to be disconnected, remove it from all players

                ReInput.controllers.RemoveControllerFromAllPlayers(ReInput.controllers.GetController<Joystick>(args.controllerId), true);
            }
            else
            {
                return;
            }

            // After the removal above the slot's Player no longer lists this joystick, so
            // RemoveController keeps the slot on the Player's keyboard when it has one.
            RemoveController(args.controllerId);
            // The id is recorded after RemoveController, and JoystickDisconnected records it again
            // once the device is gone.
            LastControllerDisconnected = args.controllerId;
        }

        /// <summary>
        /// Post-disconnect step that only records the id; the slot work has already run in
        /// JoystickPreDisconnected.
        /// </summary>
        private void JoystickDisconnected(ControllerStatusChangedEventArgs args)
        {
            if (args.controllerType != Rewired.ControllerType.Joystick)
                return;
            
            LastControllerDisconnected = args.controllerId;        
        }

        /// <summary>
        /// Rebinds the first button map for actionName in the slot's keyboard map to the key kept
        /// in keyInfo by GetKeyPressed, with no modifier keys; playerIndex is a slot index. Returns
        /// false when the category name is unknown, the slot has no keyboard map, or no button map
        /// has the action. Otherwise it returns the result of ReplaceElementMap.
        /// </summary>
        public override bool ReplaceKey(string actionName, string categoryName, int playerIndex)
        {
            // The name is turned into an id and back into a category, so an unknown name ends in
            // the null check below.
            var categoryid = ReInput.mapping.GetMapCategoryId(categoryName);

            var category = ReInput.mapping.GetMapCategory(categoryid);
            if (category == null)
                return false;


            // GetControllerMap can return null when the slot has no Player or no keyboard.
            var controllerMap = GetControllerMap(playerIndex, category.id, Rewired.ControllerType.Keyboard);
            if (controllerMap == null)
                return false;

            var elementMap = controllerMap.GetFirstButtonMapWithAction(actionName);
            if (elementMap == null)
                return false;


            // The element map's id and action id select which binding is replaced, and keyInfo
            // supplies the new pole and key as they were polled.
            return (controllerMap.ReplaceElementMap(elementMap.id,
                                                   elementMap.actionId,
                                                   keyInfo.axisPole,
                                                   keyInfo.keyboardKey, ModifierKeyFlags.None));


        }



        /// <summary>
        /// Joystick counterpart of ReplaceKey. Element id and type come from keyInfo, as set by
        /// GetJoystickButtonPressed or GetAxisPressed. The map is found through CurrentJoystick, so
        /// it belongs to the joystick that scan finds.
        /// </summary>
        public override bool ReplaceButton(string actionName, string categoryName, int playerIndex)
        {
            var categoryid = ReInput.mapping.GetMapCategoryId(categoryName);

            var category = ReInput.mapping.GetMapCategory(categoryid);
            if (category == null)
                return false;


            var controllerMap = GetControllerMap(playerIndex, category.id, Rewired.ControllerType.Joystick);
            if (controllerMap == null)
                return false;
            var elementMap = controllerMap.GetFirstButtonMapWithAction(actionName);
            if (elementMap == null)
                return false;


            // AxisRange.Positive with no inversion binds the element as a positive-side,
            // uninverted input.
            return (controllerMap.ReplaceElementMap(elementMap.id,
                                                    elementMap.actionId,
                                                    keyInfo.axisPole,
                                                    keyInfo.elementIdentifierId,
                                                    keyInfo.elementType,
                                                    AxisRange.Positive, false));


        }

        /// <summary>
        /// Rebinds an axis over its full range, with optional inversion. The element map is the
        /// first axis map for actionName in the category's joystick map.
        /// </summary>
        public override bool ReplaceAxis(string actionName, string categoryName, int playerIndex, bool invertAxis)
        {
            var categoryid = ReInput.mapping.GetMapCategoryId(categoryName);

            var category = ReInput.mapping.GetMapCategory(categoryid);
            if (category == null)
                return false;


            // The as cast gives null for a map without axes, which ends in false just as a missing
            // map does.
            var controllerMap = GetControllerMap(playerIndex, category.id, Rewired.ControllerType.Joystick) as ControllerMapWithAxes;
            if (controllerMap == null)
                return false;
            var elementMap = controllerMap.GetFirstAxisMapWithAction(actionName);
            
            if (elementMap == null)
                return false;


            return (controllerMap.ReplaceElementMap(elementMap.id,
                                                      elementMap.actionId,
                                                      keyInfo.axisPole,
                                                      keyInfo.elementIdentifierId,
                                                      keyInfo.elementType,
                                                      AxisRange.Full, invertAxis));
        }


        /// <summary>
        /// Polls the keyboard and keeps in keyInfo the first pressed key other than AltGr. The
        /// key's name is returned, but Return and Escape give an empty string, as does no key.
        /// keyInfo keeps the polled key even when the name is not returned.
        /// </summary>
        public override string GetKeyPressed()
        {
            keyInfo = new ControllerPollingInfo();
            foreach (ControllerPollingInfo info in Rewired.ReInput.controllers.Keyboard.PollForAllKeys())
            {
                // The 0 check on keyInfo lets only the first qualifying key through; later keys
                // from the same poll are ignored.
                if (info.keyboardKey != KeyCode.AltGr && (int)keyInfo.keyboardKey == 0)
                {
                    keyInfo = info;
                }
            }

            if ((int)keyInfo.keyboardKey != 0 && keyInfo.keyboardKey != KeyCode.Return && keyInfo.keyboardKey != KeyCode.Escape)
            {
                return Rewired.Keyboard.GetKeyName(keyInfo.keyboardKey);
            }

            return string.Empty;
        }

        /// <summary>
        /// Polls every controller for buttons and returns the kept element's name. An axis element,
        /// or a controller named "Mouse", gives an empty string. The result stays in keyInfo for
        /// ReplaceButton.
        /// </summary>
        public override string GetJoystickButtonPressed()
        {
            keyInfo = new ControllerPollingInfo();
            foreach (ControllerPollingInfo info in Rewired.ReInput.controllers.polling.PollAllControllersForAllButtons())
            {
                // The test reads keyInfo, the value already kept, not the polled info. Whether a
                // poll result replaces it therefore depends on what the previous result held.
                if (keyInfo.elementIdentifierId != -1)
                {
                    keyInfo = info;
                }
            }

            if (keyInfo.elementType != ControllerElementType.Axis && keyInfo.controllerName != "Mouse")
            {
                return keyInfo.elementIdentifierName;
            }

            return string.Empty;
        }

        /// <summary>
        /// playerId is a slot index. The method polls that slot's Player for the first element
        /// going down on joystick currentJoystickId, so CurrentJoystick must have run before.
        /// Success returns the element name and leaves the result in keyInfo for ReplaceAxis;
        /// otherwise it returns an empty string.
        /// </summary>
        public override string GetAxisPressed(int playerId)
        {

            keyInfo = new ControllerPollingInfo();
            keyInfo =controllers[playerId].playerControls.controllers.polling.PollControllerForFirstElementDown(Rewired.ControllerType.Joystick, currentJoystickId);
            if(keyInfo.success)
                return keyInfo.elementIdentifierName;
            else return string.Empty;
        }

        /// <summary>
        /// Returns the button names of one device type's map in a category of slot idPlayer, or
        /// null for an unknown category or a missing map. typeControl is cast to
        /// Rewired.ControllerType by numeric value, so the two enums must keep the same numbering.
        /// </summary>
        public override string[] GetButtonsNames(ControllerType typeControl, string categoryName, int idPlayer)
        {
            var categoryid = ReInput.mapping.GetMapCategoryId(categoryName);

            var category = ReInput.mapping.GetMapCategory(categoryid);
            if (category == null)
                return null;

            var controllerMap = GetControllerMap(idPlayer, category.id, (Rewired.ControllerType)typeControl);

            if (controllerMap != null)
                return controllerMap.GetButtonNames();
            else
                return null;
        }

        /// <summary>
        /// Returns null when neither a joystick nor a keyboard exists. The axis list comes from the
        /// category map for the given device type, or null when there is no such map with axes.
        /// </summary>
        public override List<string> GetAxisName(ControllerType typeControl, string categoryName, int idPlayer)
        {
            if (!CheckIfAnyJoystickConnected())
                return null;

            var categoryid = ReInput.mapping.GetMapCategoryId(categoryName);

            var category = ReInput.mapping.GetMapCategory(categoryid);
            if (category == null)
                return null;

            var controllerMap = GetControllerMap(idPlayer, category.id, (Rewired.ControllerType)typeControl) as ControllerMapWithAxes;
            if (controllerMap == null)
                return null;
            List<string> result = new List<string>();
            // Each axis map adds its element name in map order, and duplicates are kept.
            foreach (var axis in controllerMap.AxisMaps)
            {
                result.Add(axis.elementIdentifierName);
            }
                
            return result;
        }

        /// <summary>
        /// Reads the system Player's keyboard map with controller id 0 and map id 1 through slot 0
        /// and returns its button names, or null when there is no such map. Slot 0 must have a
        /// Player.
        /// </summary>
        public override string[] GetDefaultNames()
        {
            var controllerMap = this.controllers[0].playerControls.controllers.maps.GetMap(Rewired.ControllerType.Keyboard, 0, 1);
            if (controllerMap != null)
                return controllerMap.GetButtonNames();
            else
                return null;
            
        }

        /// <summary>
        /// Takes an array index and returns that slot's controllerID, which is -1 for a slot that
        /// has been reset.
        /// </summary>
        public override int GetControllerIdUser(int index)
        {
            return this.controllers[index].controllerID;
        }

        /// <summary>
        /// Does nothing; the id is ignored.
        /// </summary>
        public override void SetControllerIdUser(ulong id)
        {           
        }

        /// <summary>
        /// Pairs a user id with the first invalid player slot whose Player still has joysticks.
        /// That slot becomes valid, with its Player's first joystick as controllerID. Returns false
        /// when no slot qualifies. Slots cleared by RemoveController have no Player and never
        /// qualify.
        /// </summary>
        public override bool SetControllerToAnEmptyUserId(ulong id)
        {
            bool result = false;

            for (int i = 1; i < controllers.Length; i++)
            {
                if (!controllers[i].controllerIsValid)
                {
                    if(controllers[i].playerControls != null && controllers[i].playerControls.controllers.Joysticks.Count > 0)
                    {
                        controllers[i].controllerIDPairedUSer = id;
                        controllers[i].controllerID = controllers[i].playerControls.controllers.Joysticks[0].id;
                        controllers[i].controllerIsValid = true;
                        result = true;
                        break;
                    }                    
                }
            }

            return result;
        }

        /// <summary>
        /// Same pairing for one slot. index must be at least 1 and inside the array, and the slot
        /// must have a Player with joysticks. Unlike the method above, it also re-pairs a slot that
        /// is already valid.
        /// </summary>
        public override bool SetControllerToUserId(int index, ulong id)
        {
            if (index >= 1 && index < controllers.Length)
                if (controllers[index].playerControls != null && controllers[index].playerControls.controllers.Joysticks.Count > 0)
                {
                    controllers[index].controllerIDPairedUSer = id;
                    controllers[index].controllerID = controllers[index].playerControls.controllers.Joysticks[0].id;
                    controllers[index].controllerIsValid = true;

                    return true;
                }
            return false;
        }

        /// <summary>
        /// Turns one stick vector into events. In continuous mode, keyboard slots send the mouse
        /// screen position instead of the stick. Joystick slots send a deadzoned, rescaled vector,
        /// or an empty axis event every frame inside the deadzone. Otherwise only the left stick
        /// counts, and it acts as a digital pad: one direction event per push, with no release
        /// event.
        /// </summary>
        protected override void UpdateAnalogStick(int index, bool continuousDetection, Buttons axisType, Vector2 input, bool iskeyboard = false)
        {
            Vector2 analog = input;

            if (continuousDetection)
            {

                if (iskeyboard)
                {
                    analog = controllers[index].playerControls.controllers.Mouse.screenPosition;
                    ButtonAxisAction(index, analog, axisType);
                }
                else
                {
                    // Inside DEADZONEJOYSTICK the vector is zeroed and ButtonEmptyAxisAction
                    // resets the axis, so listeners see a released stick.
                    if (analog.magnitude < DEADZONEJOYSTICK)
                    {
                        analog = Vector2.zero;
                        ButtonEmptyAxisAction(index, axisType);
                    }
                    else
                    {
                        // The value is rescaled so it starts at 0 just past the deadzone. For
                        // example, with DEADZONEJOYSTICK at 0.1, a magnitude of 0.5 becomes (0.5 -
                        // 0.1) / 0.78 ≈ 0.51. UpdateJoystick passes the raw stick vectors, so the
                        // magnitude here reflects how far the stick is pushed.
                        analog = analog.normalized * ((analog.magnitude - DEADZONEJOYSTICK) / 0.78f);
                        ButtonAxisAction(index, analog, axisType);

                    }
                }

            }
            else
            {
                // Back inside DEADZONE the movedAnalog latch is cleared, which lets the next push
                // raise a new direction event.
                if (analog.magnitude < DEADZONE && axisType == Buttons.AXISLEFT)
                {
                    controllers[index].movedAnalog = false;
                    analog = Vector2.zero;
                    controllers[index].axisLeftStickPressedTime = 0.0;

                }
                else if (analog.magnitude >= DEADZONE && axisType == Buttons.AXISLEFT)
                {
                    // For example, if DEADZONE were 0.2, a raw (0.32, 0.24) with magnitude 0.4
                    // becomes (0.8, 0.6) × (0.2 / 0.35000002) ≈ (0.46, 0.34). The direction tests
                    // below compare this rescaled value against DEADZONE.
                    analog = analog.normalized * ((analog.magnitude - DEADZONE) / 0.35000002f);
                    controllers[index].axisLeftStickPressedTime = 1.0;

                    // Horizontal wins over vertical: in the example above |x| ≈ 0.46 exceeds 0.2,
                    // so RightAction fires and y is not examined. axisLeftStickPressedTime ends as
                    // 0 for horizontal pushes and 1 for all others.
                    if (Mathf.Abs(analog.x) > DEADZONE)
                    {
                        controllers[index].axisLeftStickPressedTime = 0.0;
                        if (Mathf.Sign(analog.x) == 1)
                        {
                            // movedAnalog latches after the first event, so holding the stick does
                            // not repeat the event until the stick returns inside DEADZONE.
                            if (!controllers[index].movedAnalog)
                            {
                                controllers[index].movedAnalog = true;
                                RightAction(index, true);
                            }

                        }
                        else if (Mathf.Sign(analog.x) == -1)
                        {
                            if (!controllers[index].movedAnalog)
                            {
                                controllers[index].movedAnalog = true;
                                LeftAction(index, true);
                            }
                        }
                    }
                    else if (Mathf.Abs(analog.y) > DEADZONE)
                    {
                        if (Mathf.Sign(analog.y) == 1)
                        {
                            if (!controllers[index].movedAnalog)
                            {
                                controllers[index].movedAnalog = true;
                                UpAction(index, true);
                            }
                        }
                        else if (Mathf.Sign(analog.y) == -1)
                        {
                            if (!controllers[index].movedAnalog)
                            {
                                controllers[index].movedAnalog = true;
                                DownAction(index, true);
                            }
                        }
                    }


                }
            }

        }

        /// <summary>
        /// Per-frame poll of one slot: both sticks first, then held and released buttons, then edge
        /// presses, then Start and Select. The continuous events for a frame are therefore raised
        /// before the one-shot ones.
        /// </summary>
        protected override void UpdateJoystick(int index, bool continuousDetection, bool iskeyboard)
        {
            Vector2 analogRight;
            analogRight.x = controllers[index].GetAxis(PC_RAxisX);
            analogRight.y = controllers[index].GetAxis(PC_RAxisY);


            // Stick vectors are passed unnormalised, so the analog value carries both direction
            // and how far the stick is pushed.
            UpdateAnalogStick(index, continuousDetection, Buttons.AXISRIGHT, analogRight, iskeyboard);


            Vector2 analogLeft;
            analogLeft.x = controllers[index].GetAxis(PC_LAxisX);
            analogLeft.y = controllers[index].GetAxis(PC_LAxisY);

            UpdateAnalogStick(index, continuousDetection, Buttons.AXISLEFT, analogLeft, iskeyboard);
            ContinousButton(index);
           

            NormalButtons(index);

            // Start and Select report presses only; no release event is raised for either.
            if (controllers[index].GetButtonDown(PC_Start))
            {
                ButtonStartAction(index, true);
            }
            if (controllers[index].GetButtonDown(PC_Select))
            {
                ButtonSelectAction(index, true);
            }
        }

        /// <summary>
        /// Raises continuous events. Each frame a direction, D-pad, face or shoulder button is held
        /// it sends true, and on release it sends false for all but the D-pad, which has no release
        /// step here. The triggers are read as axes after that.
        /// </summary>
        private void ContinousButton(int index)
        {
            if (controllers[index].GetButton(PC_Up))
            {
                UpActionContinous(index, true);

            }
            if (controllers[index].GetButton(PC_Down))
            {
                DownActionContinous(index, true);
            }
            if (controllers[index].GetButton(PC_Left))
            {
                LeftActionContinuous(index, true);
            }
            if (controllers[index].GetButton(PC_Right))
            {
                RightActionContinous(index, true);

            }
            if (controllers[index].GetButton(PC_DPadUp))
            {
                UpDpadActionContinous(index, true);
            }
            if (controllers[index].GetButton(PC_DPadDown))
            {
                DownDpadActionContinous(index, true);
            }
            if (controllers[index].GetButton(PC_DPadLeft))
            {
                LeftDpadActionContinuous(index, true);

            }
            if (controllers[index].GetButton(PC_DPadRight))
            {
                RightDpadActionContinous(index, true);
            }
            if (controllers[index].GetButton(PC_ButtonA))
            {
                ButtonAActionContinous(index, true);
            }
            if (controllers[index].GetButton(PC_ButtonB))
            {
                ButtonBActionContinous(index, true);
            }
            if (controllers[index].GetButton(PC_ButtonX))
            {
                ButtonXActionContinous(index, true);
            }
            if (controllers[index].GetButton(PC_ButtonY))
            {
                ButtonYActionContinous(index, true);
            }
            if (controllers[index].GetButton(PC_R1))
            {
                ButtonR1ActionContinous(index, true);
            }
            if (controllers[index].GetButton(PC_L1))
            {
                ButtonL1ActionContinous(index, true);
            }
            if (controllers[index].GetButtonUp(PC_Up))
            {
                UpActionContinous(index, false);

            }
            if (controllers[index].GetButtonUp(PC_Down))
            {
                DownActionContinous(index, false);
            }
            if (controllers[index].GetButtonUp(PC_Left))
            {
                LeftActionContinuous(index, false);
            }
            if (controllers[index].GetButtonUp(PC_Right))
            {
                RightActionContinous(index, false);

            }
            if (controllers[index].GetButtonUp(PC_ButtonA))
            {
                ButtonAActionContinous(index, false);
            }
            if (controllers[index].GetButtonUp(PC_ButtonB))
            {
                ButtonBActionContinous(index, false);
            }
            if (controllers[index].GetButtonUp(PC_ButtonX))
            {
                ButtonXActionContinous(index, false);
            }
            if (controllers[index].GetButtonUp(PC_ButtonY))
            {
                ButtonYActionContinous(index, false);
            }
            if (controllers[index].GetButtonUp(PC_L1))
            {
                ButtonL1ActionContinous(index, false);
            }
            if (controllers[index].GetButtonUp(PC_R1))
            {
                ButtonR1ActionContinous(index, false);
            }

            // Triggers act as buttons past 0.5 through the one-shot ButtonR2Action, which
            // therefore fires every frame while held. The stored raw active time gates the release
            // branch. For example, value 0.7 fires a press and stores the time; a later 0.3 with a
            // stored time above 0 fires a release and stores the new time. Releases repeat until
            // the stored time reads 0, and exactly 0.5 matches neither branch.
            float R2pressed_value = controllers[index].GetAxis(PC_R2);
            if (R2pressed_value > 0.5f)
            {
                ButtonR2Action(index, true);
                controllers[index].axisButton1PressedTime = controllers[index].playerControls.GetAxisRawTimeActive(PC_R2);

            }
            else if (R2pressed_value < 0.5f && controllers[index].axisButton1PressedTime > 0.0)
            {
                ButtonR2Action(index, false);
                controllers[index].axisButton1PressedTime = controllers[index].playerControls.GetAxisRawTimeActive(PC_R2);
            }

            // Left trigger, with the same rules applied through axisButton2PressedTime.
            float L2pressed_value = controllers[index].GetAxis(PC_L2);
            if (L2pressed_value > 0.5f)
            {
                ButtonL2Action(index, true);
                controllers[index].axisButton2PressedTime = controllers[index].playerControls.GetAxisRawTimeActive(PC_L2);

            }
            else if (L2pressed_value < 0.5f  && controllers[index].axisButton2PressedTime > 0.0)
            {
                ButtonL2Action(index, false);
                controllers[index].axisButton2PressedTime = controllers[index].playerControls.GetAxisRawTimeActive(PC_L2);
            }
        }

        /// <summary>
        /// Raises one-shot events from Rewired button edges. Directions and D-pad report presses
        /// only, while face, shoulder, stick-click and trigger buttons also report releases. A
        /// trigger can reach ButtonR2Action or ButtonL2Action both from here and from
        /// ContinousButton in the same frame.
        /// </summary>
        private void NormalButtons(int index)
        {
            if (controllers[index].GetButtonDown(PC_Up))
            {
                UpAction(index, true);

            }
            if (controllers[index].GetButtonDown(PC_Down))
            {
                DownAction(index, true);
            }
            if (controllers[index].GetButtonDown(PC_Left))
            {
                LeftAction(index, true);
            }
            if (controllers[index].GetButtonDown(PC_Right))
            {
                RightAction(index, true);

            }
            if (controllers[index].GetButtonDown(PC_DPadUp))
            {
                UpDpadAction(index, true);
            }
            if (controllers[index].GetButtonDown(PC_DPadDown))
            {
                DownDpadAction(index, true);
            }
            if (controllers[index].GetButtonDown(PC_DPadLeft))
            {
                LeftDpadAction(index, true);

            }
            if (controllers[index].GetButtonDown(PC_DPadRight))
            {
                RightDpadAction(index, true);
            }
            if (controllers[index].GetButtonDown(PC_ButtonA))
            {
                ButtonAAction(index, true);
            }
            if (controllers[index].GetButtonDown(PC_ButtonB))
            {
                ButtonBAction(index, true);
            }
            if (controllers[index].GetButtonDown(PC_ButtonX))
            {
                ButtonXAction(index, true);
            }
            if (controllers[index].GetButtonDown(PC_ButtonY))
            {
                ButtonYAction(index, true);
            }
            if (controllers[index].GetButtonDown(PC_R1))
            {
                ButtonR1Action(index, true);
            }
            if (controllers[index].GetButtonDown(PC_L1))
            {
                ButtonL1Action(index, true);
            }

            if (controllers[index].GetButtonDown(PC_L3))
            {
                ButtonL3Action(index, true);
            }

            if (controllers[index].GetButtonDown(PC_R3))
            {
                ButtonR3Action(index, true);
            }

            if (controllers[index].GetButtonDown(PC_R2))
            {
                ButtonR2Action(index, true);
            }

            if (controllers[index].GetButtonDown(PC_L2))
            {
                ButtonL2Action(index, true);
            }            


            if (controllers[index].GetButtonUp(PC_ButtonA))
            {
                ButtonAAction(index, false);
            }
            if (controllers[index].GetButtonUp(PC_ButtonB))
            {
                ButtonBAction(index, false);
            }
            if (controllers[index].GetButtonUp(PC_ButtonX))
            {
                ButtonXAction(index, false);
            }
            if (controllers[index].GetButtonUp(PC_ButtonY))
            {
                ButtonYAction(index, false);
            }      
            if (controllers[index].GetButtonUp(PC_R1))
            {
                ButtonR1Action(index, false);
            }
            if (controllers[index].GetButtonUp(PC_L1))
            {
                ButtonL1Action(index, false);
            }
            if (controllers[index].GetButtonUp(PC_L3))
            {
                ButtonL3Action(index, false);
            }

            if (controllers[index].GetButtonUp(PC_R3))
            {
                ButtonR3Action(index, false);
            }

            if (controllers[index].GetButtonUp(PC_R2))
            {
                ButtonR2Action(index, false);
            }

            if (controllers[index].GetButtonUp(PC_L2))
            {
                ButtonL2Action(index, false);
            }
        }

        /// <summary>
        /// When enabled, and when the system Player's PC_GlobalStart goes down, raises
        /// onButtonStartToJoin for the first joystick or keyboard source of that action. A joystick
        /// passes its id and the keyboard passes CONTROLLERMOUSEID. Mouse and custom sources are
        /// passed over, and no slot is changed here.
        /// </summary>
        private void DetectPlayerWithStartButton()
        {
            if (!detectPlayerwithStartButton)
                return;

            if (Rewired.ReInput.players.GetSystemPlayer().GetButtonDown(PC_GlobalStart))
            {

                var evenentsources = Rewired.ReInput.players.GetSystemPlayer().GetCurrentInputSources(PC_GlobalStart);
                for (int i = 0; i < evenentsources.Count; i++)
                {
                    var input = evenentsources[i];
                    if (input.controllerType == Rewired.ControllerType.Joystick)
                    {
                        var joystick = input.controller as Joystick;
                        if (onButtonStartToJoin != null)
                            onButtonStartToJoin(joystick.id, true, EG_Gamepad.ControllerType.Joystick);
                        break;
                    }
                    else if (input.controllerType == Rewired.ControllerType.Keyboard)
                    {
                        if (onButtonStartToJoin != null)
                            onButtonStartToJoin(CONTROLLERMOUSEID, true, EG_Gamepad.ControllerType.Keyboard);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Every action method below follows one pattern. If the listener is set, it writes the
        /// button, axis values and pressed flag into the slot object and passes that object on;
        /// without a listener the slot's fields are left as they were. LEFT reports x as -1 when
        /// pressed and 0 on release.
        /// </summary>
        private void LeftAction(int index, bool pressed)
        {
            if (onButtonPressed != null)
            {
                controllers[index].button         = Buttons.LEFT;                
                controllers[index].analogAxisXValue     = pressed ? -1f : 0f;   
                controllers[index].analogAxisYValue     = 0f;                
                controllers[index].pressed              = pressed;              
                onButtonPressed(controllers[index]);
            }
        }

        private void LeftDpadAction(int index, bool pressed)
        {
            if (onButtonPressed != null)
            {
                controllers[index].button           = Buttons.DPAD_LEFT;                
                controllers[index].analogAxisXValue     = pressed ? -1f : 0f;   
                controllers[index].analogAxisYValue     = 0f;                
                controllers[index].pressed              = pressed;              
                onButtonPressed(controllers[index]);
            }
        }

        /// <summary>
        /// Continuous twin of LeftAction for onButtonContinousPressed, sending the same values.
        /// </summary>
        private void LeftActionContinuous(int index, bool pressed)
        {

            if (onButtonContinousPressed != null)
            {
                controllers[index].button           = Buttons.LEFT;
                controllers[index].analogAxisXValue     = pressed ? -1f : 0f;   
                controllers[index].analogAxisYValue     = 0f;                
                controllers[index].pressed              = pressed;              
                onButtonContinousPressed(controllers[index]);
            }
           
        }

        private void LeftDpadActionContinuous(int index, bool pressed)
        {
            if (onButtonContinousPressed != null)
            {
                controllers[index].button           = Buttons.DPAD_LEFT;
                controllers[index].analogAxisXValue     = pressed ? -1f : 0f;   
                controllers[index].analogAxisYValue     = 0f;
                controllers[index].pressed              = pressed;              
                onButtonContinousPressed(controllers[index]);
            }

        }

        private void RightAction(int index, bool pressed)
        {
            if (onButtonPressed != null)
            {
                controllers[index].button           = Buttons.RIGHT;                
                controllers[index].analogAxisXValue     = pressed ? 1f : 0f;    
                controllers[index].analogAxisYValue     = 0f;                
                controllers[index].pressed              = pressed;              
                onButtonPressed(controllers[index]);
            }
        }

        private void RightDpadAction(int index, bool pressed)
        {
            if (onButtonPressed != null)
            {
                controllers[index].button           = Buttons.DPAD_RIGHT;                
                controllers[index].analogAxisXValue     = pressed ? 1f : 0f;    
                controllers[index].analogAxisYValue     = 0f;                
                controllers[index].pressed              = pressed;              
                onButtonPressed(controllers[index]);
            }
        }

        private void RightActionContinous(int index, bool pressed)
        {
            if (onButtonContinousPressed != null)
            {
                controllers[index].button           = Buttons.RIGHT;                
                controllers[index].analogAxisXValue     = pressed ? 1f : 0f;    
                controllers[index].analogAxisYValue     = 0f;                
                controllers[index].pressed              = pressed;              
                onButtonContinousPressed(controllers[index]);
            }
        }

        private void RightDpadActionContinous(int index, bool pressed)
        {
            if (onButtonContinousPressed != null)
            {
                controllers[index].button           = Buttons.DPAD_RIGHT;
                controllers[index].analogAxisXValue     = pressed ? 1f : 0f;    
                controllers[index].analogAxisYValue     = 0f;                
                controllers[index].pressed              = pressed;              
                onButtonContinousPressed(controllers[index]);
            }
        }

        /// <summary>
        /// UP reports y as 1 when pressed; DownAction mirrors it with -1.
        /// </summary>
        private void UpAction(int index, bool pressed)                   
        {
            if (onButtonPressed != null)
            {
                controllers[index].button           = Buttons.UP;                    
                controllers[index].analogAxisXValue     = 0f;    
                controllers[index].analogAxisYValue     = pressed ? 1f : 0f;    
                controllers[index].pressed              = pressed;              
                onButtonPressed(controllers[index]);
            }
        }

        private void UpDpadAction(int index, bool pressed)
        {
            if (onButtonPressed != null)
            {
                controllers[index].button           = Buttons.DPAD_UP;                   
                controllers[index].analogAxisXValue     = 0f;    
                controllers[index].analogAxisYValue     = pressed ? 1f : 0f;    
                controllers[index].pressed              = pressed;              
                onButtonPressed(controllers[index]);
            }
        }

        private void UpActionContinous(int index, bool pressed)                  
        {
            if (onButtonContinousPressed != null)
            {
                controllers[index].button           = Buttons.UP;                    
                controllers[index].analogAxisXValue     = 0f;    
                controllers[index].analogAxisYValue     = pressed ? 1f : 0f;    
                controllers[index].pressed              = pressed;              
                onButtonContinousPressed(controllers[index]);
            }
        }

        private void UpDpadActionContinous(int index, bool pressed)              
        {
            if (onButtonContinousPressed != null)
            {
                controllers[index].button           = Buttons.DPAD_UP;                   
                controllers[index].analogAxisXValue     = 0f;    
                controllers[index].analogAxisYValue     = pressed ? 1f : 0f;    
                controllers[index].pressed              = pressed;              
                onButtonContinousPressed(controllers[index]);
            }
        }

        private void DownAction(int index, bool pressed)               
        {
            if (onButtonPressed != null)
            {
                controllers[index].button           = Buttons.DOWN;                    
                controllers[index].analogAxisXValue     = 0f;    
                controllers[index].analogAxisYValue     = pressed ? -1f : 0f;   
                controllers[index].pressed              = pressed;              
                onButtonPressed(controllers[index]);
            }
        }

        private void DownDpadAction(int index, bool pressed)
        {
            if (onButtonPressed != null)
            {
                controllers[index].button           = Buttons.DPAD_DOWN;                   
                controllers[index].analogAxisXValue     = 0f;    
                controllers[index].analogAxisYValue     = pressed ? -1f : 0f;   
                controllers[index].pressed              = pressed;              
                onButtonPressed(controllers[index]);
            }
        }

        private void DownActionContinous(int index, bool pressed)                
        {
            if (onButtonContinousPressed != null)
            {
                controllers[index].button           = Buttons.DOWN;                    
                controllers[index].analogAxisXValue     = 0f;    
                controllers[index].analogAxisYValue     = pressed ? -1f : 0f;   
                controllers[index].pressed              = pressed;              
                onButtonContinousPressed(controllers[index]);
            }

        }

        private void DownDpadActionContinous(int index, bool pressed)
        {
            if (onButtonContinousPressed != null)
            {
                controllers[index].button           = Buttons.DPAD_DOWN;                   
                controllers[index].analogAxisXValue     = 0f;    
                controllers[index].analogAxisYValue     = pressed ? -1f : 0f;   
                controllers[index].pressed              = pressed;              
                onButtonContinousPressed(controllers[index]);
            }
        }


        /// <summary>
        /// Face and shoulder buttons carry no axis value, only the button id and the pressed flag.
        /// </summary>
        private void ButtonAAction(int index, bool pressed)
        {
            if (onButtonPressed != null)
            {
                controllers[index].button           = Buttons.A;                     
                controllers[index].analogAxisXValue     = 0f;    
                controllers[index].analogAxisYValue     = 0f;                
                controllers[index].pressed              = pressed;              
                onButtonPressed(controllers[index]);
            }
        }

        private void ButtonAActionContinous(int index, bool pressed)
        {
            if (onButtonContinousPressed != null)
            {
                controllers[index].button           = Buttons.A;                     
                controllers[index].analogAxisXValue     = 0f;    
                controllers[index].analogAxisYValue     = 0f;                
                controllers[index].pressed              = pressed;              
                onButtonContinousPressed(controllers[index]);
            }
        }

        private void ButtonBAction(int index, bool pressed)
        {
            if (onButtonPressed != null)
            {
                controllers[index].button           = Buttons.B;                    
                controllers[index].analogAxisXValue     = 0f;    
                controllers[index].analogAxisYValue     = 0f;                
                controllers[index].pressed              = pressed;              
                onButtonPressed(controllers[index]);
            }
        }

        private void ButtonBActionContinous(int index, bool pressed)
        {
            if (onButtonContinousPressed != null)
            {
                controllers[index].button           = Buttons.B;                    
                controllers[index].analogAxisXValue     = 0f;    
                controllers[index].analogAxisYValue     = 0f;                
                controllers[index].pressed              = pressed;              
                onButtonContinousPressed(controllers[index]);
            }
        }

        private void ButtonXAction(int index, bool pressed)
        {
            if (onButtonPressed != null)
            {
                controllers[index].button           = Buttons.X;                    
                controllers[index].analogAxisXValue     = 0f;    
                controllers[index].analogAxisYValue     = 0f;                
                controllers[index].pressed              = pressed;              
                onButtonPressed(controllers[index]);
            }
        }

        private void ButtonXActionContinous(int index, bool pressed)
        {
            if (onButtonContinousPressed != null)
            {
                controllers[index].button           = Buttons.X;                    
                controllers[index].analogAxisXValue     = 0f;    
                controllers[index].analogAxisYValue     = 0f;                
                controllers[index].pressed              = pressed;              
                onButtonContinousPressed(controllers[index]);
            }
        }

        private void ButtonYAction(int index, bool pressed)
        {
            if (onButtonPressed != null)
            {
                controllers[index].button           = Buttons.Y;                    
                controllers[index].analogAxisXValue     = 0f;    
                controllers[index].analogAxisYValue     = 0f;                
                controllers[index].pressed              = pressed;              
                 
                onButtonPressed(controllers[index]);
            }
        }

        private void ButtonYActionContinous(int index, bool pressed)
        {
            if (onButtonContinousPressed != null)
            {
                controllers[index].button           = Buttons.Y;                    
                controllers[index].analogAxisXValue     = 0f;    
                controllers[index].analogAxisYValue     = 0f;                
                controllers[index].pressed              = pressed;              
                onButtonContinousPressed(controllers[index]);
            }
        }

        private void ButtonL1Action(int index, bool pressed)
        {
            if (onButtonPressed != null)
            {
                controllers[index].button           = Buttons.LB;                    
                controllers[index].analogAxisXValue     = 0f;    
                controllers[index].analogAxisYValue     = 0f;                
                controllers[index].pressed              = pressed;              
                onButtonPressed(controllers[index]);
            }
        }

        private void ButtonL1ActionContinous(int index, bool pressed)           
        {
            if (onButtonContinousPressed != null)
            {
                controllers[index].button           = Buttons.LB;                    
                controllers[index].analogAxisXValue     = 0f;    
                controllers[index].analogAxisYValue     = 0f;                
                controllers[index].pressed              = pressed;              
                onButtonContinousPressed(controllers[index]);
            }
        }

        /// <summary>
        /// The left trigger is reported as Buttons.LT, just as ButtonR2Action reports RT and the
        /// shoulder buttons report LB and RB.
        /// </summary>
        private void ButtonL2Action(int index, bool pressed)
        {
            if (onButtonPressed != null)
            {
                controllers[index].button           = Buttons.LT;                    
                controllers[index].analogAxisXValue     = 0f;    
                controllers[index].analogAxisYValue     = 0f;                
                controllers[index].pressed              = pressed;              
                onButtonPressed(controllers[index]);
            }
        }

        private void ButtonL2ActionContinous(int index, bool pressed)
        {
            if (onButtonContinousPressed != null)
            {
                controllers[index].button           = Buttons.LT;                    
                controllers[index].analogAxisXValue     = 0f;    
                controllers[index].analogAxisYValue     = 0f;                
                controllers[index].pressed              = pressed;              
                onButtonContinousPressed(controllers[index]);
            }
        }

        private void ButtonR1Action(int index, bool pressed)
        {
            if (onButtonPressed != null)
            {
                controllers[index].button           = Buttons.RB;                     
                controllers[index].analogAxisXValue     = 0f;    
                controllers[index].analogAxisYValue     = 0f;                
                controllers[index].pressed              = pressed;              
                onButtonPressed(controllers[index]);
            }
        }

        private void ButtonR1ActionContinous(int index, bool pressed)
        {
            if (onButtonContinousPressed != null)
            {
                controllers[index].button           = Buttons.RB;                     
                controllers[index].analogAxisXValue     = 0f;    
                controllers[index].analogAxisYValue     = 0f;                
                controllers[index].pressed              = pressed;              
                onButtonContinousPressed(controllers[index]);
            }
        }

        private void ButtonR2Action(int index, bool pressed)
        {
            if (onButtonPressed != null)
            {
                controllers[index].button           = Buttons.RT;   
                controllers[index].analogAxisXValue     = 0f;
                controllers[index].analogAxisYValue     = 0f;
                controllers[index].pressed              = pressed;
                onButtonPressed(controllers[index]);
            }
        }

        private void ButtonR2ActionContinous(int index, bool pressed)
        {
            if (onButtonContinousPressed != null)
            {
                controllers[index].button           = Buttons.RT;
                controllers[index].analogAxisXValue = 0f;
                controllers[index].analogAxisYValue = 0f;
                controllers[index].pressed          = pressed;
                onButtonContinousPressed(controllers[index]);
            }
        }        

        private void ButtonL3Action(int index, bool pressed)
        {
            if (onButtonPressed != null)
            {
                controllers[index].button           = Buttons.L3;                    
                controllers[index].analogAxisXValue = 0f;
                controllers[index].analogAxisYValue = 0f;
                controllers[index].pressed          = pressed;
                onButtonPressed(controllers[index]);
            }
        }

        private void ButtonR3Action(int index, bool pressed)
        {
            if (onButtonPressed != null)
            {
                controllers[index].button           = Buttons.R3;
                controllers[index].analogAxisXValue = 0f;
                controllers[index].analogAxisYValue = 0f;
                controllers[index].pressed          = pressed;
                onButtonPressed(controllers[index]);
            }
        }

        /// <summary>
        /// Start is sent to both listeners in turn with the same values; ButtonSelectAction does
        /// the same for SELECT.
        /// </summary>
        private void ButtonStartAction(int index, bool pressed)
        {
            if (onButtonPressed != null)
            {
                controllers[index].button           = Buttons.START;                    
                controllers[index].analogAxisXValue = 0f;    
                controllers[index].analogAxisYValue = 0f;                
                controllers[index].pressed          = pressed;              
                onButtonPressed(controllers[index]);
            }

            if (onButtonContinousPressed != null)
            {
                controllers[index].button           = Buttons.START;                    
                controllers[index].analogAxisXValue = 0f;    
                controllers[index].analogAxisYValue = 0f;                
                controllers[index].pressed          = pressed;              
                onButtonContinousPressed(controllers[index]);
            }
        }

        private void ButtonSelectAction(int index, bool pressed)
        {
            if (onButtonPressed != null)
            {
                controllers[index].button           = Buttons.SELECT;                    
                controllers[index].analogAxisXValue = 0f;    
                controllers[index].analogAxisYValue = 0f;                
                controllers[index].pressed          = pressed;              
                onButtonPressed(controllers[index]);
            }

            if (onButtonContinousPressed != null)
            {
                controllers[index].button           = Buttons.SELECT;                    
                controllers[index].analogAxisXValue = 0f;    
                controllers[index].analogAxisYValue = 0f;                
                controllers[index].pressed          = pressed;              
                onButtonContinousPressed(controllers[index]);
            }
        }

        /// <summary>
        /// Sends Buttons.NONE with zero axes.
        /// </summary>
        private void ButtonEmptyAction(int index, bool pressed)
        {
            if (onButtonPressed != null)
            {
                controllers[index].button           = Buttons.NONE;
                controllers[index].analogAxisXValue = 0f;
                controllers[index].analogAxisYValue = 0f;
                controllers[index].pressed          = pressed;
                onButtonPressed(controllers[index]);
            }
        }

        /// <summary>
        /// Reports a released axis: zero values, pressed false and axisPressedTime reset to 0,
        /// tagged with the stick's Buttons value so listeners can tell which stick it was.
        /// </summary>
        private void ButtonEmptyAxisAction(int index, Buttons axistype)
        {
            if (onButtonPressed != null)
            {
                controllers[index].button           = axistype;
                controllers[index].analogAxisXValue = 0f;
                controllers[index].analogAxisYValue = 0f;
                controllers[index].pressed          = false;
                controllers[index].axisPressedTime  = 0.0;
                onButtonPressed(controllers[index]);
            }
        }

        /// <summary>
        /// Sends an axis event with the given vector and pressed true; the slot needs a Player.
        /// axisPressedTime is the sum of Rewired's raw active times for the stick's two axes. For
        /// example, x active 0.5 s and y active 0.2 s gives 0.7. Any axistype other than AXISLEFT
        /// reads the right stick's times.
        /// </summary>
        private void ButtonAxisAction(int index, Vector2 axis, Buttons axistype)
        {
            if (onButtonPressed != null)
            {
                controllers[index].button           = axistype;                    
                controllers[index].analogAxisXValue     = axis.x;    
                controllers[index].analogAxisYValue     = axis.y;   
                controllers[index].pressed              = true;
                double value = axistype == Buttons.AXISLEFT ? controllers[index].playerControls.GetAxisRawTimeActive(PC_LAxisX) + controllers[index].playerControls.GetAxisRawTimeActive(PC_LAxisY) :
                                                              controllers[index].playerControls.GetAxisRawTimeActive(PC_RAxisX) + controllers[index].playerControls.GetAxisRawTimeActive(PC_RAxisY);
                controllers[index].axisPressedTime  = value;

                onButtonPressed(controllers[index]);
            }
        }

        /// <summary>
        /// Per-frame entry point: join detection runs first, then every valid slot, slot 0
        /// included. Input shared by the system Player and a player slot, such as a keyboard added
        /// without removal, raises events under both indexes.
        /// </summary>
        public override void UpdateInput()
        {
            DetectPlayerWithStartButton();
            for (int i = 0; i < controllers.Length; i++)
                if (controllers[i].controllerIsValid)
                {
                    UpdateJoystick(i, useContinuousInput, controllers[i].isKeyboard);
                }

        }
    }
}
