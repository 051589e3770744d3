/*
 * Runs a boot sequence read from a JSON TextAsset in Resources. Each listed action becomes an
 * EG_BootAction component on one new GameObject. Actions start in list order once the actions they
 * depend on have completed. Init builds the entries, prunes unknown dependency names and makes the
 * first pass. Each completion re-enters UpdateActions to start whatever is now free. When every
 * entry is complete, onActionsDone runs once; Destroy stops further starts and callbacks and
 * removes the GameObject.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace welvalin.welvalin.core
{
    public class LoadSceneBootActions
    {
        #region FIELDS
        /// <summary>
        /// The prefixes are tried in order, and the first one that yields a concrete EG_BootAction
        /// subtype wins.
        /// </summary>
        private static readonly string[] ActionNamespaces = { "welvalin.", "welvalin.core." };

        private class BootActionEntry
        {
            public string name;
            public List<string> dependencies = new List<string>();
            public bool waitForCompletion;
            public EG_BootAction action;
            public bool started;
            public bool completed;
        }

        private readonly List<BootActionEntry> entries = new List<BootActionEntry>();
        private GameObject actionsObject;
        private Action onActionsDone;
        private bool isUpdating;
        private bool updatePending;
        private bool isDone;
        private bool isDestroyed;
        #endregion

        #region METHODS
        public void Init(string actionsListName, Action onActionsDone)
        {
            this.onActionsDone = onActionsDone;

            TextAsset listFile = Resources.Load(actionsListName) as TextAsset;
            if (listFile == null)
            {
                Debug.LogError("Boot actions list not found: " + actionsListName);
            }
            else
            {
                // Created before the entries, because CreateEntry adds each action component to
                // this object.
                actionsObject = new GameObject("BootActions_" + actionsListName);
                BootActionsJson list = JsonUtility.FromJson<BootActionsJson>(listFile.text);
                if (list != null && list.actionsList != null)
                {
                    for (int i = 0; i < list.actionsList.Count; i++)
                    {
                        entries.Add(CreateEntry(list.actionsList[i]));
                    }
                }
                CheckDependencies(actionsListName);
            }

            // This also runs when the list is missing or empty. With no entries, TrueForAll is
            // true, so onActionsDone is called straight from Init.
            UpdateActions();
        }

        public void Destroy()
        {
            // The update loop and OnActionCompleted both check this flag, so completions that
            // arrive later start nothing.
            isDestroyed = true;
            onActionsDone = null;
            entries.Clear();

            if (actionsObject != null)
            {
                GameObject.Destroy(actionsObject);
            }
            actionsObject = null;
        }

        private BootActionEntry CreateEntry(BootActionDefinitionJson definition)
        {
            BootActionEntry entry = new BootActionEntry();
            entry.name = definition.name;
            entry.waitForCompletion = definition.waitForCompletion;
            if (definition.dependencies != null)
            {
                for (int i = 0; i < definition.dependencies.Count; i++)
                {
                    if (definition.dependencies[i] != null && !string.IsNullOrEmpty(definition.dependencies[i].name))
                    {
                        entry.dependencies.Add(definition.dependencies[i].name);
                    }
                }
            }

            Type actionType = FindActionType(definition.name);
            if (actionType == null)
            {
                Debug.LogError("Boot action not found: " + definition.name);
                // An unknown action counts as started and completed. It is never started with a
                // null action, and entries that depend on it are not held back.
                entry.started = true;
                entry.completed = true;
            }
            else
            {
                entry.action = actionsObject.AddComponent(actionType) as EG_BootAction;
            }
            return entry;
        }

        private static Type FindActionType(string actionName)
        {
            for (int i = 0; i < ActionNamespaces.Length; i++)
            {
                Type type = Helpers.FindType(ActionNamespaces[i], actionName);
                if (type != null && !type.IsAbstract && typeof(EG_BootAction).IsAssignableFrom(type))
                {
                    return type;
                }
            }
            return null;
        }

        private void CheckDependencies(string actionsListName)
        {
            for (int i = 0; i < entries.Count; i++)
            {
                // Walks backwards so RemoveAt does not skip the next dependency.
                // DependenciesCompleted already ignores a name missing from the list, so this step
                // only warns and tidies.
                for (int d = entries[i].dependencies.Count - 1; d > -1; d--)
                {
                    if (!entries.Exists(other => other.name == entries[i].dependencies[d]))
                    {
                        Debug.LogWarning(string.Format("Boot action {0} in {1} depends on {2}, which is not in the list", entries[i].name, actionsListName, entries[i].dependencies[d]));
                        entries[i].dependencies.RemoveAt(d);
                    }
                }
            }
        }

        private bool DependenciesCompleted(BootActionEntry entry)
        {
            for (int i = 0; i < entry.dependencies.Count; i++)
            {
                for (int e = 0; e < entries.Count; e++)
                {
                    // If several entries share a name, all of them must be complete.
                    if (entries[e].name == entry.dependencies[i] && !entries[e].completed)
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        private void UpdateActions()
        {
            // StartAction may complete synchronously and call back in here. The nested call only
            // flags updatePending, and the outer loop then makes another pass.
            if (isUpdating)
            {
                updatePending = true;
                return;
            }

            isUpdating = true;
            try
            {
                do
                {
                    updatePending = false;
                    for (int i = 0; i < entries.Count && !isDestroyed; i++)
                    {
                        BootActionEntry entry = entries[i];
                        if (!entry.started && DependenciesCompleted(entry))
                        {
                            entry.started = true;
                            Debug.Log("Boot action " + entry.name);
                            entry.action.StartAction(OnActionCompleted);
                        }
                        // A waitForCompletion entry that is not complete, started or not, ends the
                        // pass, so no later entry starts before it. For example, with the list
                        // A(wait), B, the first pass starts A and stops; B starts only when A's
                        // completion triggers a new pass.
                        if (entry.waitForCompletion && !entry.completed)
                        {
                            break;
                        }
                    }
                }
                while (updatePending && !isDestroyed);
            }
            finally
            {
                // Reset even if StartAction throws, so later completions can still drive the list.
                isUpdating = false;
            }

            if (!isDestroyed && !isDone && entries.TrueForAll(entry => entry.completed))
            {
                isDone = true;
                // The isDone flag, and clearing the field before the call, keep onActionsDone from
                // running twice.
                Action callback = onActionsDone;
                onActionsDone = null;
                if (callback != null)
                {
                    callback();
                }
            }
        }

        private void OnActionCompleted(EG_BootAction action)
        {
            if (isDestroyed)
            {
                return;
            }
            for (int i = 0; i < entries.Count; i++)
            {
                if (entries[i].action == action)
                {
                    entries[i].completed = true;
                }
            }
            UpdateActions();
        }
        #endregion
    }
}
