// The host's level scenes: what a level (or boss) scene named in the levels (bosses) data holds when GameplayScene or BossRushScene loads it.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using welvalin;
using welvalin.AI;
using welvalin.welvalin.audio;
using welvalin.welvalin.core;
using welvalin.welvalin.data;
using welvalin.welvalin.game;
using welvalin.welvalin.parsedata;

namespace Host
{
    public static class LevelScene
    {
        // The project's layers (CoreScene registers them from layer 8 on).
        const int PlayerLayer = 8;
        const int EnemyLayer = 9;

        // The door is a short walk from the middle.
        static readonly Vector3 EntryPosition = new Vector3(0f, 0f, -1f);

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
            BossStructureJsonData boss = BossOf(sceneName);
            GameObject spawner = boss != null ? NewBossSpawner() : NewSpawner("HeavyBot", GameEnums.BehaviourAITypes.PatrolCloseDistance);
            GameObject bossTrigger = boss != null ? NewBossTrigger(camera.GetComponent<CameraRelative>(), boss) : null;
            LevelObjects.Build(sceneName, camera.GetComponent<CameraRelative>());

            GameObject level = Scenes.NewObject("GameplayController", typeof(GameplayController));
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
            spawner.SetActive(true);
            if (bossTrigger != null)
            {
                bossTrigger.SetActive(true);
            }
            level.SetActive(true);
            return true;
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

        // The pools: bullets and enemies are filled by the boot actions; the characters' prefabs
        // (heroes and enemies) are built from the characters data, with the weapons' prefabs that
        // their combat attaches and the prefabs of the ammo that flies as a body (grenades).
        static GameObject NewPool()
        {
            GameObject go = Scenes.NewObject("PoolGameController", typeof(PoolGameController));
            List<PoolGameController.PrefabCharacters> characters = new List<PoolGameController.PrefabCharacters>();
            foreach (EntityData data in DataDDBB.GetInstance().GetCharactersData)
            {
                if (!characters.Exists(character => character.NameType == data.GetPrefabName))
                {
                    GameObject prefab = NewCharacterPrefab(data.GetPrefabName, data.GetGroupType);
                    characters.Add(new PoolGameController.PrefabCharacters { NameType = data.GetPrefabName, prefab = prefab });
                }
            }
            List<GameObject> weapons = new List<GameObject>();
            List<GameObject> bodies = new List<GameObject>();
            foreach (BaseWeapon weapon in DataDDBB.GetInstance().GetWeaponsData)
            {
                weapons.Add(NewWeaponPrefab(weapon.WeaponStats.PrefabName));
                PhysicalData body = weapon.AmmoPacks[weapon.CurrentPackSlot].Data.Physical;
                if (body != null && !bodies.Exists(prefab => prefab.name == body.PrefabName))
                {
                    bodies.Add(NewAmmoPrefab(body.PrefabName));
                }
            }
            PoolGameController pool = go.GetComponent<PoolGameController>();
            Inspector.Set(pool, "poolSpawnPoint", Scenes.NewChild(go, "PoolSpawnPoint").transform);
            Inspector.Set(pool, "characterPrefabs", characters.ToArray());
            Inspector.Set(pool, "prefabWeapons", weapons.ToArray());
            Inspector.Set(pool, "secondaryAmmoPrefabs", bodies.ToArray());
            return go;
        }

        // A character: the entity with its animator (blank clips: missing art) and body on the root, its
        // look (visuals with the body that dissolves on death, bars, weapon pivots) on the attached child.
        // A hero is on the Player layer that the level's triggers detect; an enemy's look holds the
        // obstacle that the AI steers round, a boss's its shield. Prefabs are kept as assets,
        // registered under host paths that the game never loads.
        public static GameObject NewCharacterPrefab(string name, GameEnums.GroupTypes group)
        {
            bool isHero = group == GameEnums.GroupTypes.Players;
            GameObject character = Scenes.NewObject(name, typeof(EntityController), typeof(Animator), typeof(Rigidbody), typeof(CapsuleCollider));
            character.layer = isHero ? PlayerLayer : EnemyLayer;
            character.GetComponent<Animator>().runtimeAnimatorController = new RuntimeAnimatorController { animationClips = Clips(name) };
            GameObject look = Scenes.NewChild(character, "Character", typeof(CharacterVisualsGameobject), typeof(CombatVisualConfigurations));
            if (!isHero)
            {
                look.AddComponent<ObstacleAI_Sphere>();
            }
            Inspector.Set(look.GetComponent<CharacterVisualsGameobject>(), "hudViewUI", NewHudView(look));
            Placeholders.Fill(look.GetComponent<CharacterVisualsGameobject>(), 0);
            if (group == GameEnums.GroupTypes.Boss)
            {
                Inspector.Set(look.GetComponent<CharacterVisualsGameobject>(), "shieldVisualsGameobject", Placeholders.NewPart<ShieldVisualsGameobject>(look, "Shield"));
            }
            Inspector.Set(look.GetComponent<CharacterVisualsGameobject>(), "renderers", new Renderer[] { Scenes.NewChild(look, "Body", typeof(MeshRenderer)).GetComponent<MeshRenderer>() });
            CombatVisualConfigurations pivots = look.GetComponent<CombatVisualConfigurations>();
            Inspector.Set(pivots, "weaponPivot", Pivots(look, "WeaponPivot", 4));
            Inspector.Set(pivots, "weaponVisualsPivot", Pivots(look, "WeaponVisualsPivot", 4));
            Inspector.Set(pivots, "secondaryWeaponPivot", Pivots(look, "SecondaryWeaponPivot", 1));
            Inspector.Set(pivots, "secondaryWeaponVisualsPivot", Pivots(look, "SecondaryWeaponVisualsPivot", 1));
            Inspector.Set(character.GetComponent<EntityController>(), "characterAttachedGO", look);
            StandInEngine.RegisterPrefab("Host/Characters/" + name, character);
            return character;
        }

        // The bars over a character: its health, and the stamina that a roll spends and refills.
        static HUDViewUI NewHudView(GameObject look)
        {
            HUDViewUI hud = Scenes.NewChild(look, "HUDViewUI", typeof(HUDViewUI)).GetComponent<HUDViewUI>();
            Inspector.Set(hud, "characterGameUI", Placeholders.NewUIPart<CharacterGameUI>(hud.gameObject, "HealthBar"));
            GameObject stamina = Scenes.NewChild(hud.gameObject, "StaminaBar", typeof(UISprite));
            Inspector.Set(hud, "staminaBarGO", stamina);
            Inspector.Set(hud, "staminaBarSpr", stamina.GetComponent<UISprite>());
            return hud;
        }

        public static GameObject NewWeaponPrefab(string name)
        {
            GameObject weapon = Scenes.NewObject(name, typeof(WeaponGameobject));
            Placeholders.Fill(weapon.GetComponent<WeaponGameobject>(), 0);
            Inspector.Set(weapon.GetComponent<WeaponGameobject>(), "attackPointTR", Pivots(weapon, "AttackPoint", 1));
            StandInEngine.RegisterPrefab("Host/Weapons/" + name, weapon);
            return weapon;
        }

        // A thrown grenade is a body that the ammo gives a velocity; the engine stand-in moves no body
        // by its velocity, so the grenade explodes where it is thrown.
        static GameObject NewAmmoPrefab(string name)
        {
            GameObject ammo = Scenes.NewObject(name, typeof(Rigidbody));
            StandInEngine.RegisterPrefab("Host/Ammo/" + name, ammo);
            return ammo;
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

        // The gameplay camera: the rig follows the players, the camera (with its screen effects) sits
        // on its child, set up above and behind the rig and looking down on it.
        static GameObject NewCamera()
        {
            GameObject rig = Scenes.NewObject("CameraRelative", typeof(CameraRelative));
            GameObject camera = Scenes.NewChild(rig, "Camera", typeof(Camera), typeof(MobilePostProcessing));
            camera.transform.localRotation = Quaternion.Euler(60f, 0f, 0f);
            Inspector.Set(rig.GetComponent<CameraRelative>(), "cameraTR", camera.transform);
            Inspector.Set(rig.GetComponent<CameraRelative>(), "setupPosition", new Vector3(0f, 12f, 7f));
            return rig;
        }

        // Where the hero enters: a door that opens, the entry trigger, and the walk-in path from the
        // door (the spawn point) to the middle of the level, where it stops.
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
            go.transform.position = -EntryPosition;
            Inspector.Set(go.GetComponent<EndLevelPoint>(), "detection", NewHeroTrigger(go));
            Inspector.Set(go.GetComponent<EndLevelPoint>(), "effectGO", Scenes.NewChild(go, "Effect"));
            return go;
        }

        // An enemy spawner ahead of the door: one enemy (a heavy bot, or the boss in a boss fight)
        // comes out of its exit once a hero stays in its trigger.
        static GameObject NewSpawner(string enemy, GameEnums.BehaviourAITypes behaviour)
        {
            GameObject go = Scenes.NewObject("SpawnerEnemies", typeof(SpawnerEnemies));
            go.transform.position = new Vector3(0f, 0f, 4f);
            SpawnerEnemies spawner = go.GetComponent<SpawnerEnemies>();
            Inspector.Set(spawner, "enemyGroup", new SpawnerEnemies.EnemyGroup { enemyType = enemy, totalEnemies = 1, aiTypes = behaviour });
            Inspector.Set(spawner, "exitPoints", Pivots(go, "ExitPoint", 1));
            Inspector.Set(spawner, "detection", new[] { NewHeroTrigger(go) });
            return go;
        }

        // The boss that the bosses data names for the scene: by its level's number in a level, by
        // its own level name in the boss rush; null where the scene has no boss.
        static BossStructureJsonData BossOf(string sceneName)
        {
            LevelStructureJsonData level = JsonUtility.FromJson<PARSELevelStructureJsonData>(GameData.Load("Data/Levels").text).Levels.Find(data => data.LevelName == sceneName);
            List<BossStructureJsonData> bosses = JsonUtility.FromJson<PARSEBossStructureJsonData>(GameData.Load("Data/Bosses").text).Bosses;
            return bosses.Find(boss => boss.LevelName == sceneName || level != null && boss.LevelNumber == level.Number);
        }

        // The boss's spawner watches the whole level: the boss comes out ahead while the hero walks
        // in, so it is in the level when the mission looks for it, and again after a restart,
        // wherever the hero stands.
        static GameObject NewBossSpawner()
        {
            GameObject go = NewSpawner("MeleeBoss", GameEnums.BehaviourAITypes.MeleeBoss);
            go.transform.position = EntryPosition;
            go.GetComponentInChildren<BoxCollider>(true).size = new Vector3(40f, 4f, 40f);
            ((Transform[])Inspector.Get(go.GetComponent<SpawnerEnemies>(), "exitPoints"))[0].position = new Vector3(0f, 0f, 7f);
            return go;
        }

        // The boss fight's trigger, past the end point: it turns the camera on the boss, presents
        // it, wakes it, and once the boss dies marks it beaten. The boss's number counts the bosses
        // from 1 in the order of their ids.
        static GameObject NewBossTrigger(CameraRelative camera, BossStructureJsonData boss)
        {
            GameObject go = Scenes.NewObject("TriggerSpawnerBoss", typeof(TriggerSpawnerBoss));
            go.transform.position = new Vector3(0f, 0f, 3f);
            TriggerSpawnerBoss trigger = go.GetComponent<TriggerSpawnerBoss>();
            List<BossStructureJsonData> bosses = JsonUtility.FromJson<PARSEBossStructureJsonData>(GameData.Load("Data/Bosses").text).Bosses;
            Inspector.Set(trigger, "bossLevelId", boss.Number);
            Inspector.Set(trigger, "bossNumber", bosses.FindAll(other => other.Number <= boss.Number).Count);
            Inspector.Set(trigger, "detection", NewHeroTrigger(go));
            Inspector.Set(trigger, "connectedDoors", new AbstractOpenDoors[0]);
            Inspector.Set(trigger, "cameraIntroTrigger", NewCameraTrigger(go, "CameraIntro", camera));
            Inspector.Set(trigger, "cameraAnimationTrigger", NewCameraTrigger(go, "CameraFight", camera));
            Inspector.Set(trigger, "triggerSound", Music("BossAlarm"));
            Inspector.Set(trigger, "triggerSound2", Music("BossAlarm2"));
            Inspector.Set(trigger, "triggerSoundEnd", Music("BossEnd"));
            return go;
        }

        static CameraBaseTrigger NewCameraTrigger(GameObject parent, string name, CameraRelative camera)
        {
            CameraFovAnimationTrigger trigger = Scenes.NewChild(parent, name, typeof(CameraFovAnimationTrigger)).GetComponent<CameraFovAnimationTrigger>();
            Inspector.Set(trigger, "camera3D", camera);
            return trigger;
        }

        // A trigger that detects the heroes (the Player layer).
        static DetectionComponentGO NewHeroTrigger(GameObject parent)
        {
            GameObject go = Scenes.NewChild(parent, "Detection", typeof(DetectionComponentGO), typeof(BoxCollider));
            Inspector.Set(go.GetComponent<DetectionComponentGO>(), "collisionLayer1", (LayerMask)(1 << PlayerLayer));
            return go.GetComponent<DetectionComponentGO>();
        }

        // The bullets are drawn as one mesh on the renderer's child.
        static BulletRenderer NewBulletRenderer(GameObject level)
        {
            BulletRenderer renderer = Scenes.NewChild(level, "BulletRenderer", typeof(BulletRenderer)).GetComponent<BulletRenderer>();
            Inspector.Set(renderer, "renderGO", Scenes.NewChild(renderer.gameObject, "Bullets", typeof(MeshFilter), typeof(MeshRenderer)));
            // The bullet atlas has 3 x 3 cells: the bullet kinds use cells up to 4.
            Inspector.Set(renderer, "textureColumns", 3);
            return renderer;
        }

        // The clips of the character's animator: those that its animations data names (a character
        // is named after its controller), each lasting a second, so an animation ends a second
        // after it starts, less its offset (a hero's roll lasts as long as its clip, and its stamina
        // bar refills over the rest of it).
        static AnimationClip[] Clips(string name)
        {
            List<AnimationClip> clips = new List<AnimationClip>();
            DataDDBB data = DataDDBB.GetInstance();
            foreach (ControllersAnimationParseJsonData controller in data.GetPlayerCharacterAnimations.Concat(data.GetEnemyCharacterAnimations))
            {
                if (controller.Name == name)
                {
                    controller.AnimationList[0].Animations.ForEach(animation => clips.Add(BlankClip(animation.ClipName, 1f)));
                }
            }
            return clips.ToArray();
        }

        // Missing art: an animation that only carries its name and length.
        static AnimationClip BlankClip(string name, float length)
        {
            AnimationClip clip = new AnimationClip { name = name };
            clip.SetCurve("", typeof(Transform), "localPosition.x", AnimationCurve.Linear(0f, 0f, length, 0f));
            return clip;
        }

        // Missing art: a silent clip that only carries the music's name.
        static AudioFile Music(string name)
        {
            return new AudioFile(null, AudioClip.Create(name, 44100, 2, 44100, false), 1f, 1f, true, 0);
        }
    }
}
