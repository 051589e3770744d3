/*
 * Carries an active flag plus two strings, a name and an image key, for a sender.
 */
using UnityEngine;

namespace welvalin.welvalin.data
{
    [System.Serializable]
    public class EG_MessageOpenCloseBossUI : EG_Message
    {
        public bool IsActive { get; private set; }
        public string BossName { get; private set; }
        public string BossImg { get; private set; }

        public EG_MessageOpenCloseBossUI() : base()
        {
            IsLocal = true;
            SenderId = 0;
            IsActive = false;
        }
        
        public EG_MessageOpenCloseBossUI(uint id) : base(id)
        {
        }
        
        /// <summary>
        /// The portraitname argument is stored in BossImg. Strings are kept as given, so a null
        /// passes straight through. Before the first SetData both strings are null, since neither
        /// constructor assigns them.
        /// </summary>
        public void SetData(uint senderId, bool isactive, string bossname, string portraitname)
        {
            IsLocal = true;
            SenderId = senderId;
            IsActive = isactive;
            BossName = bossname;
            BossImg = portraitname;
        }
    }
}
