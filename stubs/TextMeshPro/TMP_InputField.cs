// Stand-in for TextMeshPro's TMP_InputField: holds its text; onEndEdit keeps listeners (no keyboard ever ends an edit).
using System;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_InputField : Selectable
    {
        [Serializable]
        public class SubmitEvent : UnityEvent<string>
        {
        }

        public SubmitEvent onEndEdit = new SubmitEvent();

        private string currentText = "";

        public string text
        {
            get { return currentText; }
            set { currentText = value ?? ""; }
        }

        public void ActivateInputField()
        {
            // No keyboard: focusing starts no edit, so onEndEdit is raised only by its own Invoke.
        }
    }
}
