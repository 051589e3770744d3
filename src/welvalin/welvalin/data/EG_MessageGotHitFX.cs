/*
 * Combines an effect id with a hit position, surface normal and bullet type. It is filled either
 * through the four-argument constructor or through SetData after the parameterless one.
 */
using UnityEngine;
using welvalin.welvalin.game;

namespace welvalin.welvalin.data
{
    [System.Serializable]
    public class EG_MessageGotHitFX : EG_Message
    {
        public int FXId { get; private set; }
        public Vector3 PositionHit { get; private set; }
        public Vector3 NormalHit { get; private set; }
        public GameEnums.BulletNameType BulletTypeName { get; private set; }
        
        /// <summary>
        /// FXId is not assigned here, so it stays at the int default of 0, whereas EG_MessageFX
        /// starts its FXId at -1.
        /// </summary>
        public EG_MessageGotHitFX() : base()
        {
            IsLocal = true;
            SenderId = 0;
        }

        public EG_MessageGotHitFX(int fxid, Vector3 positionHit, Vector3 normalHit, GameEnums.BulletNameType bulletTypeName) : base(0)
        {
            FXId = fxid;
            PositionHit = positionHit;
            NormalHit = normalHit;
            BulletTypeName = bulletTypeName;
        }
        
        /// <summary>
        /// Replaces all four payload values and sets IsLocal; SenderId is not assigned.
        /// </summary>
        public void SetData(int fxid, Vector3 positionHit, Vector3 normalHit, GameEnums.BulletNameType bulletTypeName)
        {
            FXId = fxid;
            IsLocal = true;
            PositionHit = positionHit;
            NormalHit = normalHit;
            BulletTypeName = bulletTypeName;
        }
    }
}
