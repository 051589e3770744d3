/*
 * Holds a hit point, its surface normal and the bullet type. It is filled either by the
 * three-argument constructor or by SetData on an instance made with the parameterless constructor.
 */
using UnityEngine;

namespace welvalin.welvalin.data
{
    [System.Serializable]
    public class EG_MessageCharacterGotHitFX : EG_Message
    {
        public Vector3 PositionHit { get; private set; }
        public Vector3 NormalHit { get; private set; }
        public GameEnums.BulletNameType BulletTypeName { get; private set; }
        
        public EG_MessageCharacterGotHitFX() : base()
        {
            IsLocal = true;
            SenderId = 0;
        }

        /// <summary>
        /// Passes 0 to the base constructor and does not set IsLocal itself, unlike SetData.
        /// </summary>
        public EG_MessageCharacterGotHitFX(Vector3 positionHit, Vector3 normalHit, GameEnums.BulletNameType bulletTypeName) : base(0)
        {
            PositionHit = positionHit;
            NormalHit = normalHit;
            BulletTypeName = bulletTypeName;
        }
        
        /// <summary>
        /// SenderId is not assigned here, so it keeps whatever value it already had.
        /// </summary>
        public void SetData(Vector3 positionHit, Vector3 normalHit, GameEnums.BulletNameType bulletTypeName)
        {
            IsLocal = true;
            PositionHit = positionHit;
            NormalHit = normalHit;
            BulletTypeName = bulletTypeName;
        }
    }
}
