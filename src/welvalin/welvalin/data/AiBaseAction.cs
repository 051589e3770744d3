/*
 * Provides the base for AI actions. Subclasses get a parameter dictionary parsed from "key,value"
 * strings, the AiState assigned by Init, and the CanExecute flag, which OnEnterState sets and
 * OnExitState clears. Timer callbacks in subclasses read that flag to tell whether the state is
 * still active.
 */
using welvalin.welvalin.game;
using System.Collections.Generic;
using System;

namespace welvalin.welvalin.data
{
    public abstract class AiBaseAction
    {
        protected Dictionary<string, System.Object> parameters = new Dictionary<string, System.Object>();

        protected AiState aiState;

        /// <summary>
        /// Used to check if attack is being made
        /// </summary>
        protected bool ActionInProgress { get; set; }

        public bool CanExecute { get; protected set; }

        protected bool isPaused = false;

        public string Name { get { return this.GetType().Name; } }

        public Dictionary<string, System.Object> GetParameters { get { return this.parameters; } }

        public abstract void Execute();

        public AiBaseAction()
        { }

        public AiBaseAction(List<string> parameters)
        {
            for (int i = 0; i < parameters.Count; ++i)
            {
                // Each entry is split at commas; the first part is the key and the second, trimmed
                // of spaces only, is the value. "DashForce, 12.5" gives key "DashForce" and value
                // "12.5". Extra parts are ignored, an entry with no comma throws, and a repeated
                // key throws on Add.
                string[] auxParameters = parameters[i].Split(',');
                string value = auxParameters[1].Trim(' ');

                this.parameters.Add(auxParameters[0], value);
            }

        }

        /// <summary>
        /// Must be called before OnEnterState, because every subclass reads aiState there.
        /// </summary>
        public void Init(AiState state)
        {
            aiState = state;
        }

        public virtual void OnEnterState()
        {
            CanExecute = true;
        }

        public virtual void OnExitState()
        {
            CanExecute = false;
        }

        public virtual void OnDestroy()
        {
            aiState = null;
            parameters.Clear();
        }

        public virtual void OnPause(bool ispaused)
        {
            isPaused = ispaused;
        }
    }
}
