/*
 * Carries a float Volume for a sender. It is filled either by the two-argument constructor or by
 * SetData.
 */
using UnityEngine;

namespace welvalin.welvalin.data
{
    [System.Serializable]
    public class EG_MessageSoundChanged : EG_Message
    {
        public float Volume { get; private set; }

        public EG_MessageSoundChanged() : base()
        {
            IsLocal = true;
            SenderId = 0;
        }
        
        /// <summary>
        /// Passes senderId to the base and then assigns SenderId again. No range is enforced on
        /// volume, and IsLocal is not set.
        /// </summary>
        public EG_MessageSoundChanged(uint senderId, float volume) : base(senderId)
        {
            SenderId = senderId;
            Volume = volume;
        }
        
        public void SetData(uint senderId, float volume)
        {
            IsLocal = true;
            SenderId = senderId;
            Volume = volume;
        }
    }
}
