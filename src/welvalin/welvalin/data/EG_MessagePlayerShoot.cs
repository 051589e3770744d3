/*
 * Holds a PlayerId next to the sender id. Both constructors start PlayerId at 0, and SetData fills
 * it in.
 */
using UnityEngine;

namespace welvalin.welvalin.data
{
    [System.Serializable]
    public class EG_MessagePlayerShoot : EG_Message
    {
        public uint PlayerId { get; private set; }

        public EG_MessagePlayerShoot(): base()
        {
            IsLocal = true;
            SenderId = 0;
            PlayerId = 0;
        }
        
        public EG_MessagePlayerShoot(uint id): base(id)
        {
            PlayerId = 0;
        }

        /// <summary>
        /// senderId and playerId are kept as separate values; this method does not relate or
        /// validate them.
        /// </summary>
        public void SetData(uint senderId, uint playerId)
        {
            IsLocal = true;
            SenderId = senderId;
            PlayerId = playerId;
        }
    }
}
