/*
 * Carries a single boolean Value and a sender id. It is built empty and then filled by SetData,
 * which also marks it local.
 */
using UnityEngine;

namespace welvalin.welvalin.data
{
    [System.Serializable]
    public class EG_MessageDisableControlsUI : EG_Message
    {
        public bool Value { get; private set; }

        public EG_MessageDisableControlsUI() : base()
        {
            IsLocal = true;
            SenderId = 0;
        }
        
        /// <summary>
        /// Value stays false, the bool default, until SetData is called.
        /// </summary>
        public EG_MessageDisableControlsUI(uint id) : base(id)
        {
        }
        
        public void SetData(uint senderId, bool value)
        {
            IsLocal = true;
            SenderId = senderId;
            Value = value;
        }
    }
}
