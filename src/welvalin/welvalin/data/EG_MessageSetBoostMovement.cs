/*
 * Carries one float Value with a sender id. It is filled either by the two-argument constructor or
 * by SetData.
 */
using UnityEngine;

namespace welvalin.welvalin.data
{
    [System.Serializable]
    public class EG_MessageSetBoostMovement : EG_Message
    {
        public float Value { get; private set; }

        public EG_MessageSetBoostMovement() : base()
        {
            IsLocal = true;
            SenderId = 0;
        }
        
        /// <summary>
        /// senderId goes only to the base constructor; IsLocal is not set here, only in the
        /// parameterless constructor and SetData.
        /// </summary>
        public EG_MessageSetBoostMovement(uint senderId, float value) : base(senderId)
        {
            Value = value;
        }
        
        public void SetData(uint senderId, float value)
        {
            IsLocal = true;
            SenderId = senderId;
            Value = value;
        }
    }
}
