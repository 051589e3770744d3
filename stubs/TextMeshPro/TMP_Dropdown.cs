// Stand-in for TextMeshPro's TMP_Dropdown: holds its option list and selected index, fires onValueChanged when the index changes.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_Dropdown : Selectable
    {
        [Serializable]
        public class OptionData
        {
        }

        [Serializable]
        public class DropdownEvent : UnityEvent<int>
        {
        }

        public List<OptionData> options = new List<OptionData>();
        public DropdownEvent onValueChanged = new DropdownEvent();

        private int currentValue;

        public int value
        {
            get { return currentValue; }
            set
            {
                int clamped = options.Count == 0 ? 0 : Math.Clamp(value, 0, options.Count - 1);
                if (clamped == currentValue)
                    return;
                currentValue = clamped;
                onValueChanged.Invoke(currentValue);
            }
        }

        public void Show()
        {
            // The option list is only drawn by Unity; nothing to open here.
        }
    }
}
