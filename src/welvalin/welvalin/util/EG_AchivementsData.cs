/*
 * Serializable records that JsonUtility fills from the achievements JSON. Each AchievementData
 * holds both fixed definition fields and mutable progress fields, and all of them sit in the list
 * of one AchievementsGame.
 */
using System;
using System.Collections.Generic;

namespace welvalin.welvalin.util
{
    [Serializable]
    public class AchievementData
    {
        public int Id = 0;
        public int Number = 0;
        public int Objective = 0;
        public int NumTimesCalled = 0;
        public string IdName = string.Empty;
        public string InternalId = string.Empty;
        public string ExtraData = string.Empty;
        public bool Unlocked = false;
        public bool UseTimer = false;
        /// <summary>
        /// Ring buffer of invoking player ids for the timed path. The controller writes it at its
        /// shared index.
        /// </summary>
        public uint[] PlayerIdWhoInvoked = new uint[10];
        public bool timerWasSetInternal = false;

        public string Title = string.Empty;
        public string Description = string.Empty;
        public string ImagePath = string.Empty;
    }

    [Serializable]
    public class AchievementsGame
    {
        public List<AchievementData> Data = new List<AchievementData>();
        /// <summary>
        /// Stays true until the controller records any unlock.
        /// </summary>
        public bool DataIsEmpty = true;

        /// <summary>
        /// Clears only the count and the unlocked flag. Every other field, including UseTimer and
        /// DataIsEmpty, keeps its value.
        /// </summary>
        public void Reset()
        {
            for(int i=0; i<this.Data.Count; i++)
            {
                this.Data[i].NumTimesCalled = 0;
                this.Data[i].Unlocked = false;
            }
        }
    }
}
