/*
 * Carries an int Value and an int MaxValue for a sender. The parameterless constructor zeroes
 * both, and SetData replaces both.
 */
using UnityEngine;

namespace welvalin.welvalin.data
{
    [System.Serializable]
    public class EG_MessageUpdateBossHealthUI : EG_Message
    {
        public int Value { get; private set; }
        public int MaxValue { get; private set; }

        public EG_MessageUpdateBossHealthUI() : base()
        {
            IsLocal = true;
            SenderId = 0;
            Value = 0;
            MaxValue = 0;
        }
        
        public EG_MessageUpdateBossHealthUI(uint id) : base(id)
        {
        }
        
        /// <summary>
        /// Both are signed ints, so negative numbers are stored as given; nothing checks that value
        /// is at most maxvalue.
        /// </summary>
        public void SetData(uint senderId, int value, int maxvalue)
        {
            IsLocal = true;
            SenderId = senderId;
            Value = value;
            MaxValue = maxvalue;
        }
    }
}
