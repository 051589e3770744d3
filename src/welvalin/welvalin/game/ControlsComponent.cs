/*
 * Binds one gamepad controller to a player entity and forwards its button presses to callbacks
 * supplied by the caller. ISetData sorts loosely typed arguments by their runtime type and hands
 * them to Init. Init stores the gamepad, the ids and the callback arrays, and subscribes to the
 * joystick connect and disconnect events. EnableControls then subscribes to button events, using
 * handlers that either accept every controller or accept only the one whose id matches
 * IdHandlerGamepad; DisableControls, IReset and IDestroy undo this. Each press goes to the single
 * callback whose method name equals the pressed button's name, and a reconnected joystick becomes
 * the tracked controller again.
 */
using System.Collections;
using System.Collections.Generic;
using welvalin.welvalin.core;
using welvalin.welvalin.data;
using welvalin.welvalin.util;
using UnityEngine;
namespace welvalin.welvalin.game
{
    public class ControlsComponent : BaseComponent
    {
        /// <summary>
        /// Set only when Init receives a gamepad; EnableControls, DisableControls and IDestroy skip
        /// their work while it is null.
        /// </summary>
        public EG_Gamepad GamepadControl { get; private set; }
        /// <summary>
        /// Controller id that exclusive mode accepts presses from; Init sets it, and IRefreshData
        /// and PluginController overwrite it later.
        /// </summary>
        public int IdHandlerGamepad { get; private set; }
        public int IdHandlerConnectedGamepad { get; private set; }
        /// <summary>
        /// -99 marks that no disconnect is pending; JoystickDisconnected records the lost
        /// controller's id here and OKButton puts -99 back.
        /// </summary>
        public int IdHandlerDisconnectedGamepad { get; private set; }
        /// <summary>
        /// When true, presses from any controller reach the callbacks; when false, only presses
        /// from IdHandlerGamepad do. It also decides which handler pair DisableControls removes.
        /// </summary>
        private bool allControllersWork;
        private int playerId = -1;
        private EG_MessageControllerChangedState messageControllerChangedState = new EG_MessageControllerChangedState();
        private System.Action<int> onJoystickConnected;
        private System.Action<int> onJoystickDisconnected;
        /// <summary>
        /// Callbacks are matched to buttons by method name, and null entries are skipped. The
        /// arrays are held by reference, so clearing them in Init or IDestroy also empties the
        /// array the caller passed in.
        /// </summary>
        private System.Action<EG_Gamepad.ControllerBase>[] onActionsReceivedToLinkButtonPressed;
        private System.Action<EG_Gamepad.ControllerBase>[] onActionsContinousReceivedToLinkButtonPressed;
        private object[] savedArgs;

        /// <summary>
        /// Does nothing; the gamepad, ids and callbacks arrive through ISetData, which calls Init.
        /// </summary>
        public override void InitComponent(Transform transform, EntityData data, List<BaseComponent> components, params object[] args)
        {
        }

        /// <summary>
        /// Receives a controller ID (-1 to non-active players) to link this player that control which player it has to map which controller.
        /// </summary>
        void Init(EG_Gamepad gamepad, int controllerId, int playerId, bool allcontrollersWork, System.Action<int> OnJoystickConnected, System.Action<int> OnJoystickDisconnected, System.Action<EG_Gamepad.ControllerBase>[] onActionsReceivedButtonPressed, System.Action<EG_Gamepad.ControllerBase>[] onActionsContinousReceivedButtonPressed)
        {
            // Without a gamepad the whole binding step is skipped and GamepadControl and the ids
            // keep their old values, while the callbacks below are still replaced.
            if( gamepad != null ) { 
                GamepadControl = gamepad;
                this.playerId = playerId;
                this.allControllersWork = allcontrollersWork;

                IdHandlerGamepad = controllerId;
                IdHandlerConnectedGamepad = controllerId;
                IdHandlerDisconnectedGamepad = -99;

                GamepadControl.SetContinuousInput(true);
                GamepadControl.onJoystickConnected += JoystickConnected;
                GamepadControl.onJoystickDisconnected += JoystickDisconnected;
                GamepadControl.AddControllerToPlayer(RewiredConsts.Player.Player1, 0);
                GamepadControl.EnableMapCategory("Default", IdHandlerGamepad);
            }

            this.onJoystickConnected = OnJoystickConnected;
            this.onJoystickDisconnected = OnJoystickDisconnected;

            // The previous array is emptied before the new one is stored, so a caller must not
            // pass the same array instance again, or its entries are nulled just before it is
            // kept.
            if(onActionsReceivedToLinkButtonPressed != null)
            {
                System.Array.Clear(onActionsReceivedToLinkButtonPressed, 0, onActionsReceivedToLinkButtonPressed.Length);
            }

            this.onActionsReceivedToLinkButtonPressed = onActionsReceivedButtonPressed;

            if (onActionsContinousReceivedToLinkButtonPressed != null)
            {
                System.Array.Clear(onActionsContinousReceivedToLinkButtonPressed, 0, onActionsContinousReceivedToLinkButtonPressed.Length);
            }

            this.onActionsContinousReceivedToLinkButtonPressed = onActionsContinousReceivedButtonPressed;
        }

        public override void IDestroy()
        {
            // This removes the handler pair of the current mode; the removals below then cover
            // both modes, because removing a handler that was never added does nothing, so
            // handlers left over from an earlier mode are detached too.
            DisableControls();

            if (GamepadControl != null)
            {
                GamepadControl.onButtonPressed -= OnButtonPressedActionExclusive;
                GamepadControl.onButtonPressed -= OnButtonPressedAction;
                GamepadControl.onButtonContinousPressed -= OnButtonContinousPressedActionExclusive;
                GamepadControl.onButtonContinousPressed -= OnButtonContinousPressedAction;
                GamepadControl.onJoystickConnected -= JoystickConnected;
                GamepadControl.onJoystickDisconnected -= JoystickDisconnected;
            }

            onJoystickConnected = null;
            onJoystickDisconnected = null;

            if (onActionsReceivedToLinkButtonPressed != null)
            {
                System.Array.Clear(onActionsReceivedToLinkButtonPressed, 0, onActionsReceivedToLinkButtonPressed.Length);
            }

            onActionsReceivedToLinkButtonPressed = null;

            if (onActionsContinousReceivedToLinkButtonPressed != null)
            {
                System.Array.Clear(onActionsContinousReceivedToLinkButtonPressed, 0, onActionsContinousReceivedToLinkButtonPressed.Length);
            }

            onActionsContinousReceivedToLinkButtonPressed = null;
        }

        /// <summary>
        /// Only the button handlers are detached; the gamepad, ids, joystick subscriptions and
        /// callbacks stay, so EnableControls can attach again without another ISetData.
        /// </summary>
        public override void IReset()
        {
            DisableControls();
        }

        public override void ISetData(params object[] args)
        {
            savedArgs = args;

            EG_Gamepad gamepadCC = null;
            int cached1 = -1;
            int cached2 = -1;
            int intsRead = 0;
            bool cached3 = false;
            System.Action<EG_Gamepad.ControllerBase>[] cacheA = null;
            System.Action<EG_Gamepad.ControllerBase>[] cacheB = null;

            // Arguments are recognised by runtime type, so their order matters only among values
            // of the same type: args (gamepad, true, 2, 0) give controller 2, player 0 and
            // all-controllers mode. Values of any other type are ignored.
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] is EG_Gamepad)
                {
                    gamepadCC = args[i] as EG_Gamepad;
                }
                //Select controller
                else if (args[i] is int)
                {
                    // The first int fills the controller slot and the second the player slot,
                    // even when a value is -1.
                    if (intsRead++ == 0)
                    {
                        cached1 = (int)args[i];
                    }
                    else if (intsRead == 2)
                    {
                        //Player ID
                        cached2 = (int)args[i];
                        // entityId takes the player id passed in this call.
                        entityId = (uint)cached2;
                    }
                }
                else if (args[i] is bool)
                {
                    // If several bools are passed, the last one wins.
                    cached3 = (bool)args[i];
                }
                else if (args[i] is System.Action<int>)
                {
                    // The joystick callbacks go into the fields, not into locals, and they only
                    // fill empty slots: the first Action<int> becomes the connect callback and the
                    // second becomes the disconnect callback. A later ISetData call keeps the
                    // stored callbacks unless IDestroy has cleared them.
                    if( onJoystickConnected == null)
                    {
                        onJoystickConnected = args[i] as System.Action<int>;
                    }
                    else if(onJoystickDisconnected == null)
                    {
                        onJoystickDisconnected = args[i] as System.Action<int>;
                    }
                } else if (args[i] is System.Action<EG_Gamepad.ControllerBase>[])
                {
                    // The first callback array becomes the pressed set and the second the
                    // continuous set; any further arrays are ignored.
                    if (cacheA == null)
                    {
                        cacheA = args[i] as System.Action<EG_Gamepad.ControllerBase>[];
                    }
                    else if(cacheB == null)
                    {
                        cacheB = args[i] as System.Action<EG_Gamepad.ControllerBase>[];
                    }
                }
            }
            // Values that were not found reach Init as null, -1 or false.
            Init(gamepadCC, cached1, cached2, cached3, onJoystickConnected, onJoystickDisconnected, cacheA, cacheB);
        }

        public override void IRefreshData( params object[] args)
        {
            base.IRefreshData(args);

            int cached1 = -1;
            int cached2 = -1;

            // A slot counts as empty while it holds -1, so a -1 value never fills it. For ints
            // (-1, 3), cached1 becomes 3 and cached2 stays -1, so the controller id becomes 3 and
            // playerId is unchanged.
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] is int)
                {
                    if (cached1 == -1)
                    {
                        cached1 = (int)args[i];
                    }
                    else if (cached2 == -1)
                    {
                        //Player ID
                        cached2 = (int)args[i];                        
                    }
                }
            }

            // IdHandlerGamepad is always overwritten and becomes -1 when no int was passed;
            // playerId only changes for a value other than -1.
            IdHandlerGamepad = cached1;
            if (cached2 != -1)
            {
                playerId = cached2;
            }
        }

        public void EnableControls()
        {
            // Detaching first keeps repeated calls from stacking duplicate subscriptions, so each
            // press still fires its callback once.
            DisableControls();

            if (GamepadControl == null)
                return;

            if (!allControllersWork) {
                GamepadControl.onButtonPressed += OnButtonPressedActionExclusive;
            }
            else
            {
                GamepadControl.onButtonPressed += OnButtonPressedAction;
            }

            // The continuous dispatcher walks its array without a null check, so its handler is
            // attached only when a continuous array was supplied. The pressed array has no such
            // guard and must be set before controls are enabled.
            if (onActionsContinousReceivedToLinkButtonPressed != null)
            {
                if (!allControllersWork)
                {
                    GamepadControl.onButtonContinousPressed += OnButtonContinousPressedActionExclusive;
                }
                else
                {
                    GamepadControl.onButtonContinousPressed += OnButtonContinousPressedAction;
                }
            }

            GamepadControl.SetContinuousInput(true);
        }

        public void DisableControls()
        {
            if (GamepadControl == null)
                return;

            // Only the pair for the current mode is removed; if Init changed allControllersWork
            // after enabling, the other pair stays attached until IDestroy.
            if (!allControllersWork)
            {
                GamepadControl.onButtonPressed -= OnButtonPressedActionExclusive;
                GamepadControl.onButtonContinousPressed -= OnButtonContinousPressedActionExclusive;
            }
            else
            {
                GamepadControl.onButtonPressed -= OnButtonPressedAction;
                GamepadControl.onButtonContinousPressed -= OnButtonContinousPressedAction;
            }
        }

        void OnButtonPressedAction(EG_Gamepad.ControllerBase aController)
        {
            ButtonPressedExecuteCallback(aController);
        }

        void OnButtonPressedActionExclusive(EG_Gamepad.ControllerBase aController)
        {
            // IdHandlerGamepad is read at press time, so a reconnect or an IRefreshData call
            // changes which controller passes the filter without subscribing again.
            if (aController.controllerID == IdHandlerGamepad)
            {
                ButtonPressedExecuteCallback(aController);
            }
        }

        void OnButtonContinousPressedAction(EG_Gamepad.ControllerBase aController)
        {
            ButtonPressedExecuteCallbackContinuous(aController);
        }

        void OnButtonContinousPressedActionExclusive(EG_Gamepad.ControllerBase aController)
        {
            if (aController.controllerID == IdHandlerGamepad)
            {
                ButtonPressedExecuteCallbackContinuous(aController);
            }
        }

        private void ButtonPressedExecuteCallback(EG_Gamepad.ControllerBase aController)
        {
            // ButtonNames is indexed by the button's integer value, and a callback runs only if
            // its method name equals that string. Only the first match runs, so when two callbacks
            // share a method name the one at the lower index wins.
            for (int i = 0; i < onActionsReceivedToLinkButtonPressed.Length; ++i)
            {
                if (onActionsReceivedToLinkButtonPressed[i] == null)
                    continue;

                if (onActionsReceivedToLinkButtonPressed[i].Method.Name.Equals(EG_Gamepad.ButtonNames[(int)aController.button]))
                {
                    onActionsReceivedToLinkButtonPressed[i].Invoke(aController);
                    break;

                }
            }
        }

        private void ButtonPressedExecuteCallbackContinuous(EG_Gamepad.ControllerBase aController)
        {
            // Uses the same name matching as ButtonPressedExecuteCallback, applied to the
            // continuous array.
            for (int i = 0; i < onActionsContinousReceivedToLinkButtonPressed.Length; ++i)
            {
                if (onActionsContinousReceivedToLinkButtonPressed[i] == null)
                    continue;

                if (onActionsContinousReceivedToLinkButtonPressed[i].Method.Name.Equals(EG_Gamepad.ButtonNames[(int)aController.button]))
                {
                    onActionsContinousReceivedToLinkButtonPressed[i].Invoke(aController);
                    break;

                }
            }
        }

        /// <summary>
        /// Unity runs a coroutine up to its first yield inside StartCoroutine, so PluginController
        /// runs during that call and the coroutine ends one frame later.
        /// </summary>
        IEnumerator ConnectJoystickCoroutine( int id ) {

            PluginController(id);

            yield return null;
        }

        void JoystickConnected( int id)
        {
            // The coroutine is started on the EG_Core instance, which runs it.
            EG_Singleton<EG_Core>.GetInstance().StartCoroutine(ConnectJoystickCoroutine(id));
        }

        void JoystickDisconnected(int id)
        {
            // Only records the id; nothing here removes the controller or disables controls.
            IdHandlerDisconnectedGamepad = id;
        }

        private void PluginController(int id)
        {
            // The new id becomes both the connected id and the filter id, so from now on exclusive
            // handlers accept only this controller.
            IdHandlerConnectedGamepad = id;

            IdHandlerGamepad = id;
            // The cast requires the core gamepad to be an EG_GamepadPC, otherwise it throws
            // InvalidCastException. The call passes that gamepad's lastDisconnectedPlayerId
            // together with this component's playerId.
            GamepadControl.AddControllerToPlayer(((EG_GamepadPC)EG_Singleton<EG_Core>.GetInstance().gamepad).lastDisconnectedPlayerId, playerId);
        }

        void OKButton() {
            // Clears the pending disconnect before plugging in the controller that EG_Core last
            // saw used, then closes the disconnect popup.
            IdHandlerDisconnectedGamepad = -99;

            PluginController(EG_Singleton<EG_Core>.GetInstance().GetLastControllerIdUsed);

            EG_Singleton<EG_Core>.GetInstance().ClosePopupGamepadDisconnected();
        }

        void SendMessageControllerChanged( int id )
        {
            // Reuses the single message object held in the field instead of allocating one per
            // post; the first value is 0 and the second is the controller id.
            messageControllerChangedState.SetData((uint)0, id);
            EG_MessagesController<EG_MessageControllerChangedState>.Post((int)GameEnums.MessageTypes.ControllerStateChanged, messageControllerChangedState);
        }
    }
}
