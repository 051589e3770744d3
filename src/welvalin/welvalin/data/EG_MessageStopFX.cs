/*
 * Names an effect id and a handler id, the same pair that EG_MessageFX carries.
 */
using UnityEngine;

namespace welvalin.welvalin.data
{
    [System.Serializable]
    public class EG_MessageStopFX : EG_Message
    {
        public int FXId { get; private set; }
        public int HandlerId { get; private set; }
        
        /// <summary>
        /// Neither id is set here, so both start at 0 rather than the -1 used by EG_MessageFX.
        /// </summary>
        public EG_MessageStopFX() : base()
        {
            IsLocal = true;
            SenderId = 0;
        }

        public EG_MessageStopFX(int fxid, int handlerId) : base(0)
        {
            FXId = fxid;
            HandlerId = handlerId;
        }
        
        /// <summary>
        /// Sets IsLocal but not SenderId, which keeps its earlier value.
        /// </summary>
        public void SetData(int fxid, int handlerid)
        {
            IsLocal = true;
            FXId = fxid;
            HandlerId = handlerid;
        }
    }
}
