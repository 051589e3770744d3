using System;
using welvalin.welvalin.core;

namespace welvalin.welvalin.ui
{
	/// <summary>
	/// Routes gamepad button events to callbacks chosen by the name of the callback's method. In
	/// exclusive mode only the controller with IdHandlerGamepad is heard.
	/// </summary>
	public class EG_NavigationGamepad
	{
		#region Properties
		public EG_Gamepad GamepadControl{ get; private set; }
		public int IdHandlerGamepad{ get; private set; }
		public int IdHandlerConnectedGamepad{ get; set; }
		public int IdHandlerDisconnectedGamepad{ get; set; }
		#endregion

		#region Private variables
		private bool setNavigationExclusive = false;
		private Action<bool, int>[] onActionsReceivedToLinkButtonPressed;
		#endregion

		/// <summary>
		/// Init the specified gamepad and setNavigationExclusive.
		/// </summary>
		/// <param name="gamepad">Gamepad.</param>
		/// <param name="setNavigationExclusive">If set to <c>true</c> set navigation exclusive.</param>
		public void Init(EG_Gamepad gamepad, bool setNavigationExclusive = false)
		{	
			if (gamepad == null)
			{
				// With a null gamepad nothing is stored, so GamepadControl stays null and
				// SetContinuousInput would throw.
				return;
			}

			this.setNavigationExclusive = setNavigationExclusive;
			GamepadControl = gamepad;
			// -1 is used as the controller id until SetNavigationExclusive or UpdateGamepadId sets
			// one, so exclusive mode ignores input until then.
			IdHandlerGamepad = -1;
			GamepadControl.SetContinuousInput(false);
		}

		/// <summary>
		/// Destroy this gamepad.
		/// </summary>
		public void Destroy()
		{			
			DisableControls();
			if (onActionsReceivedToLinkButtonPressed != null)
			{
				for (int i = 0; i < onActionsReceivedToLinkButtonPressed.Length; i++)
				{
					onActionsReceivedToLinkButtonPressed [i] = null;
				}
				Array.Clear(onActionsReceivedToLinkButtonPressed, 0, onActionsReceivedToLinkButtonPressed.Length);
			}
			onActionsReceivedToLinkButtonPressed = null;
		}

		/// <summary>
		/// This methos is to link gamepad button event with custom callbacks
		/// </summary>
		/// <param name="onActionsReceivedButtonPressed">array of actions to link input button pressed to.</param>
		public void SetButtonCallbacks(params Action<bool, int>[] onActionsReceivedButtonPressed)
		{
			// Clearing the old array also clears it for any caller that still holds the same
			// array.
			if (onActionsReceivedToLinkButtonPressed != null && onActionsReceivedToLinkButtonPressed != onActionsReceivedButtonPressed)
			{
				for (int i = 0; i < onActionsReceivedToLinkButtonPressed.Length; i++)
				{
					onActionsReceivedToLinkButtonPressed [i] = null;
				}
				Array.Clear(onActionsReceivedToLinkButtonPressed, 0, onActionsReceivedToLinkButtonPressed.Length);
			}
			onActionsReceivedToLinkButtonPressed = onActionsReceivedButtonPressed;
		}

		/// <summary>
		/// Sets the continuous input. In not continuous, press needs a release.
		/// </summary>
		/// <param name="_value">If set to <c>true</c> _value.</param>
		public void SetContinuousInput(bool _value)
		{
			GamepadControl.SetContinuousInput(_value);
		}

		/// <summary>
		/// Enables the input controls.
		/// </summary>
		public void EnableControls()
		{	
			if (GamepadControl != null)
			{
				if (setNavigationExclusive)
				{
					// Removing before adding keeps repeated Enable calls from subscribing the
					// handler twice.
					GamepadControl.onButtonPressed -= OnButtonPressedActionExclusive;
					GamepadControl.onButtonPressed += OnButtonPressedActionExclusive;
				}
				else
				{
					GamepadControl.onButtonPressed -= OnButtonPressedAction;
					GamepadControl.onButtonPressed += OnButtonPressedAction;
				}
			}
		}

		/// <summary>
		/// Disables the input controls.
		/// </summary>
		public void DisableControls()
		{	
			if (GamepadControl != null)
			{
				// Both handlers are removed because the mode may have changed since EnableControls
				// ran.
				GamepadControl.onButtonPressed -= OnButtonPressedAction;
				GamepadControl.onButtonPressed -= OnButtonPressedActionExclusive;
			}
		}	

		/// <summary>
		/// On button pressed action for exclusive controls
		/// </summary>
		/// <param name="aController">A controller.</param>
		private void OnButtonPressedActionExclusive(EG_Gamepad.ControllerBase aController)
		{
			if (aController.controllerID == IdHandlerGamepad)
			{
				FireCallbackForButtonPressed(EG_Gamepad.ButtonNames[(int)aController.button], aController.pressed, aController.controllerID);	
			}                   
		}

		/// <summary>
		/// On button pressed action for non exclusive controls
		/// </summary>
		/// <param name="aController">A controller.</param>
		private void OnButtonPressedAction(EG_Gamepad.ControllerBase aController)
		{
			FireCallbackForButtonPressed(EG_Gamepad.ButtonNames[(int)aController.button], aController.pressed, aController.controllerID);
		}

		/// <summary>
		/// Fires a callback for button pressed.
		/// </summary>
		/// <param name="buttonName">Button name.</param>
		/// <param name="ispressed">If set to <c>true</c> ispressed.</param>
		/// <param name="controllerId">Controller id.</param>
		private void FireCallbackForButtonPressed(string buttonName, bool ispressed, int controllerId)
		{                             
			if (onActionsReceivedToLinkButtonPressed == null)
			{
				return;
			}
			for (int i = 0; i < onActionsReceivedToLinkButtonPressed.Length; i++)
			{
				// A callback matches when its method name equals the button name, ignoring case;
				// lambdas get generated names and will not match. Only the first match runs.
				if (onActionsReceivedToLinkButtonPressed [i] != null && onActionsReceivedToLinkButtonPressed [i].Method.Name.Equals(buttonName, StringComparison.OrdinalIgnoreCase))
				{
					if (onActionsReceivedToLinkButtonPressed [i] == null)
					{
						break;
					}
					onActionsReceivedToLinkButtonPressed [i](ispressed, controllerId);
					break;
				}
			}
		}

		/// <summary>
		/// Sets the navigation exclusive.
		/// </summary>
		/// <param name="isexclusive">If set to <c>true</c> isexclusive.</param>
		/// <param name="gamepadId">Gamepad control identifier.</param>
		public void SetNavigationExclusive(bool isexclusive, int gamepadId)
		{
			setNavigationExclusive = isexclusive;
			IdHandlerGamepad = gamepadId;
		}

		/// <summary>
		/// Updates the gamepad identifier.
		/// </summary>
		/// <param name="gamepadid">Gamepad control identifier.</param>
		public void UpdateGamepadId(int gamepadid)
		{
			IdHandlerGamepad = gamepadid;
		}
	}
}
