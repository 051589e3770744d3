/*
 * Adapts an NGUI popup list to the directional navigation of EG_NavigationItem. Init caches the
 * UIPopupList and turns its effects off. UpdateObjectStats must run before up/down navigation,
 * because it sets the highest entry index that clamps the highlight. DoAction works in two
 * presses: the first opens the list and puts the highlight on the first entry, up/down then move
 * the highlight while left/right are ignored, and the next DoAction confirms. The result leaves
 * through OnDropdownChangeValue to onActionDone, either from that confirm or from the widget's
 * onChange once SetListener has registered it.
 */
using System.Collections.Generic;
using UnityEngine;

namespace welvalin.welvalin.ui {
    public class UINavItemPopupListNGUI : EG_NavigationItem {
        /// <summary>
        /// Cached in Init and cleared in Destroy; the other members dereference it, so Init must
        /// run first.
        /// </summary>
        UIPopupList widget;
        /// <summary>
        /// Label under the highlight, captured when DoAction confirms; when null,
        /// OnDropdownChangeValue reports the index of the widget's own value instead.
        /// </summary>
        UILabel lblSelected;

        /// <summary>
        /// Highest valid entry index, not the entry count: 4 entries give 3, and an empty list
        /// gives -1.
        /// </summary>
        int NumberOfSubItems { get; set; }

        public override void Init () {
            base.Init ();
            widget = GetComponent<UIPopupList> ();
            for (int i = 0; i < navigationItemEffects.Length; i++) {
                navigationItemEffects[i].DoDisableEffect ();
            }
        }

        public override void Destroy () {
            base.Destroy ();
            widget = null;
        }

        public override void UpdateObjectStats (int totalNavPoints, Navigation navigationType) {
            var total = widget.items.Count;
            totalNavPoints = total - 1;
            // Stored as the last index so NavigateDown can clamp NavigationSubItemIndex against it
            // directly.
            NumberOfSubItems = total - 1;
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
                // The value is shown as its string form; on FormatException the selection becomes
                // empty.
                string v = System.Convert.ToString (_value);
                widget.value = v;
            } catch (System.FormatException) {
                widget.value = "";
            }
        }

        /// <summary>
        /// A current value that is not one of the entries gives the type's default.
        /// </summary>
        public override T GetValue<T> () {
            // A found entry is converted from its string, so "3" read as int gives 3, while text
            // that does not parse as T throws from Convert.ChangeType.
            int index = widget.items.IndexOf (widget.value);
            if (index == -1) return default (T);
            return ((T)System.Convert.ChangeType (widget.items[index], typeof (T)));
        }

        public override Vector3 GetPivotPosition () {
            // Needs at least one effect; only the first supplies the pivot.
            return navigationItemEffects[0].GetPivotPosition ();
        }

        public override int GetNumberOfSubItems () {
            return NumberOfSubItems;
        }

        public override string GetName () {
            return widget.name;
        }

        public override void DoAction (int idAction) {
            // Kept so OnDropdownChangeValue, which may also run later from onChange, reports this
            // action id.
            this.idAction = idAction;
            // isOpen is static on UIPopupList, so any open popup makes this press a confirm: the
            // highlighted label is taken and reported at once.
            if (UIPopupList.isOpen) {
                lblSelected = widget.GetLabels[NavigationSubItemIndex];
                OnDropdownChangeValue ();
            } else {
                // Opening clears the confirmed label and restarts the highlight at the first
                // entry.
                lblSelected = null;
                NavigationSubItemIndex = 0;
                widget.Show ();
            }
        }

        public override void SetListener () {
            if (widget == null) {
                return;
            }
            // Removing before adding keeps repeated calls from registering the handler twice,
            // which would report each change twice.
            EventDelegate.Remove (widget.onChange, OnDropdownChangeValue);
            EventDelegate.Add (widget.onChange, OnDropdownChangeValue);
        }

        public override void RemoveListener () {
            if (widget == null) {
                return;
            }
            EventDelegate.Remove (widget.onChange, OnDropdownChangeValue);
        }
        void OnDropdownChangeValue () {
            // With no receiver the method returns before closing the list.
            if (onActionDone == null) return;

            widget.CloseSelf ();
            // On a confirm, the child label gets the highlighted text and the navigation index is
            // sent; otherwise the index of the current value among the entries is sent, which is
            // -1 when the value is not one of them.
            if (lblSelected != null) {
                widget.GetComponentInChildren<UILabel> ().text = lblSelected.text;
                onActionDone (NavigationItemId, idAction, new object[] { NavigationSubItemIndex });
            } else {
                int index = widget.items.IndexOf (widget.value);
                onActionDone (NavigationItemId, idAction, new object[] { index });
            }
        }

        public override void NavigateRight () {
            // While the list is open, horizontal input is ignored and indexNavigation keeps its
            // last value.
            if (UIPopupList.isOpen)
                return;

            // With no right neighbour focus stays here; noNavigationDirection becomes true only
            // when none of the four neighbours exists.
            if (itemRight == null) {
                if (itemUp != null) {
                    noNavigationDirection = false;
                } else if (itemDown != null) {
                    noNavigationDirection = false;
                } else if (itemLeft != null) {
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
            if (UIPopupList.isOpen)
                return;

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

        public override void NavigateDown () {
            if (UIPopupList.isOpen) {
                // Moves the highlight down and clamps it to the last index: with 3 entries,
                // NumberOfSubItems is 2, so 2 goes to 3 and back to 2.
                NavigationSubItemIndex++;
                if (NavigationSubItemIndex > NumberOfSubItems) {
                    NavigationSubItemIndex = NumberOfSubItems;
                }
                // Only highlights the label and keeps focus here; the entry is taken when DoAction
                // confirms.
                widget.Select (widget.GetLabels[NavigationSubItemIndex]);
                indexNavigation = NavigationItemId;
                return;
            }
            if (itemDown == null) {
                if (itemUp != null) {
                    noNavigationDirection = false;
                } else if (itemLeft != null) {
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
            if (UIPopupList.isOpen) {
                // Moves the highlight up and stops at the first entry: 0 goes to -1 and back to 0.
                NavigationSubItemIndex--;
                if (NavigationSubItemIndex == -1) {
                    NavigationSubItemIndex = 0;
                }
                widget.Select (widget.GetLabels[NavigationSubItemIndex]);
                indexNavigation = NavigationItemId;
                return;
            }

            if (itemUp == null) {
                if (itemDown != null) {
                    noNavigationDirection = false;
                } else if (itemLeft != null) {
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

    }
}
