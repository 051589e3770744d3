// The host's level scenes: what a level (or boss) scene named in the levels (bosses) data holds when GameplayScene or BossRushScene loads it.
using System;
using System.Collections.Generic;
using UnityEngine;
using welvalin;
using welvalin.welvalin.audio;
using welvalin.welvalin.core;
using welvalin.welvalin.data;
using welvalin.welvalin.game;
using welvalin.welvalin.parsedata;

namespace Host
{
    public static class LevelScene
    {
        static readonly Vector3 EntryPosition = new Vector3(0f, 0f, -6f);

        // Builds the scene when the game is loading a level; tells whether it did.
        public static bool Build(string sceneName)
        {
            EG_Scene current = EG_Core.GetInstance().CurrentScene;
            if (!(current is GameplayScene) && !(current is BossRushScene))
            {
                return false;
            }
            GameObject pool = NewPool();
            GameObject camera = NewCamera();
            GameObject spawnPoint = Scenes.NewObject("SpawnPoint");
            spawnPoint.transform.position = EntryPosition;
            GameObject initPoint = NewInitLevelPoint();
            GameObject introCharacter = Scenes.NewObject("IntroLevelCharacter", typeof(IntroLevelCharacter));
            GameObject endPoint = NewEndLevelPoint();

            GameObject level = Scenes.NewObject("GameplayController", typeof(GameplayController), typeof(LevelFlowLog));
            GameplayController controller = level.GetComponent<GameplayController>();
            Inspector.Set(controller, "spawnPoint", spawnPoint);
            Inspector.Set(controller, "endLevelPoint", endPoint.GetComponent<EndLevelPoint>());
            Inspector.Set(controller, "cameraGameplay", camera.GetComponent<CameraRelative>());
            Inspector.Set(controller, "mapCenterPointTR", Scenes.NewChild(level, "MapCenterPoint").transform);
            Inspector.Set(controller, "mapEndPointTR", Scenes.NewChild(level, "MapEndPoint").transform);
            Inspector.Set(controller, "gameMusic", Music(sceneName + "Music"));
            Inspector.Set(controller, "ambientMusic", Music(sceneName + "Ambient"));
            Inspector.Set(Inspector.Get(controller, "bulletController"), "bulletRenderer", NewBulletRenderer(level));

            pool.SetActive(true);
            camera.SetActive(true);
            spawnPoint.SetActive(true);
            initPoint.SetActive(true);
            introCharacter.SetActive(true);
            endPoint.SetActive(true);
            level.SetActive(true);
            return true;
        }

        // Plays the game up to the menu, as a player reaches it, then starts the level from there.
        public static bool Start(string persistentDataPath, bool bossRush)
        {
            if (MenuScene.StartToMenu(persistentDataPath) == null)
            {
                return false;
            }
            Play(bossRush);
            return true;
        }

        // The game's entry to a level without the menu's hero choice, once the profile exists: the
        // profile's hero plays its level, or the first boss of the boss rush, loaded as the hero
        // choice loads them.
        public static void Play(bool bossRush)
        {
            EG_Core core = EG_Core.GetInstance();
            core.FadeInLoadingScreen(core.GetString(Constants.NakedStrings.LoadingText), null, 0.6f, 0.1f);
            if (bossRush)
            {
                BossDataProgression bosses = DataDDBB.GetInstance().GetCurrentUserData.GetUser.GetBossProgression;
                bosses.Set(bosses.GetAllBosses()[0]);
                core.LoadNewScene(new BossRushScene());
                return;
            }
            core.LoadNewScene(new GameplayScene());
        }

        // The core scene's InspectorStorage holds a minimap prefab for each level, by level number;
        // without art a minimap is blank.
        public static GameObject[] MapPrefabs()
        {
            PARSELevelStructureJsonData levels = JsonUtility.FromJson<PARSELevelStructureJsonData>(GameData.Load("Data/Levels").text);
            GameObject[] maps = new GameObject[levels.Levels.Count];
            for (int i = 0; i < maps.Length; i++)
            {
                maps[i] = Scenes.NewObject("MapLevel" + (i + 1), typeof(Minimap));
                StandInEngine.RegisterPrefab("Host/Maps/MapLevel" + (i + 1), maps[i]);
            }
            return maps;
        }

        // The pools: bullets and enemies are filled by the boot actions; the heroes' prefabs are
        // built from the characters data, with the weapons' prefabs that their combat attaches.
        static GameObject NewPool()
        {
            GameObject go = Scenes.NewObject("PoolGameController", typeof(PoolGameController));
            List<PoolGameController.PrefabCharacters> characters = new List<PoolGameController.PrefabCharacters>();
            foreach (EntityData data in DataDDBB.GetInstance().GetCharactersData)
            {
                if (data.GetGroupType == GameEnums.GroupTypes.Players)
                {
                    characters.Add(new PoolGameController.PrefabCharacters { NameType = data.GetPrefabName, prefab = NewHeroPrefab(data.GetPrefabName) });
                }
            }
            List<GameObject> weapons = new List<GameObject>();
            foreach (BaseWeapon weapon in DataDDBB.GetInstance().GetWeaponsData)
            {
                weapons.Add(NewWeaponPrefab(weapon.WeaponStats.PrefabName));
            }
            PoolGameController pool = go.GetComponent<PoolGameController>();
            Inspector.Set(pool, "poolSpawnPoint", Scenes.NewChild(go, "PoolSpawnPoint").transform);
            Inspector.Set(pool, "characterPrefabs", characters.ToArray());
            Inspector.Set(pool, "prefabWeapons", weapons.ToArray());
            Inspector.Set(pool, "secondaryAmmoPrefabs", new GameObject[0]);
            return go;
        }

        // A hero: the entity with its animator (no clips: missing art) and body on the root, its look (visuals
        // and weapon pivots) on the attached child.
        static GameObject NewHeroPrefab(string name)
        {
            GameObject hero = Scenes.NewObject(name, typeof(EntityController), typeof(Animator), typeof(Rigidbody), typeof(CapsuleCollider));
            hero.GetComponent<Animator>().runtimeAnimatorController = new RuntimeAnimatorController();
            GameObject look = Scenes.NewChild(hero, "Character", typeof(CharacterVisualsGameobject), typeof(CombatVisualConfigurations));
            Placeholders.Fill(look.GetComponent<CharacterVisualsGameobject>(), 0);
            CombatVisualConfigurations pivots = look.GetComponent<CombatVisualConfigurations>();
            Inspector.Set(pivots, "weaponPivot", Pivots(look, "WeaponPivot", 4));
            Inspector.Set(pivots, "weaponVisualsPivot", Pivots(look, "WeaponVisualsPivot", 4));
            Inspector.Set(pivots, "secondaryWeaponPivot", Pivots(look, "SecondaryWeaponPivot", 1));
            Inspector.Set(pivots, "secondaryWeaponVisualsPivot", Pivots(look, "SecondaryWeaponVisualsPivot", 1));
            Inspector.Set(hero.GetComponent<EntityController>(), "characterAttachedGO", look);
            StandInEngine.RegisterPrefab("Host/Characters/" + name, hero);
            return hero;
        }

        static GameObject NewWeaponPrefab(string name)
        {
            GameObject weapon = Scenes.NewObject(name, typeof(WeaponGameobject));
            Placeholders.Fill(weapon.GetComponent<WeaponGameobject>(), 0);
            Inspector.Set(weapon.GetComponent<WeaponGameobject>(), "attackPointTR", Pivots(weapon, "AttackPoint", 1));
            StandInEngine.RegisterPrefab("Host/Weapons/" + name, weapon);
            return weapon;
        }

        public static Transform[] Pivots(GameObject parent, string name, int count)
        {
            Transform[] pivots = new Transform[count];
            for (int i = 0; i < count; i++)
            {
                pivots[i] = Scenes.NewChild(parent, name + i).transform;
            }
            return pivots;
        }

        // The gameplay camera: the rig follows the players, the camera sits on its child.
        static GameObject NewCamera()
        {
            GameObject rig = Scenes.NewObject("CameraRelative", typeof(CameraRelative));
            GameObject camera = Scenes.NewChild(rig, "Camera", typeof(Camera));
            Inspector.Set(rig.GetComponent<CameraRelative>(), "cameraTR", camera.transform);
            return rig;
        }

        // Where the hero enters: a door that opens, the entry trigger, and the walk-in path from the
        // door (the spawn point) to the middle of the level; a straight path ends one point before
        // its last, which only gives the way on.
        static GameObject NewInitLevelPoint()
        {
            GameObject go = Scenes.NewObject("InitLevelPoint", typeof(InitLevelPoint));
            InitLevelPoint point = go.GetComponent<InitLevelPoint>();
            OpenDoorsSlidingTrigger door = Scenes.NewChild(go, "Door", typeof(OpenDoorsSlidingTrigger)).GetComponent<OpenDoorsSlidingTrigger>();
            Inspector.Set(door, "visuals", Placeholders.NewPart<ObjectVisualsDisableObjects>(door.gameObject, "Visuals"));
            Inspector.Set(point, "door", Placeholders.Fill(door));
            PathWaypoints path = Placeholders.NewPart<PathWaypoints>(go, "Path");
            path.PathType = GameEnums.WaypointsPathType.Straight;
            path.WaypointsPath.Add(NewWaypoint(path.gameObject, 0, EntryPosition));
            path.WaypointsPath.Add(NewWaypoint(path.gameObject, 1, Vector3.zero));
            path.WaypointsPath.Add(NewWaypoint(path.gameObject, 2, -EntryPosition));
            Inspector.Set(point, "path", path);
            Inspector.Set(point, "entryCollider", Scenes.NewChild(go, "EntryCollider", typeof(BoxCollider)).GetComponent<BoxCollider>());
            return go;
        }

        static Waypoint NewWaypoint(GameObject path, int number, Vector3 position)
        {
            Waypoint waypoint = Scenes.NewChild(path, "Point" + number, typeof(Waypoint)).GetComponent<Waypoint>();
            waypoint.Number = number;
            waypoint.transform.position = position;
            return waypoint;
        }

        static GameObject NewEndLevelPoint()
        {
            GameObject go = Scenes.NewObject("EndLevelPoint", typeof(EndLevelPoint));
            GameObject detection = Scenes.NewChild(go, "Detection", typeof(DetectionComponentGO), typeof(BoxCollider));
            Inspector.Set(go.GetComponent<EndLevelPoint>(), "detection", detection.GetComponent<DetectionComponentGO>());
            Inspector.Set(go.GetComponent<EndLevelPoint>(), "effectGO", Scenes.NewChild(go, "Effect"));
            return go;
        }

        // The bullets are drawn as one mesh on the renderer's child.
        static BulletRenderer NewBulletRenderer(GameObject level)
        {
            BulletRenderer renderer = Scenes.NewChild(level, "BulletRenderer", typeof(BulletRenderer)).GetComponent<BulletRenderer>();
            Inspector.Set(renderer, "renderGO", Scenes.NewChild(renderer.gameObject, "Bullets", typeof(MeshFilter), typeof(MeshRenderer)));
            return renderer;
        }

        // Missing art: a silent clip that only carries the music's name.
        static AudioFile Music(string name)
        {
            return new AudioFile(null, AudioClip.Create(name, 44100, 2, 44100, false), 1f, 1f, true, 0);
        }
    }
}
