/*
 * Pairs a numeric Value with a Name string for a sender. Name stays null until SetData supplies
 * one, because neither constructor assigns it.
 */
using UnityEngine;

namespace welvalin.welvalin.data
{
    [System.Serializable]
    public class EG_MessagePickedUpObject : EG_Message
    {
        public uint Value { get; private set; }
        public string Name { get; private set; }

        public EG_MessagePickedUpObject() : base()
        {
            IsLocal = true;
            SenderId = 0;
            Value = 0;
        }
        
        public EG_MessagePickedUpObject(uint id) : base(id)
        {

        }
        
        /// <summary>
        /// Replaces Value, Name and the sender together, and marks the message local.
        /// </summary>
        public void SetData(uint senderId, uint value, string name)
        {
            IsLocal = true;
            SenderId = senderId;
            Value = value;
            Name = name;
        }
    }
}
