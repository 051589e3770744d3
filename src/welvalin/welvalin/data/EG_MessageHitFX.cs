/*
 * Carries a Unity RaycastHit together with a separate hit position, surface normal and effect id,
 * filled by the constructor or by SetData.
 */
using UnityEngine;

namespace welvalin.welvalin.data
{
    [System.Serializable]
    public class EG_MessageHitFX : EG_Message
    {
        /// <summary>
        /// RaycastHit is a struct, so the property holds its own copy of the hit value passed in.
        /// </summary>
        public RaycastHit Hit { get; private set; }
        public int FXId { get; private set; }
        public Vector3 PositionHit { get; private set; }
        public Vector3 NormalHit { get; private set; }

        public EG_MessageHitFX() : base()
        {
            IsLocal = true;
            SenderId = 0;
        }

        public EG_MessageHitFX(RaycastHit hit, Vector3 positionHit, Vector3 normalHit, int fxid) : base(0)
        {
            PositionHit = positionHit;
            NormalHit = normalHit;
            Hit = hit;
            FXId = fxid;
        }
        
        /// <summary>
        /// Position and normal are stored exactly as given and are not taken from hit.point or
        /// hit.normal. SenderId is left unchanged.
        /// </summary>
        public void SetData(RaycastHit hit, Vector3 positionHit, Vector3 normalHit, int fxid)
        {
            IsLocal = true;
            PositionHit = positionHit;
            NormalHit = normalHit;
            Hit = hit;
            FXId = fxid;
        }
    }
}
