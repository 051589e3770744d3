/*
 * Carries a single uint Id with a sender id. It can be set through the two-argument constructor or
 * through SetData.
 */
namespace welvalin.welvalin.data
{
    [System.Serializable]
    public class EG_MessageTriggerGameAction : EG_Message
    {
        public uint Id { get; private set; }
    
        public EG_MessageTriggerGameAction() : base()
        {
            IsLocal = true;
            SenderId = 0;
        }
        
        /// <summary>
        /// senderId goes to the base constructor, Id is stored directly, and IsLocal is not set
        /// here.
        /// </summary>
        public EG_MessageTriggerGameAction(uint senderId, uint id) : base(senderId)
        {
            Id = id;
        }
        
        public void SetData(uint senderId, uint id)
        {
            IsLocal = true;
            SenderId = senderId;
            Id = id;
        }
    }
}
