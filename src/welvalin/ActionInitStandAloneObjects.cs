/*
 * Boot step that finds every scene object of five kinds and calls Init on each, one kind after
 * another: triggers, destructable objects, doors, interactables, then object visuals. It completes
 * after the last group.
 */
namespace welvalin {
	using welvalin.core;
	using welvalin.game;
	using welvalin.util;
	using System;
	using UnityEngine;

    [Serializable]    
    public class ActionInitStandAloneObjects : EG_BootAction {
        protected override void DoStart() {
            BaseTrigger[] allEvents = UnityEngine.Object.FindObjectsOfType<BaseTrigger>();

            foreach (BaseTrigger behaviour in allEvents) {
                // Triggers and destructable objects are initialized through the IInit component on
                // the same GameObject, not through the found type itself.
                behaviour.GetComponent<IInit>().Init();
            }

            DestructableObject[] doObjects = UnityEngine.Object.FindObjectsOfType<DestructableObject>();

            foreach (DestructableObject behaviour in doObjects) {
                behaviour.GetComponent<IInit>().Init();
            }

            AbstractOpenDoors[] doorObjects = UnityEngine.Object.FindObjectsOfType<AbstractOpenDoors>();

            foreach (AbstractOpenDoors behaviour in doorObjects) {
                behaviour.Init();
            }

            Interactable[] interactableObjects = UnityEngine.Object.FindObjectsOfType<Interactable>();

            foreach (Interactable behaviour in interactableObjects) {
                behaviour.Init();
            }

            ObjectVisualsBase[] visualsObjects = UnityEngine.Object.FindObjectsOfType<ObjectVisualsBase>();

            foreach (ObjectVisualsBase behaviour in visualsObjects) {
                behaviour.Init();
            }

            Complete();
        }
    }
}
