/*
 * Navigation item that wraps an NGUI UIButton. Selecting plays its effects and reports its id. A
 * click or DoAction reports the action through onActionDone, and a short timer then returns the
 * button to its Normal state. Each Navigate method sets indexNavigation to the neighbour in that
 * direction, or to the item's own id when there is none. Init must run before the other members,
 * since it caches the UIButton.
 */
using System.Collections.Generic;
using UnityEngine;
using welvalin.welvalin.util;

namespace welvalin.welvalin.ui
{
	public class UINavItemButtonNGUI : EG_NavigationItem
	{
		/// <summary>
		/// Cached by Init and cleared by Destroy; members that use it without a null check throw
		/// before Init or after Destroy.
		/// </summary>
		private UIButton widget;

		public override void Init()
		{
			base.Init();
			widget = GetComponent<UIButton>();
			// Effects start disabled until the item is selected.
			for (int i=0; i<navigationItemEffects.Length; i++)
			{
				navigationItemEffects[i].DoDisableEffect();
			}
		}		

		public override void Destroy()
		{
			base.Destroy();
			widget = null;
		}

		/// <summary>
		/// Plays every effect, then passes this item's id to the onSelected listener if one is set.
		/// </summary>
		public override void SelectItem()
		{
			for (int i=0; i<navigationItemEffects.Length; i++)
			{
				navigationItemEffects[i].DoItemEffect();
			}
			if (onSelected != null)
			{
				onSelected(NavigationItemId);
			}
		}

		public override void UnSelectItem()
		{
			for (int i=0; i<navigationItemEffects.Length; i++)
			{
				navigationItemEffects[i].DoDisableEffect();
			}
			// After 0.1 s the button is reset to Normal; the item is passed as the timer context
			// and cast back in the callback.
			EG_Singleton<EG_Core>.GetInstance().StartTimer(0.1f, true, this, cacheAction => 
			{
				((UINavItemButtonNGUI)cacheAction.Context).OnUnselectItemAnimationEnd();				
			});
		}

		private void OnUnselectItemAnimationEnd()
		{
			if (widget != null)
			{
				widget.SetState(UIButtonColor.State.Normal, true);
			}
		}

		public override Vector3 GetPivotPosition()
		{
			// Needs at least one navigation effect; the first one's pivot stands for the whole
			// item.
			return navigationItemEffects[0].GetPivotPosition();
		}

		public override string GetName()
		{
			return widget.name;
		}

		/// <summary>
		/// Stores idAction for OnClickDefault to report and shows the Pressed state before running
		/// the click path.
		/// </summary>
		public override void DoAction(int idAction)
		{
			this.idAction = idAction;
			widget.SetState(UIButtonColor.State.Pressed, true);			
			OnClickDefault();
		}

		public override void SetListener()
		{
			if (widget == null)
			{
				return;
			}
			
			// Removing before adding keeps exactly one registration when SetListener is called
			// more than once.
			EventDelegate.Remove(widget.onClick, OnClickDefault);
            EventDelegate.Add(widget.onClick, OnClickDefault);            
		}

		public override void RemoveListener()
		{
			if (widget == null)
			{
				return;
			}			
			EventDelegate.Remove(widget.onClick, OnClickDefault);
		}

		private void OnClickDefault()
		{
			// After 0.08 s the Pressed look is reset to Normal, while the action is reported right
			// away.
			EG_Singleton<EG_Core>.GetInstance().StartTimer(0.08f, true, this, cacheAction => 
			{
				((UINavItemButtonNGUI)cacheAction.Context).OnUnselectItemAnimationEnd();				
			});
			
			if (onActionDone != null)
			{
				onActionDone(NavigationItemId, idAction, null);
			}			
		}

		/// <summary>
		/// With no down neighbour, indexNavigation stays on this item's id and
		/// noNavigationDirection is true only if all four neighbours are null; with one,
		/// indexNavigation becomes that neighbour's id.
		/// </summary>
		public override void NavigateDown()
		{
			if (itemDown == null)
			{
				if (itemUp != null)
				{
					noNavigationDirection = false;
				}
				else if (itemLeft != null)
				{
					noNavigationDirection = false;
				}
				else if (itemRight != null)
				{
					noNavigationDirection = false;
				}
				else
				{
					noNavigationDirection = true;
				}
				indexNavigation = NavigationItemId;
			}
			else
			{
				noNavigationDirection = false;
				indexNavigation = itemDown.NavigationItemId;
			}		
		}

		/// <summary>
		/// Same rule as NavigateDown, using the up neighbour.
		/// </summary>
		public override void NavigateUp()
		{
			if (itemUp == null)
			{
				if (itemDown != null)
				{
					noNavigationDirection = false;
				}
				else if (itemLeft != null)
				{
					noNavigationDirection = false;
				}
				else if (itemRight != null)
				{
					noNavigationDirection = false;
				}
				else
				{
					noNavigationDirection = true;
				}
				indexNavigation = NavigationItemId;
			}
			else
			{
				noNavigationDirection = false;
				indexNavigation = itemUp.NavigationItemId;
			}			
		}

		/// <summary>
		/// Same rule as NavigateDown, using the right neighbour.
		/// </summary>
		public override void NavigateRight()
		{
			if (itemRight == null)
			{
				if (itemDown != null)
				{
					noNavigationDirection = false;
				}
				else if (itemLeft != null)
				{
					noNavigationDirection = false;
				}
				else if (itemUp != null)
				{
					noNavigationDirection = false;
				}
				else
				{
					noNavigationDirection = true;
				}
				indexNavigation = NavigationItemId;
			}
			else
			{
				noNavigationDirection = false;
				indexNavigation = itemRight.NavigationItemId;
			}
		}

		/// <summary>
		/// Same rule as NavigateDown, using the left neighbour.
		/// </summary>
		public override void NavigateLeft()
		{
			if (itemLeft == null)
			{
				if (itemDown != null)
				{
					noNavigationDirection = false;
				}
				else if (itemUp != null)
				{
					noNavigationDirection = false;
				}
				else if (itemRight != null)
				{
					noNavigationDirection = false;
				}
				else
				{
					noNavigationDirection = true;
				}
				indexNavigation = NavigationItemId;
			}
			else
			{
				noNavigationDirection = false;
				indexNavigation = itemLeft.NavigationItemId;
			}
		}
	}
}
