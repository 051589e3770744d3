/*
 * Wraps an NGUI toggle as a navigation item with no inner positions: all four directions only move
 * focus to neighbouring items. DoAction flips the checked state. The new state reaches
 * onActionDone only through OnChangeValueToggle, which SetListener registers on the toggle's
 * onChange; DoAction never calls it directly. Init must run first, because every member uses the
 * cached widget.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace welvalin.welvalin.ui {
    public class UINavItemToggleNGUI : EG_NavigationItem {
        UIToggle widget;

        /// <summary>
        /// Private and never assigned here, so GetNumberOfSubItems always returns 0 for a toggle.
        /// </summary>
        int NumberOfSubItems { get; set; }

        public override void Init () {
            base.Init ();
            widget = GetComponent<UIToggle> ();

            for (int i = 0; i < navigationItemEffects.Length; i++) {
                navigationItemEffects[i].DoDisableEffect ();
            }

        }

        public override void Destroy () {
            base.Destroy ();
            widget = null;
        }

        public override void SelectItem () {
            for (int i = 0; i < navigationItemEffects.Length; i++) {
                navigationItemEffects[i].DoItemEffect ();
            }
            if (onSelected != null) onSelected (NavigationItemId);
        }

        public override void UnSelectItem () {
            for (int i = 0; i < navigationItemEffects.Length; i++) {
                navigationItemEffects[i].DoDisableEffect ();
            }
        }
        public override void SetItemValue<T> (T _value) {
            try {
                // Convert.ToBoolean accepts bools, numbers (non-zero is true) and the strings
                // "True"/"False" in any case; any other string throws FormatException and leaves
                // the toggle unchecked.
                bool v = System.Convert.ToBoolean (_value);
                widget.value = v;
            } catch (System.FormatException) {
                widget.value = false;
            }
        }

        public override T GetValue<T> () {
            // Converts the bool to T, so true read as int gives 1.
            return ((T)System.Convert.ChangeType (widget.value, typeof (T)));
        }

        public override Vector3 GetPivotPosition () {
            // Requires at least one effect; only the first supplies the pivot.
            return navigationItemEffects[0].GetPivotPosition ();
        }

        public override int GetNumberOfSubItems () {
            return NumberOfSubItems;
        }

        public override string GetName () {
            return widget.name;
        }

        public override void DoAction (int idAction) {
            this.idAction = idAction;
            // Flips the state with notification on, so the onChange handler, not this method,
            // reports the new value with the idAction stored just above.
            widget.Set (!widget.value, true);
        }

        public override void SetListener () {
            if (widget == null) {
                // A null widget here means Init has not run, so no handler is registered and
                // toggling would report nothing; the object name identifies which item it is.
                Debug.LogError ("widget is null in SetListener= " + gameObject.name);
                return;
            }
            // Removed before added, so repeated calls leave one registration.
            EventDelegate.Remove (widget.onChange, OnChangeValueToggle);
            EventDelegate.Add (widget.onChange, OnChangeValueToggle);
        }

        public override void RemoveListener () {
            if (widget == null) {
                return;
            }
            EventDelegate.Remove (widget.onChange, OnChangeValueToggle);
        }

        void OnChangeValueToggle () {
            if (onActionDone != null) {
                // Sends the state after the change as the single payload entry.
                onActionDone (NavigationItemId, idAction, new object[] { widget.value });
            }
        }

        public override void NavigateDown () {
            // go to the item at the bottom
            if (itemDown == null) {
                // With no neighbour below, focus stays here; noNavigationDirection is true only
                // when the item has no neighbour at all.
                if (itemLeft != null) {
                    noNavigationDirection = false;
                } else if (itemUp != null) {
                    noNavigationDirection = false;
                } else if (itemRight != null) {
                    noNavigationDirection = false;
                } else {
                    noNavigationDirection = true;
                }

                indexNavigation = NavigationItemId;
            } else {
                noNavigationDirection = false;
                indexNavigation = itemDown.NavigationItemId;
            }
        }

        public override void NavigateUp () {

            // go to the item at the top
            if (itemUp == null) {
                if (itemLeft != null) {
                    noNavigationDirection = false;
                } else if (itemDown != null) {
                    noNavigationDirection = false;
                } else if (itemRight != null) {
                    noNavigationDirection = false;
                } else {
                    noNavigationDirection = true;
                }

                indexNavigation = NavigationItemId;
            } else {
                noNavigationDirection = false;
                indexNavigation = itemUp.NavigationItemId;
            }
        }

        public override void NavigateRight () {

            // go to the item at the right
            if (itemRight == null) {
                // Same fallback for the right direction: focus stays, and the flag is set only if
                // every neighbour is missing.
                if (itemLeft != null) {
                    noNavigationDirection = false;
                } else if (itemUp != null) {
                    noNavigationDirection = false;
                } else if (itemDown != null) {
                    noNavigationDirection = false;
                } else {
                    noNavigationDirection = true;
                }
                indexNavigation = NavigationItemId;
            } else {
                noNavigationDirection = false;
                indexNavigation = itemRight.NavigationItemId;
            }
        }

        public override void NavigateLeft () {
            // go to the item at the left
            if (itemLeft == null) {
                if (itemDown != null) {
                    noNavigationDirection = false;
                } else if (itemUp != null) {
                    noNavigationDirection = false;
                } else if (itemRight != null) {
                    noNavigationDirection = false;
                } else {
                    noNavigationDirection = true;
                }

                indexNavigation = NavigationItemId;
            } else {
                noNavigationDirection = false;
                indexNavigation = itemLeft.NavigationItemId;
            }
        }
    }
}
