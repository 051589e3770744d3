// The host's core scene "Core": EG_Core with its serialized parts, the singletons the boot looks up, and UI_Root.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using welvalin;
using welvalin.welvalin.audio;
using welvalin.welvalin.data;
using welvalin.welvalin.util;

namespace Host
{
    public static class CoreScene
    {
        public const string Name = "Core";

        // The project's layer settings: the game's own layers, from layer 8 on.
        static readonly string[] Layers = { "Player", "Enemy", "Collidables" };

        // The music and sounds the code plays by name (Constants.NakedStrings and literal names).
        static readonly string[] Music = { Constants.NakedStrings.MenuMusic, Constants.NakedStrings.Boss1Music, Constants.NakedStrings.Boss2Music, Constants.NakedStrings.Boss3Music, Constants.NakedStrings.Boss4Music };
        static readonly string[] Sounds = { "boss_voice_are_you_winning_son", "enemy01_intruder_002" };

        public static void Build()
        {
            LayerMask[] masks = RegisterLayers();
            GameObject uiRoot = UIRoot.Build();

            // The cheat code is read from the pad in the menus (system player) and in the levels
            // (player 0), so its listener is kept across scenes with UI_Root.
            Placeholders.Fill(Scenes.NewChild(uiRoot, "EltadexMode", typeof(EltadexModeController)).GetComponent<EltadexModeController>(), 0);

            GameObject storage = Scenes.NewObject("InspectorStorage", typeof(InspectorStorage));
            InspectorStorage inspectorStorage = storage.GetComponent<InspectorStorage>();
            Inspector.Set(inspectorStorage, "firstLoadingScreen", UIRoot.GetLoadingScreen(uiRoot, "FirstLoadIntroLoadingScreen"));
            Inspector.Set(inspectorStorage, "regularLoadingScreen", UIRoot.GetLoadingScreen(uiRoot, "LoadingScreen"));
            Inspector.Set(inspectorStorage, "customLoadingScreen", UIRoot.GetLoadingScreen(uiRoot, "CustomLoadingScreen"));
            Inspector.Set(inspectorStorage, "mapPrefabs", LevelScene.MapPrefabs());
            Inspector.Set(inspectorStorage, "collisionsMasks", masks);

            GameObject data = Scenes.NewObject("DataDDBB", typeof(DataDDBB));
            GameData.Assign(data.GetComponent<DataDDBB>());

            GameObject fx = Scenes.NewObject("FXController", typeof(FXController));
            Inspector.Set(fx.GetComponent<FXController>(), "fxPrefabs", new FXController.PrefabFxType[0]);
            Inspector.Set(fx.GetComponent<FXController>(), "fxBulletHitPrefabs", new FXController.PrefabFxType[0]);

            GameObject pool = Scenes.NewObject("ResourcesPool", typeof(ResourcesPool));
            Inspector.Set(pool.GetComponent<ResourcesPool>(), "sprites", new List<UISprite>());

            GameObject bridge = Scenes.NewObject("PortingBridgeController", typeof(PortingBridgeController));
            GameObject trophies = Scenes.NewObject("TrophyManager", typeof(TrophyManager));

            GameObject core = Scenes.NewObject("EG_Core", typeof(EG_Core));
            GameObject sounds = Scenes.NewChild(core, "SoundsGamePool", typeof(EG_SoundsGamePool), typeof(EG_AudioController));
            EG_SoundsGamePool soundsPool = sounds.GetComponent<EG_SoundsGamePool>();
            Inspector.Set(soundsPool, "audioController", sounds.GetComponent<EG_AudioController>());
            Inspector.Set(soundsPool, "musicFiles", AudioFiles(Music, 60f, true));
            Inspector.Set(soundsPool, "soundFiles", AudioFiles(Sounds, 1f, false));
            Inspector.Set(soundsPool, "genericSoundError", Audio("genericSoundError", 1f, false));
            Inspector.Set(soundsPool, "spawnEnemiesSound", Audio("spawnEnemiesSound", 1f, false));
            AchievementsController achievements = new AchievementsController();
            Inspector.Set(achievements, "achievementsFile", GameData.Load("Data/Achievements"));
            EG_Core egCore = core.GetComponent<EG_Core>();
            Inspector.Set(egCore, "loadingScreen", UIRoot.GetLoadingScreen(uiRoot, "LoadInitialScreen"));
            Inspector.Set(egCore, "soundsGamePool", soundsPool);
            Inspector.Set(egCore, "achievementsController", achievements);

            uiRoot.SetActive(true);
            storage.SetActive(true);
            data.SetActive(true);
            fx.SetActive(true);
            pool.SetActive(true);
            bridge.SetActive(true);
            trophies.SetActive(true);
            core.SetActive(true);
        }

        // Unity keeps layer names in the project settings; the LayerMask stand-in holds them
        // internally, so the host sets them there. One mask per layer, as InspectorStorage expects.
        static LayerMask[] RegisterLayers()
        {
            MethodInfo setName = typeof(LayerMask).GetMethod("SetLayerName", BindingFlags.Static | BindingFlags.NonPublic);
            LayerMask[] masks = new LayerMask[Layers.Length];
            for (int i = 0; i < Layers.Length; i++)
            {
                setName.Invoke(null, new object[] { 8 + i, Layers[i] });
                masks[i] = 1 << (8 + i);
            }
            return masks;
        }

        static AudioFile[] AudioFiles(string[] names, float seconds, bool loop)
        {
            return names.Select(name => Audio(name, seconds, loop)).ToArray();
        }

        // A placeholder clip: the name is what the code looks for; nothing is played.
        static AudioFile Audio(string name, float seconds, bool loop)
        {
            AudioClip clip = AudioClip.Create(name, (int)(44100 * seconds), 2, 44100, false);
            return new AudioFile(null, clip, 1f, 1f, loop, 0);
        }
    }
}
