/*
 * Carries a single int Value with a sender id. Both constructors leave Value at 0, and SetData
 * replaces it.
 */
using UnityEngine;

namespace welvalin.welvalin.data
{
    [System.Serializable]
    public class EG_MessageUpdateStoreCurrencyUI : EG_Message
    {
        public int Value { get; private set; }

        public EG_MessageUpdateStoreCurrencyUI() : base()
        {
            IsLocal = true;
            SenderId = 0;
        }
        
        public EG_MessageUpdateStoreCurrencyUI(uint id) : base(id)
        {
            Value = 0;
        }
        
        /// <summary>
        /// value is signed and not validated, so a negative number is stored as given.
        /// </summary>
        public void SetData(uint senderId, int value)
        {
            IsLocal = true;
            SenderId = senderId;
            Value = value;
        }
    }
}
