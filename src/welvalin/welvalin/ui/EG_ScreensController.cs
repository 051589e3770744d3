/*
 * Keeps a stack of open UI screens. Pushing a screen while another closable screen is open first
 * closes the top of the stack, and the new screen opens from that close callback. Popping closes
 * the top and then re-enables or reopens the screen below it. PopAllScreens closes every stacked
 * screen and runs one callback after each close has reported back. Init must run first, since it
 * creates the stack and initialises every registered screen.
 */
using System;
using System.Linq;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using UnityEngine;
using welvalin.welvalin.util;
using welvalin.welvalin.core;

namespace welvalin.welvalin.ui
{
	public class EG_ScreensController : MonoBehaviour
	{
		#region Screens data

		/// <summary>
		/// Every screen this controller can find or open; filled in the Inspector or by
		/// FillAllScreens.
		/// </summary>
		[SerializeField]
		private List<EG_ScreenBase> screensList = new List<EG_ScreenBase>(30);
		
		/// <summary>
		/// Null until Init, so pushing or popping before Init throws.
		/// </summary>
		private Stack<EG_ScreenBase> stackScreens;

		/// <summary>
		/// currentScreen holds the screen waiting to open while another closes;
		/// OpenNewScreenAfterAnimations pushes and opens it.
		/// </summary>
		private EG_ScreenBase currentScreen;
		private EG_ScreenBase lastActiveScreen;

		/// <summary>
		/// Callback and counters shared between PopAllScreens and OnCounterScreensClosed.
		/// </summary>
		private Action onAllScreensClosed;
		private int counterScreens;
		private int totalScreensInStack;

		#endregion

		#region Getters

		/// <summary>
		/// Get the list with all screens managed by this controller. Returning a read only list.
		/// </summary>
		public ReadOnlyCollection<EG_ScreenBase> GetScreens{ get{ return screensList.AsReadOnly(); } }

		#endregion

		#region Init & destroy

		public void Init()
		{
			stackScreens = new Stack<EG_ScreenBase>(30);
			for (int i=0; i<screensList.Count; ++i)
			{
				screensList[i].InitDefault();
			}
		}

		/// <summary>
		/// Drops the pending callback, destroys stacked screens top first, then destroys every
		/// registered screen.
		/// </summary>
		private void OnDestroy()
		{
			onAllScreensClosed = null;

			if (stackScreens != null)
			{
				for (int i=stackScreens.Count-1; i>-1; --i)
				{
					stackScreens.Pop().Destroy();
				}
				stackScreens.Clear();
			}
			
			if (screensList != null)
			{
				for (int i=screensList.Count-1; i>-1; --i)
	        	{
	        		screensList[i].Destroy();
	        	}
				screensList.Clear();
			}			
		}

		#endregion

		#region Public methods

		public void PushScreen(EG_ScreenBase screen, Action onOpenDone = null)
		{			
			// Only open, not-closing screens without CantBeClosed count; screens that cannot be
			// closed stay open under the new one.
			lastActiveScreen = GetOpenScreenButThisOne(screen);
			if (lastActiveScreen != null)
			{
				currentScreen = screen;
				PopScreen(OpenNewScreenAfterAnimations);
				return;
			}			

			// Reached when no other closable screen is open: the screen opens at once on top of
			// the stack.
			stackScreens.Push(screen);
			screen.OpenScreen(onOpenDone);
		}		

		/// <summary>
		/// Does nothing on an empty stack, and onCloseDone is then not invoked.
		/// </summary>
		public void PopScreen(Action onCloseDone = null)
		{
			if (stackScreens.Count > 0)
			{				
				EG_ScreenBase screenBase = stackScreens.Pop();
				// Controls are disabled before the close animation, so the closing screen takes no
				// input while it plays.
				screenBase.DisableControls();
				if (onCloseDone == null)
				{
					screenBase.CloseScreen(ReenablePreviousScreen);	
				}
				else
				{
					screenBase.CloseScreen(onCloseDone);
				}						
			}
		}

		public void PopAllScreens(Action onAllScreensClosed = null)
		{
			this.onAllScreensClosed = onAllScreensClosed;
			counterScreens = 0;
			// The count is taken before popping; OnCounterScreensClosed fires the callback once
			// that many closes have reported, e.g. 3 stacked screens fire it on the third report.
			totalScreensInStack = stackScreens.Count;
			if (totalScreensInStack == 0)
			{
				if (this.onAllScreensClosed != null)
				{
					this.onAllScreensClosed();
					this.onAllScreensClosed = null;
				}
				return;
			}
			
			// Every screen is popped at once and closes in parallel; the stack is empty when this
			// loop ends.
			for (int i=stackScreens.Count-1; i>-1; --i)
			{
				EG_ScreenBase screenBase = stackScreens.Pop();
				screenBase.DisableControls();
				screenBase.CloseScreen(OnCounterScreensClosed);					
			}
		}

		#endregion
		
		#region Private methods
		
		/// <summary>
		/// Callback for the close started by PushScreen; the waiting screen opens with no callback
		/// of its own.
		/// </summary>
		private void OpenNewScreenAfterAnimations()
		{
			stackScreens.Push(currentScreen);
			currentScreen.OpenScreen(null);
		}

		/// <summary>
		/// The new top stays in the stack; it gets its controls back if still open, or is opened
		/// again.
		/// </summary>
		private void ReenablePreviousScreen()
		{
			if (stackScreens.Count > 0)
			{				
				EG_ScreenBase screenBase = stackScreens.Peek();
				if (screenBase.IsOpen)
				{
					screenBase.EnableControls();
				}
				else
				{
					screenBase.OpenScreen();
				}				
			}
		}		

		/// <summary>
		/// Each closing screen reports here once; the stored callback is cleared after running so
		/// it fires only once.
		/// </summary>
		private void OnCounterScreensClosed()
		{
			counterScreens++;
			if (counterScreens < totalScreensInStack)
			{
				return;
			}

			if (onAllScreensClosed != null)
			{
				this.onAllScreensClosed();
				this.onAllScreensClosed = null;
			}
		}

		/// <summary>
		/// Excludes the given screen by reference; returns the first match in list order.
		/// </summary>
		private EG_ScreenBase GetOpenScreenButThisOne(EG_ScreenBase screen)
		{
			for (int i=0; i < screensList.Count; ++i)
			{
				if (screensList[i] != screen && screensList[i].IsOpen == true && screensList[i].IsClosing == false && screensList[i].CantBeClosed == false)
				{
					return screensList[i];
				}
			}
			return null;
		}

		#endregion
		
		#region screensList getters

		/// <summary>
		/// Same rule as the private overload but excludes by Id, compared case-insensitively with
		/// the current culture.
		/// </summary>
		public EG_ScreenBase GetOpenScreenButThisOne(string screenName)
		{
			for (int i=0; i < screensList.Count; ++i)
			{
				if (screensList[i].Id.Equals(screenName, StringComparison.CurrentCultureIgnoreCase) == false && screensList[i].IsOpen == true && screensList[i].IsClosing == false && screensList[i].CantBeClosed == false)
				{
					return screensList[i];
				}
			}
			return null;
		}

		/// <summary>
		/// Returns the first screen in list order that is a T, or null.
		/// </summary>
		public T GetScreen<T>() where T : EG_ScreenBase
		{
			for (int i=0; i < screensList.Count; ++i)
			{
				EG_ScreenBase screen = screensList[i];
				if (screen is T)
				{
					return screen as T;
				}
			}
			return default(T);
		}

		/// <summary>
		/// Needs both the type and a case-insensitive Id match; null if none.
		/// </summary>
		public T GetScreen<T>(string screenName) where T : EG_ScreenBase
		{
			EG_ScreenBase screen = screensList.FirstOrDefault(scr => scr is T && scr.Id.Equals(screenName, StringComparison.CurrentCultureIgnoreCase));
			if (screen != null)
			{
				return screen as T;
			}
			return default(T);
		}	

		public EG_ScreenBase GetScreen(string screenName)
		{
			EG_ScreenBase screen = screensList.FirstOrDefault(scr => scr.Id.Equals(screenName, StringComparison.CurrentCultureIgnoreCase));
			if (screen != null)
			{
				return screen;
			}
			return null;
		}

		#endregion	
		
		#region UTILS

		/// <summary>
		/// Fill list of all screens present in the game.
		/// </summary>
		[ContextMenu("Get all screens")]
		private void FillAllScreens()
		{
			// Replaces the list with the EG_ScreenBase components found in the loaded scenes;
			// FindObjectsOfType skips inactive objects.
			screensList = new List<EG_ScreenBase>(40);
			EG_ScreenBase[] temp = GameObject.FindObjectsOfType<EG_ScreenBase>();
			for (int i=0; i < temp.Length; ++i)
			{
				screensList.Add(temp[i]);
			}
		}

		#endregion
	}
}
