/*
 * Holds boss-level progress. BossData is one boss's number, level name and completion flag.
 * BossDataProgression keeps a sorted list of bosses plus a separately stored current boss. The
 * list is built from parsed JSON entries, and Set and Unlock swap list entries for new BossData
 * objects instead of editing them in place. The progression's getters fall back to -1, an empty
 * string or false when there is no current boss.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using welvalin.welvalin.parsedata;
using welvalin.welvalin.util;
using UnityEngine;

namespace welvalin.welvalin.data
{
    [System.Serializable]
    public class BossData
    {
        [SerializeField]
        private int number = 0;
        [SerializeField]
        private bool isCompleted = false;
        [SerializeField]
        private string levelName = string.Empty;

        public BossData() { }
        public BossData(BossData data)
        {
            number = data.number;
            levelName = data.levelName;
            isCompleted = data.isCompleted;
        }
        public BossData(int level, string name, bool iscompleted) 
        {
            number = level;
            levelName = name;
            isCompleted = iscompleted;
        }

        public int GetNumber { get { return number; } }
        public string GetLevelName { get { return levelName; } }
        public bool GetIsCompleted { get { return isCompleted; } }
    }


    [System.Serializable]
    public class BossDataProgression
    {
        [SerializeField]
        private List<BossData> bosses = new List<BossData>();
        [SerializeField]
        private BossData currentBoss = new BossData();
        /// <summary>
        /// A new progression starts with a default current boss, so this returns 0; -1 appears only
        /// when currentBoss is null.
        /// </summary>
        public int GetNumber {
            get {
                if (currentBoss != null)
                {
                    return currentBoss.GetNumber;
                }
                return -1;
            } 
        }
        public string GetLevelName
        {
            get {
                if (currentBoss != null)
                {
                    return currentBoss.GetLevelName;
                }
                return "";
            }
        }
        public bool GetIsCompleted
        {
            get {
                if (currentBoss != null)
                {
                    return currentBoss.GetIsCompleted;
                }
                return false;
            }
        }

        public BossDataProgression() { }

        public BossDataProgression(IReadOnlyList<BossStructureJsonData> bosses)
        {
            this.bosses = new List<BossData>();

            for (int x = 0; x < bosses.Count; x++)
            {
                BossData newLevelData = new BossData(bosses[x].Number, bosses[x].LevelName, bosses[x].IsCompleted);
                this.bosses.Add(newLevelData);
            }

            // Sorting happens only here; Set and Unlock replace entries at their existing index,
            // so positions are kept.
            Helpers.Sort(this.bosses);
        }

        /// <summary>
        /// Returns a read-only view over a new list, so callers cannot add or remove bosses, but
        /// the BossData items are the same objects this class holds.
        /// </summary>
        public ReadOnlyCollection<BossData> GetAllBosses()
        {
            List<BossData> bosses = new List<BossData>();
            for (int x = 0; x < this.bosses.Count; x++)
            {
                bosses.Add(this.bosses[x]);
            }

            return bosses.AsReadOnly();
        }

        /// <summary>
        /// The current boss is replaced even when no list entry has a matching number; when one
        /// does, only the first matching entry is replaced and the loop exits.
        /// </summary>
        public void Set(BossData data)
        {
            currentBoss = new BossData(data.GetNumber, data.GetLevelName, data.GetIsCompleted);
            for (int i = 0; i < bosses.Count; i++)
            {
                if (bosses[i].GetNumber == data.GetNumber)
                {
                    bosses[i] = new BossData(data);
                    return;
                }
            }
        }

        /// <summary>
        /// Unlike Set, every entry with a matching number is marked completed. currentBoss is not
        /// touched, so GetIsCompleted can stay false after unlocking the current level.
        /// </summary>
        public void Unlock(int levelNumber)
        {
            for (int i = 0; i < bosses.Count; i++)
            {
                if (bosses[i].GetNumber == levelNumber)
                {
                    //new instances to avoid references
                    BossData bossNew = new BossData(bosses[i].GetNumber, bosses[i].GetLevelName, true);
                    bosses[i] = new BossData(bossNew);
                }
            }
        }
    }
}
