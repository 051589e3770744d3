// Stand-in for Unity UI's InputField: holds its text; onValueChanged fires when the text changes, no keyboard is read.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class InputField : Selectable
    {
        [Serializable]
        public class OnChangeEvent : UnityEvent<string>
        {
        }

        private string current = "";

        public OnChangeEvent onValueChanged = new OnChangeEvent();

        public string text
        {
            get { return current; }
            set
            {
                string v = value ?? "";
                if (v == current)
                    return;
                current = v;
                onValueChanged.Invoke(current);
            }
        }
    }
}
