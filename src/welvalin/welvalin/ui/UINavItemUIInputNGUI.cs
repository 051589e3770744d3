/*
 * Wraps an NGUI text input as a navigation item that is edited in two presses. The first DoAction
 * focuses the field and empties it; while it has focus, every direction keeps focus on this item.
 * The second DoAction commits the text with Submit and releases focus. The text reaches
 * onActionDone through OnInputfieldChangeValue, which SetListener registers on onSubmit.
 */
using System.Collections.Generic;
using UnityEngine;

namespace welvalin.welvalin.ui {
    public class UINavItemUIInputNGUI : EG_NavigationItem {
        UIInput widget;

        /// <summary>
        /// Private and never assigned here, so GetNumberOfSubItems returns 0.
        /// </summary>
        int NumberOfSubItems { get; set; }

        public override void Init () {
            base.Init ();
            widget = GetComponent<UIInput> ();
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
                // Stores the value's string form; on FormatException the field is emptied instead.
                string v = System.Convert.ToString (_value);
                widget.value = v;
            } catch (System.FormatException) {
                widget.value = "";
            }
        }

        public override T GetValue<T> () {
            // Converts the text to T, so "42" read as int gives 42; text that does not parse
            // throws from Convert.ChangeType rather than giving a default.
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

            // Not yet focused: focus and clear, so typing starts from an empty field and the old
            // text is gone even if nothing is submitted later.
            if (!widget.isSelected) {
                widget.isSelected = true;
                widget.value = "";
            } else {
                // Already focused: write the text back, submit so the onSubmit listener reports it
                // with this idAction, then release focus so the directions move between items
                // again.
                widget.Set (widget.value, false);
                widget.Submit ();
                widget.isSelected = false;
            }
        }

        public override void SetListener () {
            if (widget == null) {
                return;
            }
            // Listening on onSubmit means only committed text is reported; removing first prevents
            // a double registration.
            EventDelegate.Remove (widget.onSubmit, OnInputfieldChangeValue);
            EventDelegate.Add (widget.onSubmit, OnInputfieldChangeValue);
        }

        public override void RemoveListener () {
            if (widget == null) {
                return;
            }
            EventDelegate.Remove (widget.onSubmit, OnInputfieldChangeValue);
        }

        void OnInputfieldChangeValue () {

            if (onActionDone != null) {
                // The submitted text is the single payload entry.
                onActionDone (NavigationItemId, idAction, new object[] { widget.value });
            }

        }

        public override void NavigateDown () {
            // While editing, the press is absorbed: indexNavigation stays on this item and
            // noNavigationDirection keeps its last value.
            if (widget.isSelected) {
                indexNavigation = NavigationItemId;
                return;
            }

            // go to the item at the bottom
            if (itemDown == null) {
                // With no neighbour below, focus stays here; noNavigationDirection is true only
                // when all four neighbours are missing.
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
            // Same hold while editing as in NavigateDown.
            if (widget.isSelected) {
                indexNavigation = NavigationItemId;
                return;
            }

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
            // Editing keeps focus here regardless of the right neighbour.
            if (widget.isSelected) {
                indexNavigation = NavigationItemId;
                return;
            }

            // go to the item at the right
            if (itemRight == null) {
                if (itemLeft != null) {
                    noNavigationDirection = false;
                } else if (itemDown != null) {
                    noNavigationDirection = false;
                } else if (itemUp != null) {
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
            // Editing keeps focus here regardless of the left neighbour.
            if (widget.isSelected) {
                indexNavigation = NavigationItemId;
                return;
            }

            // go to the item at the left
            if (itemLeft == null) {
                if (itemUp != null) {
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
                indexNavigation = itemLeft.NavigationItemId;
            }
        }
    }
}
