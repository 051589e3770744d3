/*
 * Base class for AI decisions. The list constructor builds a parameter dictionary and an array of
 * target state names. Subclasses set selectedTransition in Check or in callbacks, and
 * GetNextStateToTransition turns that choice into a state name. Init must supply the AiState
 * before the entry and check methods run.
 */
namespace welvalin.welvalin.data
{
    using System.Collections.Generic;
    using global::welvalin.welvalin.game;

    public abstract class AiBaseDecision
    {
        /// <summary>
        /// Each value is an index into stateToTransitionTo: Default reads ChangeToState0, Action1
        /// reads ChangeToState1, and so on. TotalDecisions must therefore exceed the largest value
        /// a subclass selects.
        /// </summary>
        protected enum SelectedTransition
        {
            Default,
            Action1,
            Action2,
            Action3,
            Action4,
            Action5,
            Action6,
            Action7,
            Action8,
            Max
        };
        protected AiState aiState;
        protected string[] stateToTransitionTo;
        protected Dictionary<string, object> parameters = new Dictionary<string, object>();
        protected AiBaseDecision.SelectedTransition selectedTransition = AiBaseDecision.SelectedTransition.Action1;
    
        public abstract void Check();

        public AiBaseDecision()
        { }
        public AiBaseDecision(List<string> parameters)
        {
            for (int i = 0; i < parameters.Count; i++)
            {
                // Each entry is split at commas into key and value, and only the second piece is
                // kept, with spaces trimmed. An entry without a comma throws, and a repeated key
                // makes Add throw.
                string[] spl = parameters[i].Split(',');
                string res = spl[1].Trim(' ');
                this.parameters.Add(spl[0], res);
            }

            int totalTransitions = int.Parse(this.parameters["TotalDecisions"].ToString());
            stateToTransitionTo = new string[totalTransitions];
            for (int i = 0; i < totalTransitions; i++)
            {
                stateToTransitionTo[i] = this.parameters[string.Concat("ChangeToState", i)].ToString();
            }
        }
        public void Init(AiState state)
        {
            aiState = state;
        }
        public virtual void OnEnterState()
        {
            DecisionInProgress = true;
        }
        public virtual void OnExitState()
        {
            DecisionInProgress = false;
        }
        public virtual void OnDestroy()
        {
            aiState = null;
            parameters.Clear();
        }
        public Dictionary<string, object> GetParameters
        {
            get
            {
                return parameters;
            }
        }
        public string Name
        {
            get
            {
                return this.GetType().Name;
            }
        }
        public string GetNextStateToTransition
        {
            get
            {
                return stateToTransitionTo[(int)selectedTransition];
            }
        }
        public bool DecisionInProgress
        {
            get;
            private set;
        }
    }
}
