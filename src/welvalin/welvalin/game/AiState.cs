/*
 * One named state of an AI state machine, owning a list of actions and a list of decisions. Init
 * binds every action and decision to this state and stores the owner's change callback. Entering
 * the state resets its timer and notifies decisions before actions; exiting notifies actions
 * before decisions. Each tick the owner runs ExecuteActions, which also advances the time spent in
 * the state. At its own interval the owner runs CheckDecisions, which forwards each active
 * decision's chosen next state to the callback.
 */
using System;
using System.Collections.Generic;
using welvalin.welvalin.data;
using welvalin.welvalin.util;
using UnityEngine;

namespace welvalin.welvalin.game
{
    [Serializable]
    public class AiState
    {
        /// <summary>
        /// Null when built with the parameterless constructor.
        /// </summary>
        public readonly string StateName;
        public EntityBehaviour EntityBehaviour { get; private set; }
        private Action<string> onStateChange;
        private float timeInThisState;
        public float TimeInThisState { get => this.timeInThisState; }

        private readonly List<AiBaseAction> actions = new List<AiBaseAction>(10);
        private readonly List<AiBaseDecision> decisions = new List<AiBaseDecision>(10);

        public AiState() { }
        /// <summary>
        /// Copies the given lists, so later changes to the caller's lists do not affect this state.
        /// </summary>
        public AiState(string name, List<AiBaseAction> actions, List<AiBaseDecision> decisions)
        {
            this.StateName = name;
            this.actions = new List<AiBaseAction>(actions);
            this.decisions = new List<AiBaseDecision>(decisions);
        }

        /// <summary>
        /// Must run before Enter, Execute or Check so every action and decision knows its owning
        /// state.
        /// </summary>
        public void Init(EntityBehaviour entity, Action<string> onchangeState)
        {
            this.EntityBehaviour = entity;
            this.onStateChange = onchangeState;

            for (var i = 0; i < this.actions.Count; i++)
            {
                this.actions[i].Init(this);
            }

            for (var i = 0; i < this.decisions.Count; i++)
            {
                this.decisions[i].Init(this);
            }
        }

        /// <summary>
        /// Drops the callback first, then tears down actions and decisions in reverse order and
        /// empties both lists, leaving the state unusable until rebuilt.
        /// </summary>
        public void Destroy()
        {
            this.onStateChange = null;

            for (var i = this.actions.Count - 1; i > -1; i--)
            {
                this.actions[i].OnDestroy();
            }

            this.actions.Clear();

            for (var i = this.decisions.Count - 1; i > -1; i--)
            {
                this.decisions[i].OnDestroy();
            }
            this.decisions.Clear();

            this.EntityBehaviour = null;
        }

        public void EnterState()
        {
            this.timeInThisState = 0;
            for (var i = 0; i < this.decisions.Count; i++)
            {
                this.decisions[i].OnEnterState();
            }

            for (var i = 0; i < this.actions.Count; i++)
            {
                this.actions[i].OnEnterState();
            }
        }

        public void ExitState()
        {
            for (var i = 0; i < this.actions.Count; i++)
            {
                this.actions[i].OnExitState();
            }

            for (var i = 0; i < this.decisions.Count; i++)
            {
                this.decisions[i].OnExitState();
            }
        }

        /// <summary>
        /// Skips actions whose CanExecute is false; time is added once per call, after all actions
        /// run.
        /// </summary>
        public void ExecuteActions()
        {
            for (var i = 0; i < this.actions.Count; i++)
            {
                if (this.actions[i].CanExecute)
                {
                    this.actions[i].Execute();
                }
            }
            this.timeInThisState += Time.deltaTime;
        }

        /// <summary>
        /// Every in-progress decision reports its next state, even an empty one; the receiver
        /// decides whether to act on it.
        /// </summary>
        public void CheckDecisions()
        {
            for (var i = 0; i < this.decisions.Count; i++)
            {
                if (this.decisions[i].DecisionInProgress)
                {
                    this.decisions[i].Check();
                    this.onStateChange?.Invoke(this.decisions[i].GetNextStateToTransition);
                }
            }
        }

        /// <summary>
        /// Linear search returning the first decision with an exactly equal Name, or null.
        /// </summary>
        public AiBaseDecision GetDecision(string name)
        {
            for (var i = 0; i < this.decisions.Count; i++)
            {
                if (this.decisions[i].Name.Equals(name))
                {
                    return this.decisions[i];
                }
            }

            return null;
        }

        /// <summary>
        /// Linear search returning the first action with an exactly equal Name, or null.
        /// </summary>
        public AiBaseAction GetAction(string name)
        {
            for (var i = 0; i < this.actions.Count; i++)
            {
                if (this.actions[i].Name.Equals(name))
                {
                    return this.actions[i];
                }
            }

            return null;
        }
    }
}
