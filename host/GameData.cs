// The host's game data: DataDDBB's TextAsset fields, set from the files in Resources/Data as the inspector would.
using System;
using System.IO;
using UnityEngine;
using welvalin.welvalin.data;

namespace Host
{
    /// <summary>
    /// Fills a DataDDBB's TextAsset fields through Inspector.Set, the way the inspector would.
    /// Single files come from Load, and folders come from LoadFolder. LoadFolder lists the .json
    /// files on disk under the app's Resources directory and loads each one through Load by its
    /// extension-less path. Load logs a missing file and still returns null, so the field it fills
    /// stays null.
    /// </summary>
    public static class GameData
    {
        public static void Assign(DataDDBB data)
        {
            Inspector.Set(data, "characterAnimations", Load("Data/Animations/CharacterAnimations"));
            Inspector.Set(data, "enemyAnimations", Load("Data/Animations/EnemyAnimations"));
            Inspector.Set(data, "components", Load("Data/Components"));
            Inspector.Set(data, "gameLevels", Load("Data/Levels"));
            Inspector.Set(data, "bossesData", Load("Data/Bosses"));
            Inspector.Set(data, "charactersTextList", LoadFolder("Data/Characters"));
            Inspector.Set(data, "weapons", LoadFolder("Data/Weapons"));
            Inspector.Set(data, "ammo", LoadFolder("Data/Ammo"));
            Inspector.Set(data, "aiDataText", LoadFolder("Data/AI"));
            Inspector.Set(data, "gameFlowsData", LoadFolder("Data/Flows"));
        }

        public static TextAsset Load(string resourcesPath)
        {
            TextAsset asset = Resources.Load<TextAsset>(resourcesPath);
            // A missing file is only logged, not thrown, so loading goes on with the other fields.
            if (asset == null)
            {
                Console.WriteLine("[host] missing data file Resources/" + resourcesPath);
            }
            return asset;
        }

        // Every file of a Resources folder, in name order.
        static TextAsset[] LoadFolder(string resourcesFolder)
        {
            string folder = Path.Combine(AppContext.BaseDirectory, "Resources", resourcesFolder);
            // A missing folder gives an empty array rather than an exception.
            string[] files = Directory.Exists(folder) ? Directory.GetFiles(folder, "*.json") : new string[0];
            // An ordinal sort keeps the order fixed whatever the culture or directory listing
            // order, so "B.json" comes before "a.json".
            Array.Sort(files, StringComparer.Ordinal);
            TextAsset[] assets = new TextAsset[files.Length];
            for (int i = 0; i < files.Length; i++)
            {
                // Resources paths drop the extension, so a file "x.json" in the folder loads as
                // resourcesFolder + "/x".
                assets[i] = Load(resourcesFolder + "/" + Path.GetFileNameWithoutExtension(files[i]));
            }
            return assets;
        }
    }
}
