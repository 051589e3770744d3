/*
 * Carries one int Number with a sender id. It can be set through the two-argument constructor or
 * through SetData.
 */
using UnityEngine;

namespace welvalin.welvalin.data
{
    [System.Serializable]
    public class EG_MessageSkipTutorialStep : EG_Message
    {
        public int Number { get; private set; }
        
        public EG_MessageSkipTutorialStep() : base()
        {
            IsLocal = true;
            SenderId = 0;
        }
        
        /// <summary>
        /// senderId is handed to the base constructor, and IsLocal is not set here; Number is
        /// stored unchecked.
        /// </summary>
        public EG_MessageSkipTutorialStep(uint senderId, int number) : base(senderId)
        {
            Number = number;
        }
        
        public void SetData(uint senderId, int number)
        {
            IsLocal = true;
            SenderId = senderId;
            Number = number;
        }
    }
}
