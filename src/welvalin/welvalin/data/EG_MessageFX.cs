/*
 * Describes an effect to play: an effect id, a world position, an optional Transform anchor and a
 * handler id. The parameterless constructor sets both ids to -1, the position to zero and leaves
 * the anchor null.
 */
using UnityEngine;

namespace welvalin.welvalin.data
{
    [System.Serializable]
    public class EG_MessageFX : EG_Message
    {
        public int FXId { get; private set; }
        public Vector3 Position { get; private set; }
        public Transform AnchorPoint { get; private set; }
        public int HandlerId { get; private set; }
        
        public EG_MessageFX() : base()
        {
            IsLocal = true;
            SenderId = 0;
            FXId = -1;
            Position = Vector3.zero;
            HandlerId = -1;
        }

        /// <summary>
        /// Requires the anchor and handler id explicitly and passes 0 to the base constructor.
        /// </summary>
        public EG_MessageFX(int id, Vector3 position, Transform tr, int handlerId) : base(0)
        {
            FXId = id;
            Position = position;
            AnchorPoint = tr;
            HandlerId = handlerId;
        }
        
        /// <summary>
        /// anchorPoint and handlerId are optional, so SetData(5, pos) stores a null anchor and
        /// handler id -1, the same as the parameterless defaults. SenderId is left unchanged.
        /// </summary>
        public void SetData(int id, Vector3 position, Transform anchorPoint = null, int handlerId = -1)
        {
            IsLocal = true;
            FXId = id;
            Position = position;
            AnchorPoint = anchorPoint;
            HandlerId = handlerId;
        }
    }
}
