/*
 * Carries an int Id, a BossNumber and an array of ids. The parameterless constructor leaves all
 * three at their defaults, so BossesId is null until SetData runs.
 */
using System;
using UnityEngine;

namespace welvalin.welvalin.data
{
    [System.Serializable]
    public class EG_MessageSetBossUI : EG_Message
    {
        public int Id { get; private set; }
        public int BossNumber { get; private set; }
        public uint[] BossesId { get; private set; }

        public EG_MessageSetBossUI() : base()
        {
            IsLocal = true;
            SenderId = 0;
        }
        
        public EG_MessageSetBossUI(uint id) : base(id)
        {
        }
        
        /// <summary>
        /// The array reference is stored as passed, so later changes the caller makes to that array
        /// show through this message. BossNumber is not checked against the array length.
        /// </summary>
        public void SetData(int id, uint senderId, int bossNumber, uint[] bossids)
        {
            IsLocal = true;
            SenderId = senderId;
            Id = id;
            BossesId = bossids;
            BossNumber = bossNumber;
        }
    }
}
