/*
 * Drives an NGUI slider from directional navigation. UpdateObjectStats must run after Init: it
 * takes the slider's step count as NumberOfSubItems and totalNavigationPoints, and it picks the
 * slider's axis from its fill direction. Presses along that axis move NavigationSubItemIndex one
 * step and write that step's rounded fraction to the slider. Presses across the axis move focus to
 * the neighbouring items. Values reach onActionDone through OnSliderChangeValue, which DoAction
 * calls directly and SetListener also registers on the slider's onChange.
 */
using System.Collections.Generic;
using UnityEngine;

namespace welvalin.welvalin.ui {
    public class UINavItemSliderNGUI : EG_NavigationItem {
        UISlider widget;

        /// <summary>
        /// Step count from the slider; it is both the upper clamp for NavigationSubItemIndex and
        /// the divisor that turns an index into a value from 0 to 1.
        /// </summary>
        int NumberOfSubItems { get; set; }

        public override void Init () {
            base.Init ();
            widget = GetComponent<UISlider> ();
            for (int i = 0; i < navigationItemEffects.Length; i++) {
                navigationItemEffects[i].DoDisableEffect ();
            }

        }

        public override void Destroy () {
            base.Destroy ();
            widget = null;
        }

        public override void UpdateObjectStats (int totalNavPoints, Navigation navigationType) {
            NumberOfSubItems = widget.numberOfSteps;

            // Left-to-right and right-to-left fills make left/right adjust the slider; every other
            // fill direction makes up/down adjust it instead.
            if (widget.fillDirection == UIProgressBar.FillDirection.RightToLeft || widget.fillDirection == UIProgressBar.FillDirection.LeftToRight) {
                this.navigationType = Navigation.Horizontal;
            } else {
                this.navigationType = Navigation.Vertical;
            }
            totalNavigationPoints = NumberOfSubItems;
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
                // Anything convertible to float, such as the rounded double passed by the
                // navigation methods, goes straight into the slider; a string that does not parse
                // sets it to 0.
                float v = System.Convert.ToSingle (_value);
                widget.value = v;

            } catch (System.FormatException) {
                widget.value = 0;
            }
        }

        public override T GetValue<T> () {
            // Converts the slider's float to T; Convert rounds for integral types, so 0.8 read as
            // int gives 1.
            return ((T)System.Convert.ChangeType (widget.value, typeof (T)));
        }

        public override Vector3 GetPivotPosition () {
            // Needs at least one entry in navigationItemEffects.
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
            // Writes the current value back and then calls the handler directly, so a confirm
            // press reports the value to onActionDone with this idAction.
            widget.Set (widget.value, false);
            OnSliderChangeValue ();
        }

        public override void SetListener () {
            if (widget == null) {
                return;
            }
            // Removed before added, so repeated calls leave a single registration.
            EventDelegate.Remove (widget.onChange, OnSliderChangeValue);
            EventDelegate.Add (widget.onChange, OnSliderChangeValue);
        }

        public override void RemoveListener () {
            if (widget == null) {
                return;
            }
            EventDelegate.Remove (widget.onChange, OnSliderChangeValue);
        }

        void OnSliderChangeValue () {

            if (onActionDone != null) {
                // The raw slider value is the only payload entry.
                onActionDone (NavigationItemId, idAction, new object[] { widget.value });
            }

        }

        public override void NavigateDown () {
            if (navigationType == Navigation.Vertical) {
                // Advances one step, clamped to the step count; with 4 steps the index stops at 4,
                // which maps to 1.0.
                NavigationSubItemIndex++;
                if (NavigationSubItemIndex > NumberOfSubItems) {
                    NavigationSubItemIndex = NumberOfSubItems;
                }
                // Step index over step count, rounded to one decimal: 3 of 4 steps gives 0.75,
                // stored as 0.8. With 0 steps the division is undefined, so no value is set.
                double v = System.Math.Round (((float) NavigationSubItemIndex / NumberOfSubItems), 1, System.MidpointRounding.AwayFromZero);
                if (NumberOfSubItems > 0) SetItemValue (v);
                indexNavigation = NavigationItemId;
                return;
            }

            // go to the item at the bottom
            if (itemDown == null) {
                // With no neighbour below, focus stays here; noNavigationDirection is true only
                // when no neighbour exists on any side.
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
            if (navigationType == Navigation.Vertical) {
                NavigationSubItemIndex--;
                // Below the first step the index is held at 0 and the slider is set to 0.
                // Otherwise the same rounding as NavigateDown applies: step 1 of 4 gives 0.25,
                // which rounds away from zero to 0.3.
                if (NavigationSubItemIndex < 0) {
                    NavigationSubItemIndex = 0;
                    SetItemValue (0f);
                } else if (NumberOfSubItems > 0) {
                    double v = System.Math.Round (((float) NavigationSubItemIndex / NumberOfSubItems), 1, System.MidpointRounding.AwayFromZero);
                    SetItemValue (v);
                }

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
            // Horizontal sliders use right to add a step, with the same clamp, rounding and
            // zero-step guard as NavigateDown.
            if (navigationType == Navigation.Horizontal) {

                NavigationSubItemIndex++;
                if (NavigationSubItemIndex > NumberOfSubItems) {
                    NavigationSubItemIndex = NumberOfSubItems;
                }

                double v = System.Math.Round (((float) NavigationSubItemIndex / NumberOfSubItems), 1, System.MidpointRounding.AwayFromZero);
                if (NumberOfSubItems > 0) SetItemValue (v);

                indexNavigation = NavigationItemId;
                return;
            }

            // go to the item at the right
            if (itemRight == null) {
                // With no neighbour to the right, focus stays here; the flag turns true only when
                // all four neighbours are missing.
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
            // Mirrors NavigateUp for horizontal sliders: stepping below 0 pins the slider to 0.
            if (navigationType == Navigation.Horizontal) {

                NavigationSubItemIndex--;
                if (NavigationSubItemIndex < 0) {
                    NavigationSubItemIndex = 0;
                    SetItemValue (0f);
                } else if (NumberOfSubItems > 0) {
                    double v = System.Math.Round (((float) NavigationSubItemIndex / NumberOfSubItems), 1, System.MidpointRounding.AwayFromZero);
                    SetItemValue (v);
                }
                indexNavigation = NavigationItemId;
                return;
            }

            // go to the item at the left
            if (itemLeft == null) {
                if (itemRight != null) {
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
                indexNavigation = itemLeft.NavigationItemId;
            }
        }
    }
}
