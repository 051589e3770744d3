// The host's level objects: what a level holds for the player to use (the armory; in level 1 also pick-ups, doors with their key panel, switch and hack, generator, gas trap, barrel and tutorial trigger).
using UnityEngine;
using welvalin;
using welvalin.game;
using welvalin.welvalin.core;
using welvalin.welvalin.game;

namespace Host
{
    public static class LevelObjects
    {
        const string SceneName = "Level1";

        // The key that opens the key panel's door, and the id of the object that the level's
        // secondary mission asks for (Data/Flows/Level1.json).
        const uint DoorKey = 7;
        const uint MissionObject = 5;

        // The project's layers (CoreScene registers them from layer 8 on).
        const int PlayerLayer = 8;
        const int CollidablesLayer = 10;

        // Each level of the story holds the armory, where a player spends the coins of the levels
        // played before. Level 1's objects stand round the middle of the level, where the hero's
        // walk-in ends: each 7 units out, on its own bearing, away from the way in and the spawner
        // ahead, so the hero walks to any of them from the middle without touching another. A door
        // stands further out on the bearing of what opens it.
        public static void Build(string sceneName, CameraRelative camera)
        {
            if (EG_Core.GetInstance().CurrentScene is BossRushScene)
            {
                return;
            }
            GameObject armory = NewArmory(Around(120f, 7f));
            armory.SetActive(true);
            if (sceneName != SceneName)
            {
                return;
            }
            GameObject keyDoor = NewDoor("KeyDoor", DoorKey, Around(0f, 11f));
            GameObject switchDoor = NewDoor("SwitchDoor", 8, Around(20f, 11f));
            GameObject hackDoor = NewDoor("HackDoor", 9, Around(40f, 11f));
            GameObject[] objects =
            {
                keyDoor, switchDoor, hackDoor,
                NewKeyPanel(keyDoor.GetComponent<AbstractOpenDoors>(), Around(0f, 7f)),
                NewSwitch(switchDoor.GetComponent<AbstractOpenDoors>(), Around(20f, 7f)),
                NewComputerHack(hackDoor.GetComponent<AbstractOpenDoors>(), camera, Around(40f, 7f)),
                NewGenerator(Around(60f, 7f)),
                NewPickable<PickableHealth, ObjectVisualsHealth>("HealthPack", 1, true, Around(140f, 7f)),
                NewAmmoPack(Around(160f, 7f)),
                NewPickable<PickableExplosives, ObjectVisualsItem>("Explosives", 3, true, Around(180f, 7f)),
                NewPickable<PickableKey, ObjectVisualsKey>("Key", DoorKey, true, Around(200f, 7f)),
                // Hidden until the secondary mission shows it.
                NewPickable<PickableObject, ObjectVisualsItem>("MissionObject", MissionObject, false, Around(220f, 7f)),
                NewTutorialTrigger(Around(240f, 7f)),
                NewGasTrap(Around(300f, 7f)),
                NewBarrel(Around(320f, 7f)),
            };
            foreach (GameObject go in objects)
            {
                go.SetActive(true);
            }
        }

        // A point of the ground at the given distance from the middle, on a bearing in degrees
        // counted from +x towards +z.
        static Vector3 Around(float degrees, float distance)
        {
            float radians = degrees * Mathf.Deg2Rad;
            return new Vector3(Mathf.Cos(radians), 0f, Mathf.Sin(radians)) * distance;
        }

        // The store: using it opens the weapons hub.
        static GameObject NewArmory(Vector3 position)
        {
            return NewInteractable<InteractableArmory>("Armory", position).gameObject;
        }

        static GameObject NewAmmoPack(Vector3 position)
        {
            GameObject go = NewPickable<PickableAmmoPack, ObjectVisualsItem>("AmmoPack", 2, true, position);
            // A new profile has one ammo slot: the pack unlocks the second.
            Inspector.Set(go.GetComponent<PickableAmmoPack>(), "slotNum", 2);
            return go;
        }

        // A pick-up that the hero collects by walking into it, its look hidden as it is taken.
        static GameObject NewPickable<T, TVisuals>(string name, uint id, bool active, Vector3 position) where T : Pickable where TVisuals : ObjectVisualsBase
        {
            GameObject go = Scenes.NewObject(name, typeof(T));
            go.transform.position = position;
            T pickable = go.GetComponent<T>();
            Inspector.Set(pickable, "isActive", active);
            Inspector.Set(pickable, "customId", id);
            Inspector.Set(pickable, "detection", NewDetection(go, PlayerLayer));
            Inspector.Set(pickable, "pickableUsage", new ObjectVisualsBase[] { Placeholders.NewPart<TVisuals>(go, "Visuals") });
            Placeholders.Fill(pickable);
            return go;
        }

        // The panel takes the key with the door's key id and opens the door once its light turns.
        static GameObject NewKeyPanel(AbstractOpenDoors door, Vector3 position)
        {
            InteractableKeyPanel panel = NewInteractable<InteractableKeyPanel>("KeyPanel", position);
            Inspector.Set(panel, "connectedDoor", door);
            Inspector.Set(panel, "objectVisuals", new ObjectVisualsBase[] { Placeholders.NewPart<ObjectVisualsLED>(panel.gameObject, "Light") });
            return panel.gameObject;
        }

        static GameObject NewSwitch(AbstractOpenDoors door, Vector3 position)
        {
            InteractableSwitchForDoors doorSwitch = NewInteractable<InteractableSwitchForDoors>("DoorSwitch", position);
            Inspector.Set(doorSwitch, "connectedDoor", new[] { door });
            Inspector.Set(doorSwitch, "objectVisuals", new ObjectVisualsBase[] { Placeholders.NewPart<ObjectVisualsDisableObjects>(doorSwitch.gameObject, "Visuals") });
            return doorSwitch.gameObject;
        }

        // The hacked computer's screen goes off, then the camera turns on its door, which opens.
        static GameObject NewComputerHack(AbstractOpenDoors door, CameraRelative camera, Vector3 position)
        {
            InteractableComputerHack hack = NewInteractable<InteractableComputerHack>("ComputerHack", position);
            ObjectVisualsDoorHack doorHack = Placeholders.NewPart<ObjectVisualsDoorHack>(hack.gameObject, "DoorHack", 0);
            CameraFovAnimationTrigger cameraTrigger = Scenes.NewChild(doorHack.gameObject, "Camera", typeof(CameraFovAnimationTrigger)).GetComponent<CameraFovAnimationTrigger>();
            Inspector.Set(cameraTrigger, "camera3D", camera);
            Inspector.Set(doorHack, "connectedDoor", door);
            Inspector.Set(doorHack, "cameraTrigger", cameraTrigger);
            Placeholders.Fill(doorHack);
            Inspector.Set(hack, "objectVisuals", new ObjectVisualsBase[] { Placeholders.NewPart<ObjectVisualsComputer>(hack.gameObject, "Screen"), doorHack });
            return hack.gameObject;
        }

        // The generator's light turns from its off material to its on material.
        static GameObject NewGenerator(Vector3 position)
        {
            InteractableHackGenerator generator = NewInteractable<InteractableHackGenerator>("HackGenerator", position);
            ObjectVisualsTurnOnGenerator light = Placeholders.NewPart<ObjectVisualsTurnOnGenerator>(generator.gameObject, "Light", 0);
            Inspector.Set(light, "objectToUse", Scenes.NewChild(light.gameObject, "Lamp", typeof(MeshRenderer)).GetComponent<MeshRenderer>());
            Inspector.Set(light, "currentMaterial", new Material((Shader)null) { name = "GeneratorOff" });
            Inspector.Set(light, "activatedMaterial", new Material((Shader)null) { name = "GeneratorOn" });
            Placeholders.Fill(light);
            Inspector.Set(generator, "objectVisuals", new ObjectVisualsBase[] { light });
            return generator.gameObject;
        }

        // An interactable with its prompt and progress bar.
        static T NewInteractable<T>(string name, Vector3 position) where T : Interactable
        {
            GameObject go = Scenes.NewObject(name, typeof(T));
            go.transform.position = position;
            T interactable = go.GetComponent<T>();
            Inspector.Set(interactable, "isActive", true);
            Inspector.Set(interactable, "detection", NewDetection(go, PlayerLayer));
            Inspector.Set(interactable, "hudView", NewHudView(go));
            Placeholders.Fill(interactable);
            return interactable;
        }

        // A door with sliding leaves, locked by its key id until opened.
        static GameObject NewDoor(string name, uint key, Vector3 position)
        {
            GameObject go = Scenes.NewObject(name, typeof(OpenDoorsSlidingTrigger), typeof(BoxCollider));
            go.transform.position = position;
            OpenDoorsSlidingTrigger door = go.GetComponent<OpenDoorsSlidingTrigger>();
            Inspector.Set(door, "keyId", key);
            Inspector.Set(door, "layerPlayers", (LayerMask)(1 << PlayerLayer));
            Inspector.Set(door, "doorTriggerCollider", go.GetComponent<BoxCollider>());
            Inspector.Set(door, "endPositionDoor1", new Vector3(-2f, 0f, 0f));
            Inspector.Set(door, "endPositionDoor2", new Vector3(2f, 0f, 0f));
            Inspector.Set(door, "visuals", Placeholders.NewPart<ObjectVisualsDisableObjects>(go, "Visuals"));
            Placeholders.Fill(door);
            return go;
        }

        // Gas that hurts whoever walks into it.
        static GameObject NewGasTrap(Vector3 position)
        {
            GameObject go = Scenes.NewObject("GasTrap", typeof(TriggerGasTrap));
            go.transform.position = position;
            Inspector.Set(go.GetComponent<TriggerGasTrap>(), "detection", NewDetection(go, PlayerLayer));
            Inspector.Set(go.GetComponent<TriggerGasTrap>(), "damage", -10);
            return go;
        }

        // A barrel that bullets hit (it stands on the Collidables layer) and that explodes once its
        // health is gone, hurting what stands near it.
        static GameObject NewBarrel(Vector3 position)
        {
            GameObject go = Scenes.NewObject("ExplosiveBarrel", typeof(DestructableObject), typeof(CapsuleCollider));
            go.layer = CollidablesLayer;
            go.transform.position = position;
            CharacterVisualsGameobject look = Placeholders.NewPart<CharacterVisualsGameobject>(go, "Barrel", 0);
            Inspector.Set(look, "DeathEffectId", GameEnums.MessageTypes.DeathPartFX);
            Inspector.Set(look, "effectTypeId", GameEnums.MessageTypes.MetallicGotHitFX);
            Inspector.Set(look, "effectGroupTypeId", GameEnums.MessageTypes.CharacterGotHitFX);
            Inspector.Set(look, "renderers", new Renderer[] { Scenes.NewChild(look.gameObject, "Body", typeof(MeshRenderer)).GetComponent<MeshRenderer>() });
            Inspector.Set(go.GetComponent<DestructableObject>(), "characterVisualsAttachedGO", look);
            Inspector.Set(go.GetComponent<DestructableObject>(), "health", 30);
            Inspector.Set(go.GetComponent<DestructableObject>(), "damage", -20);
            Inspector.Set(go.GetComponent<DestructableObject>(), "explosionEffectId", GameEnums.MessageTypes.ExplosionNormalFX);
            return go;
        }

        // A tutorial tip, shown when the hero walks in (unless the player turned tutorials off).
        static GameObject NewTutorialTrigger(Vector3 position)
        {
            GameObject go = Scenes.NewObject("TriggerTutorial", typeof(TriggerTutorial));
            go.transform.position = position;
            Inspector.Set(go.GetComponent<TriggerTutorial>(), "detection", NewDetection(go, PlayerLayer));
            Inspector.Set(go.GetComponent<TriggerTutorial>(), "tipNumber", 1);
            return go;
        }

        // A trigger that detects the given layer.
        static DetectionComponentGO NewDetection(GameObject parent, int layer)
        {
            DetectionComponentGO detection = Placeholders.NewPart<DetectionComponentGO>(parent, "Detection", 0, typeof(SphereCollider));
            Inspector.Set(detection, "collisionLayer1", (LayerMask)(1 << layer));
            return detection;
        }

        // The prompt and progress bar over an interactable: their prefabs are kept as assets.
        static HUDObjectsViewUI NewHudView(GameObject parent)
        {
            HUDObjectsViewUI view = Placeholders.NewPart<HUDObjectsViewUI>(parent, "HudView", 0);
            GameObject bar = Scenes.NewObject("ProgressBar", typeof(ProgressBarUI));
            Placeholders.FillUI(bar.GetComponent<ProgressBarUI>());
            GameObject prompt = Scenes.NewObject("InteractionPrompt");
            Placeholders.FillUI(Scenes.NewChild(prompt, "Text", typeof(HUDTextImage)).GetComponent<HUDTextImage>());
            StandInEngine.RegisterPrefab("Host/UI/ProgressBar", bar);
            StandInEngine.RegisterPrefab("Host/UI/InteractionPrompt", prompt);
            Inspector.Set(view, "progressBarGO", bar);
            Inspector.Set(view, "hudTextInteractionGO", prompt);
            Placeholders.Fill(view);
            return view;
        }
    }
}
