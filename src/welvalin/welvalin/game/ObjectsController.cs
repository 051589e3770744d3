/*
 * Gathers every scene component of several game-object kinds with FindObjectsOfType and drives
 * them through a shared lifecycle of Init, IOnRestart and IDestroy. Init must run first, because
 * it fills the arrays that every other method walks. Pickables and interactables are given
 * callbacks that turn their events into messages posted through EG_MessagesController. Each kind
 * of message uses one instance that is reused for every post. After IDestroy, most arrays are
 * null, so EnablePickableObject and EnableInteractable return without doing anything.
 */
namespace welvalin.welvalin.game {
    using UnityEngine;
    using System;
    using global::welvalin.welvalin.data;

    [Serializable]
    public class ObjectsController : IRestart {

        /// <summary>
        /// These arrays are null until Init fills them from the scene. Each method null-checks an
        /// array before it walks it.
        /// </summary>
        Pickable[] pickableObjects;
        Interactable[] interactableObjects;
        AbstractOpenDoors[] doors;
        BaseTrigger[] triggers;
        HideRoom[] hideRooms;
        DestructableObject[] destructableObjects;
        SpawnerEnemies[] spawners;
        SpawnerEnemiesTrap[] spawnersTrapListTmp;
        DestructableSpawner[] destructableSpawnersListTmp;
        AmbienceSound[] ambienceSounds;

        /// <summary>
        /// Each message object is created once. The callbacks overwrite its data and post the same
        /// instance every time, so no message is allocated per event.
        /// </summary>
        EG_MessageInteraction messageInteraction = new EG_MessageInteraction();
        EG_MessagePickup messagePickup = new EG_MessagePickup();

        /// <summary>
        /// Finds the objects present when it runs, so it must be called after the scene's objects
        /// exist. Doors, hide rooms, spawners and destructables are only collected here and are not
        /// initialized. Ambience sounds, pickables, interactables and triggers are initialized, in
        /// that order.
        /// </summary>
        public void Init() {
            pickableObjects = GameObject.FindObjectsOfType<Pickable>();
            interactableObjects = GameObject.FindObjectsOfType<Interactable>();
            triggers = GameObject.FindObjectsOfType<BaseTrigger>();
            doors = GameObject.FindObjectsOfType<AbstractOpenDoors>();
            hideRooms = GameObject.FindObjectsOfType<HideRoom>();
            spawners = GameObject.FindObjectsOfType<SpawnerEnemies>();
            spawnersTrapListTmp = GameObject.FindObjectsOfType<SpawnerEnemiesTrap>();
            destructableSpawnersListTmp = GameObject.FindObjectsOfType<DestructableSpawner>();
            destructableObjects = GameObject.FindObjectsOfType<DestructableObject>();

            ambienceSounds = GameObject.FindObjectsOfType<AmbienceSound>();
            for (int i = 0; i < ambienceSounds.Length; i++) {
                ambienceSounds[i].Init();
            }

            for (int i = 0; i < pickableObjects.Length; i++) {
                pickableObjects[i].Init();
                // Registers the method that forwards a finished pickup as a Pickup message.
                pickableObjects[i].SetCallbacks(OnFinishedPickupPickableObjectClbck);
            }

            for (int i = 0; i < interactableObjects.Length; i++) {
                // Interactables and then triggers each take the next id from
                // IdGenerator.GetNewUId, in array order. A second call to Init would assign new
                // ids and register the callbacks again.
                interactableObjects[i].Init(IdGenerator.GetNewUId());
                interactableObjects[i].SetCallbacks(OnInteractableTargetNearbyClbck);
            }

            for (int i = 0; i < triggers.Length; i++) {
                triggers[i].Init(IdGenerator.GetNewUId());
            }
        }

        /// <summary>
        /// Tears each kind down. The != null checks skip entries that are missing or already
        /// destroyed, which Unity objects report as equal to null. Most loops run from the last
        /// entry to the first; the destructable loop runs forward.
        /// </summary>
        public void IDestroy() {
            if (pickableObjects != null) {
                for (int i = pickableObjects.Length - 1; i > -1; i--) {
                    if (pickableObjects[i] != null) {
                        pickableObjects[i].IDestroy();
                    }
                }

                // Array.Clear empties the slots before the field itself is set to null further
                // down.
                Array.Clear(pickableObjects, 0, pickableObjects.Length);
            }

            if (interactableObjects != null) {
                for (int i = interactableObjects.Length - 1; i > -1; i--) {
                    if (interactableObjects[i] != null) {
                        interactableObjects[i].IDestroy();
                    }
                }

                Array.Clear(interactableObjects, 0, interactableObjects.Length);
            }

            if (triggers != null) {
                for (int i = triggers.Length - 1; i > -1; i--) {
                    if (triggers[i] != null) {
                        triggers[i].IDestroy();
                    }
                }

                Array.Clear(triggers, 0, triggers.Length);
            }

            if (doors != null) {
                for (int i = doors.Length - 1; i > -1; i--) {
                    if (doors[i] != null) {
                        doors[i].IDestroy();
                    }
                }

                Array.Clear(doors, 0, doors.Length);
            }

            if (hideRooms != null) {
                for (int i = hideRooms.Length - 1; i > -1; i--) {
                    if (hideRooms[i] != null) {
                        hideRooms[i].IDestroy();
                    }
                }

                Array.Clear(hideRooms, 0, hideRooms.Length);
            }

            if (destructableObjects != null) {
                for (int i = 0; i < destructableObjects.Length; i++) {
                    if (destructableObjects[i] != null) {
                        destructableObjects[i].IDestroy();
                    }
                }

                Array.Clear(destructableObjects, 0, destructableObjects.Length);
            }

            if (spawners != null) {
                // The length is read once and reused for both the loop and the Array.Clear count.
                int length = spawners.Length;
                for (int i = length-1; i > -1; i--) {
                    if (spawners[i] != null) {
                        spawners[i].IDestroy();
                    }
                }

                Array.Clear(spawners, 0, length);
            }

            if (spawnersTrapListTmp != null) {
                for (int i = spawnersTrapListTmp.Length - 1; i > -1; i--) {
                    if (spawnersTrapListTmp[i] != null) {
                        spawnersTrapListTmp[i].IDestroy();
                    }
                }

                Array.Clear(spawnersTrapListTmp, 0, spawnersTrapListTmp.Length);
            }

            if (destructableSpawnersListTmp != null) {
                for (int i = destructableSpawnersListTmp.Length - 1; i > -1; i--) {
                    if (destructableSpawnersListTmp[i] != null) {
                        destructableSpawnersListTmp[i].IDestroy();
                    }
                }

                Array.Clear(destructableSpawnersListTmp, 0, destructableSpawnersListTmp.Length);
            }

            if (ambienceSounds != null) {
                for (int i = ambienceSounds.Length - 1; i > -1; i--) {
                    if (ambienceSounds[i] != null) {
                        ambienceSounds[i].IDestroy();
                    }
                }

                Array.Clear(ambienceSounds, 0, ambienceSounds.Length);
            }

            // With these fields null, EnablePickableObject, EnableInteractable and the matching
            // loops in IOnRestart do nothing until Init runs again.
            pickableObjects = null;
            interactableObjects = null;
            triggers = null;
            doors = null;
            hideRooms = null;
            spawners = null;
            spawnersTrapListTmp = null;
            destructableSpawnersListTmp = null;
            ambienceSounds = null;
        }

        /// <summary>
        /// Resets every collected object in place without searching the scene again. The pickable
        /// and interactable callbacks are registered again right after each reset. Only the
        /// ambience sound loop skips null entries.
        /// </summary>
        public void IOnRestart() {
            if (pickableObjects != null) {
                for (int i = pickableObjects.Length - 1; i > -1; i--) {
                    pickableObjects[i].IOnRestart();
                    // Registers the same pickup callback that Init set, right after the reset.
                    pickableObjects[i].SetCallbacks(OnFinishedPickupPickableObjectClbck);
                }
            }

            if (interactableObjects != null) {
                for (int i = interactableObjects.Length - 1; i > -1; i--) {
                    interactableObjects[i].IOnRestart();
                    interactableObjects[i].SetCallbacks(OnInteractableTargetNearbyClbck);
                }
            }

            if (triggers != null) {
                for (int i = triggers.Length - 1; i > -1; i--) {
                    triggers[i].IOnRestart();
                }
            }

            if (doors != null) {
                for (int i = 0; i < doors.Length; i++) {
                    doors[i].IOnRestart();
                }
            }

            if (destructableObjects != null) {
                for (int i = 0; i < destructableObjects.Length; i++) {
                    destructableObjects[i].IOnRestart();
                }
            }

            if (hideRooms != null) {
                for (int i = 0; i < hideRooms.Length; i++) {
                    hideRooms[i].IOnRestart();
                }
            }

            if (spawners != null) {
                for (int i = 0; i < spawners.Length; i++) {
                    spawners[i].IOnRestart();
                }
            }

            if (spawnersTrapListTmp != null) {
                for (int i = 0; i < spawnersTrapListTmp.Length; i++) {
                    spawnersTrapListTmp[i].IOnRestart();
                }
            }
            if (destructableSpawnersListTmp != null) {
                for (int i = 0; i < destructableSpawnersListTmp.Length; i++) {
                    destructableSpawnersListTmp[i].IOnRestart();
                }
            }

            if (ambienceSounds != null) {
                for (int i = ambienceSounds.Length - 1; i > -1; i--) {
                    if (ambienceSounds[i] != null) {
                        ambienceSounds[i].IOnRestart();
                    }
                }
            }
        }

        /// <summary>
        /// Searches from the last element toward the first and compares GetCustomId with id. Only
        /// the first match found is enabled. For ids [3, 7, 7] and id 7, index 2 is enabled and
        /// index 1 is left as it was. If nothing matches, nothing changes.
        /// </summary>
        public void EnablePickableObject(uint id) {
            if(pickableObjects == null) {
                return;
            }

            for (int i = pickableObjects.Length - 1; i > -1; i--) {
                if (pickableObjects[i].GetCustomId == id) {
                    pickableObjects[i].EnableObject();
                    break;
                }
            }
        }

        /// <summary>
        /// Uses the same backward first-match search as EnablePickableObject, but compares
        /// GetObjectId. It also turns on the match's visual indicator.
        /// </summary>
        public void EnableInteractable(uint id) {
            if (interactableObjects == null) {
                return;
            }

            for (int i = interactableObjects.Length - 1; i > -1; i--) {
                if (interactableObjects[i].GetObjectId == id) {
                    interactableObjects[i].EnableObject();
                    interactableObjects[i].EnableVisualIndicator();
                    break;
                }
            }
        }

        /// <summary>
        /// Called by a pickable when its pickup finishes. It writes 0, the item and the id into the
        /// shared pickup message and posts it under the Pickup message type, cast to uint.
        /// </summary>
        void OnFinishedPickupPickableObjectClbck(uint id, Pickable item) {
            messagePickup.SetData(0,item, id);
            EG_MessagesController<EG_MessagePickup>.Post((uint)GameEnums.MessageTypes.Pickup, messagePickup);
        }

        /// <summary>
        /// Called by an interactable about a target nearby. It writes 0, the canInteract flag, the
        /// target and the item into the shared interaction message and posts it under the
        /// Interaction type.
        /// </summary>
        void OnInteractableTargetNearbyClbck(uint target, bool canInteract, Interactable item) {
            messageInteraction.SetData(0,canInteract, target, item);
            EG_MessagesController<EG_MessageInteraction>.Post((uint)GameEnums.MessageTypes.Interaction, messageInteraction);
        }
    }
}
