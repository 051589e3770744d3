/*
 * Holds a PlayerId alongside the sender id. Both constructors set PlayerId to 0, and SetData fills
 * in the real value.
 */
using UnityEngine;

namespace welvalin.welvalin.data
{
    [System.Serializable]
    public class EG_MessagePlayerDead : EG_Message
    {
        public uint PlayerId { get; private set; }

        public EG_MessagePlayerDead(): base()
        {
            IsLocal = true;
            SenderId = 0;
            PlayerId = 0;
        }
        
        public EG_MessagePlayerDead(uint id): base(id)
        {
            PlayerId = 0;
        }

        /// <summary>
        /// Stores senderId and playerId independently; nothing here checks or links the two.
        /// </summary>
        public void SetData(uint senderId, uint playerId)
        {
            IsLocal = true;
            SenderId = senderId;
            PlayerId = playerId;
        }
    }
}
