/*
 * Shows a gamepad-driven popup with a title, a description, an optional icon and one button per
 * supplied action. Init must run first: it reads the button grid's arrangement, creates the
 * gamepad navigation and binds A plus the direction buttons that fit that arrangement. Configure
 * fills the texts and then either builds the buttons, at once or after a delay, or closes the
 * popup itself after the delay when there are no actions. After layout, a 0.1-second timer selects
 * the first item and enables controls. Pressing A runs the action whose method name matches the
 * selected button and closes the popup.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace welvalin.welvalin.ui
{
	public class PopupScreen : EG_ScreenBase
	{
		#region CONSTANTS
		#endregion

		//----------------------------
		//  VARIABLES
		//----------------------------

		//---PUBLIC---

		//---PRIVATE---

		//---PROTECTED---


		//----------------------------
		//  FUNCTIONS
		//----------------------------

		//---PUBLIC---

		#region PUBLIC_FUNCTIONS
		public int GetLastControllerUsedId
		{
			// Holds -1 until a press arrives; every pressed direction or A updates it, even from a
			// controller whose press is then ignored.
			get { return controllerIdPressed; }
		}

		public override void InitDefault()
		{
			base.InitDefault();
			util.EG_Singleton<EG_Core>.GetInstance().SetId(onScreenOpenSound);
		}

		public void Init(bool setExclusive, int gamepadId = 0)
		{
			WasInitiated = true;
			table = pivotForButtons.GetComponent<UIGrid>();
			// A horizontal grid arrangement maps to 0, which is Direction.Horizontal; any other
			// arrangement maps to 1, which is Direction.Vertical.
			direction = (Direction)(table.arrangement == UIGrid.Arrangement.Horizontal ? 0 : 1);

			System.Action<bool,int>[] buttonCommands = null;

			// Each array starts with A, followed by the direction pair for this layout in both
			// D-pad and plain form. For example, a vertical grid binds up and down but not left
			// and right.
			if (direction == Direction.Horizontal)
			{
				buttonCommands = new System.Action<bool, int>[]
				{
					Button_A, 
					Button_DPAD_LEFT, 
					Button_DPAD_RIGHT, 
					Button_LEFT, 
					Button_RIGHT
				};
			}
			else if (direction == Direction.Vertical)
			{
				buttonCommands = new System.Action<bool, int>[]
				{
					Button_A, 
					Button_DPAD_UP, 
					Button_DPAD_DOWN, 
					Button_UP, 
					Button_DOWN
				};
			}

			navigationGamepad = new EG_NavigationGamepad();
			navigationGamepad.Init(util.EG_Singleton<EG_Core>.GetInstance().GetGamepad(), setExclusive);
			// Configure calls SetNavigationExclusive again with its own id argument, replacing
			// this setting.
			navigationGamepad.SetNavigationExclusive(setExclusive, gamepadId);
			navigationGamepad.SetButtonCallbacks(buttonCommands);
		}

		public override void Destroy()
		{
			if(navigationGamepad != null)
			{
				navigationGamepad.Destroy();
				navigationGamepad = null;
			}

			if(onActionsReceived != null)
			{
				Array.Clear(onActionsReceived, 0, onActionsReceived.Length);
				onActionsReceived = null;
			}

			CleanOnExit();

			base.Destroy();
		}

		public void Configure(int characterIdForGamepad, string title, string description, float delay, bool gamepaused, System.Action[] onActions)
		{
			Configure(characterIdForGamepad, title, description, null, delay, gamepaused, onActions);
		}

		public void Configure(int characterIdForGamepad, string title, string description, System.Action[] onActions)
		{
			Configure(characterIdForGamepad, title, description, null, 0, false, onActions);
		}

		public void Configure(int characterIdForGamepad, string title, string description, UISprite icon, float delay, bool pauseGame, System.Action[] onActions)
		{
			// A value of -1 turns exclusive navigation off; any other value turns it on for that
			// id.
			if (characterIdForGamepad != -1)
			{
				navigationGamepad.SetNavigationExclusive(true, characterIdForGamepad);
			}
			else
			{
				navigationGamepad.SetNavigationExclusive(false, characterIdForGamepad);
			}

			this.title.text = title;
			this.description.text = description;

			if(icon != null)
			{
				// The passed icon replaces the inspector sprite and is shown.
				iconImg = icon;
				iconImg.enabled = true;
			}
			else if(iconImg != null)
			{
				iconImg.enabled = false;
			}

			// With actions, the buttons appear after delay seconds, or synchronously when the
			// delay is exactly 0.
			if (onActions != null)
			{
				onActionsReceived = onActions;

				if (delay != 0)
				{
					util.EG_Singleton<EG_Core>.GetInstance().StartTimer(delay, true, this, (cacheAction) =>
					{
						(cacheAction.Context as PopupScreen).CreateButtonsForActions();
					});
				}
				else
				{
					CreateButtonsForActions();
				}		
			}
			else
			{
				// With no actions, the popup closes itself after the delay (a delay of 0 still
				// goes through the timer), and the layout is refreshed at once with no buttons.
				util.EG_Singleton<EG_Core>.GetInstance().StartTimer(delay, true, this, (cacheAction) =>
				{
					(cacheAction.Context as PopupScreen).OnCloseAfterTimer();
				});

				OnRefreshButtonsAfterCreation();
			}
		}
		#endregion

		//---PRIVATE---

		#region PRIVATE_FUNCTIONS
		/// <summary>
		/// Create a new prefab with a callback function of the current screen.
		/// </summary>
		private void CreateButtonsForActions()
		{
			// Creates one button per action. The delegate's method name becomes the GameObject
			// name, the stored callback name and the label's translation key, so an action bound
			// to OnConfirm yields a button labelled with the translation of OnConfirm.
			for (int i = 0; i < onActionsReceived.Length; i++)
			{
				GameObject go = Instantiate(buttonPrefab);
				go.transform.SetParent(pivotForButtons, false);//just to avoid caching errors on rare conditions
				go.transform.position = Vector3.zero;//just to avoid caching errors on rare conditions
				go.name = onActionsReceived[i].Method.Name;

				ButtonActions mb = new ButtonActions();
				mb.callbackName = onActionsReceived[i].Method.Name;
				mb.button = go.GetComponent<UIButton>();
				mb.buttonText = go.GetComponentInChildren<UILabel>();
				mb.buttonText.GetComponent<EG_TranslateNGUILabel>().key = onActionsReceived[i].Method.Name;
				buttons.Add(mb);

				EG_NavigationItem itemN = go.GetComponent<EG_NavigationItem>();
				// Navigation items are added in action order, so navigation index i matches
				// buttons[i], as ButtonAction expects.
				navigation.AddItem(itemN);	
			}

			OnRefreshButtonsAfterCreation();
		}

		private void OnRefreshButtonsAfterCreation()
		{
			resizeWidget.Execute();
			table.Reposition();

			// Selection and control input wait 0.1 seconds after repositioning; controls are
			// enabled only when OnRefreshDone runs.
			util.EG_Singleton<EG_Core>.GetInstance().StartTimer(0.1f, true, this, (cacheAction) =>
			{
				(cacheAction.Context as PopupScreen).OnRefreshDone();
			});
		}

		private void OnRefreshDone()
		{
			navigation.DeselectAllItems();
			navigation.SelectFirstItem();

			EnableControls();
		}

		private void CleanOnExit()
		{
			navigation.RemoveAllItems();

			// Destroys each button's GameObject walking backwards, then empties the list; both
			// Destroy and OnCloseFinished call this.
			for (int i = buttons.Count - 1; i > -1; i--)
			{
				Component.Destroy(buttons[i].button.gameObject);
			}

			buttons.Clear();

            if (onActionsReceived != null)
            {
                Array.Clear(onActionsReceived, 0, onActionsReceived.Length);
                onActionsReceived = null;
            }
        }

		private void OnCloseAfterTimer()
		{
			DisableControls();
			CloseScreen();
		}

		protected override void OnOpening()
		{
			base.OnOpening();
			util.EG_Singleton<EG_Core>.GetInstance().PlaySound(onScreenOpenSound, onScreenOpenSound.GetVolume());
		}

		protected override void OnCloseFinished()
		{
			base.OnCloseFinished();
			navigation.DeselectAllItems();
			CleanOnExit();
		}

		public override void EnableControls()
		{
			base.EnableControls();
			navigationGamepad.EnableControls();
			navigationGamepad.SetContinuousInput(false);
		}

		public override void DisableControls()
		{
			base.DisableControls();

			// Guarded because Destroy sets navigationGamepad to null.
			if(navigationGamepad != null)
			{
				navigationGamepad.DisableControls();
			}
		}
		#endregion

		#region UI_EVENTS

		#region INPUT_CONTROLS
		private void Button_DPAD_UP(bool ispressed, int controllerId)
		{
			// Only presses act; releases return at once.
			if (!ispressed) return;

			controllerIdPressed = controllerId;

			// An IdHandlerGamepad of -1 lets any controller navigate; otherwise only that
			// controller's presses move the selection.
			if(navigationGamepad.IdHandlerGamepad == -1)
			{
				navigation.Navigate(EG_Navigation.Buttons.UP);
			}
			else
			{
				if(controllerId == navigationGamepad.IdHandlerGamepad)
				{
					navigation.Navigate(EG_Navigation.Buttons.UP);
				}
			}
		}

		private void Button_DPAD_DOWN(bool ispressed, int controllerId)
		{
			if (!ispressed) return;

			controllerIdPressed = controllerId;

			if(navigationGamepad.IdHandlerGamepad == -1)
			{
				navigation.Navigate(EG_Navigation.Buttons.DOWN);
			}
			else
			{
				if(controllerId == navigationGamepad.IdHandlerGamepad)
				{
					navigation.Navigate(EG_Navigation.Buttons.DOWN);
				}
			}
		}

		private void Button_DPAD_LEFT(bool ispressed, int controllerId)
		{
			if (!ispressed) return;

			controllerIdPressed = controllerId;

			if(navigationGamepad.IdHandlerGamepad == -1)
			{
				navigation.Navigate(EG_Navigation.Buttons.LEFT);
			}
			else
			{
				if(controllerId == navigationGamepad.IdHandlerGamepad)
				{
					navigation.Navigate(EG_Navigation.Buttons.LEFT);
				}
			}
		}

		private void Button_DPAD_RIGHT(bool ispressed, int controllerId)
		{
			if (!ispressed) return;

			controllerIdPressed = controllerId;

			if(navigationGamepad.IdHandlerGamepad == -1)
			{
				navigation.Navigate(EG_Navigation.Buttons.RIGHT);
			}
			else
			{
				if(controllerId == navigationGamepad.IdHandlerGamepad)
				{
					navigation.Navigate(EG_Navigation.Buttons.RIGHT);
				}
			}
		}

		/// <summary>
		/// The plain direction buttons behave exactly like the matching D-pad button.
		/// </summary>
		private void Button_RIGHT(bool ispressed, int controllerId)
		{
			Button_DPAD_RIGHT(ispressed, controllerId);
		}

		private void Button_LEFT(bool ispressed, int controllerId)
		{
			Button_DPAD_LEFT(ispressed, controllerId);
		}

		private void Button_UP(bool ispressed, int controllerId)
		{
			Button_DPAD_UP(ispressed, controllerId);
		}

		private void Button_DOWN(bool ispressed, int controllerId)
		{
			Button_DPAD_DOWN(ispressed, controllerId);
		}

		private void Button_A(bool ispressed, int controllerId)
		{
			if (!ispressed) return;

			controllerIdPressed = controllerId;

			if(navigationGamepad.IdHandlerGamepad == -1)
			{
				ButtonAction(navigation.GetIndex());
			}
			else
			{
				if(controllerId == navigationGamepad.IdHandlerGamepad)
				{
					ButtonAction(navigation.GetIndex());
				}
			}
		}
		#endregion

		#region BUTTON
		private void ButtonAction(int idSelected)
		{
			// Out-of-range indices, such as -1 when nothing is selected, do nothing.
			if (idSelected > -1 && idSelected < buttons.Count)
			{
				ButtonActions mb = buttons[idSelected];

				for (int i = 0; i < onActionsReceived.Length; i++)
				{
					// The action is found by method name, ignoring case, and the first match wins,
					// so two actions sharing a method name both trigger the first one.
					if (onActionsReceived[i].Method.Name.Equals(mb.callbackName, StringComparison.CurrentCultureIgnoreCase))
					{
						if(onActionsReceived[i] != null)
						{
							onActionsReceived[i]();
						}

						// After the action runs, controls are disabled before the screen closes,
						// and the loop stops.
						DisableControls();

						CloseScreen();

						break;
					}
				}
			}
		}
		#endregion
		#endregion
		#region ENUMS
		enum Direction
		{
			Horizontal,
			Vertical,
			Max
		}
		#endregion

		#region BUTTONS
		/// <summary>
		/// Links a created button to its label and to the method name used to find its action.
		/// </summary>
		class ButtonActions
		{
			public string callbackName;
			public UIButton button;
			public UILabel buttonText;
		}
		#endregion

		#region INSPECTOR

		[SerializeField]
		private GameObject buttonPrefab;

		[SerializeField]
		private UILabel title;

		[SerializeField]
		private UILabel description;

		[SerializeField]
		private UISprite iconImg;

		[SerializeField]
		private EnvelopContent resizeWidget;

		[SerializeField]
		private Transform pivotForButtons;

		[Header("Sound")]
		[SerializeField]
		private audio.AudioFile onScreenOpenSound;

		#endregion

		#region PRIVATE_VARIABLES

		UIGrid table;
		Direction direction;
		int controllerIdPressed = -1;
		EG_NavigationGamepad navigationGamepad;

		List<ButtonActions> buttons = new List<ButtonActions>();
		/// <summary>
		/// Actions supplied by Configure, cleared and set to null on close or destroy.
		/// </summary>
		Action[] onActionsReceived;

		#endregion
	}
}
