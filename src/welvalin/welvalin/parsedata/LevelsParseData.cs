/*
 * Plain serializable containers for level and boss lists. Every field starts initialised, so data
 * that omits a key leaves an empty list, a zero number or false rather than null.
 */
using System.Collections.Generic;

namespace welvalin.welvalin.parsedata
{
    [System.Serializable]
    public class PARSELevelStructureJsonData
    {
        public List<LevelStructureJsonData> Levels = new List<LevelStructureJsonData>();
    }

    [System.Serializable]
    public class BossStructureJsonData
    {
        public string LevelName = string.Empty;
        public int Number = 0;
        public int LevelNumber = 0;
        public bool IsCompleted = false;
    }

    [System.Serializable]
    public class PARSEBossStructureJsonData
    {
        public List<BossStructureJsonData> Bosses = new List<BossStructureJsonData>();
    }
}
