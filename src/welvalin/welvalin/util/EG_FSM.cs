/*
 * A generic finite-state machine in which each state object receives the machine and a shared
 * context when it is added. States are stored one per runtime type, so adding a second state of
 * the same type replaces the first. The constructor adds and enters the initial state. ChangeState
 * exits the current state, records it as previous and enters the target, which it finds either by
 * type or by short name ignoring case. Each Update call drives the current state by calling Logic
 * and then Update.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace welvalin.welvalin.util
{
    [Serializable]
    public abstract class EG_FSMState<T>
    {
        protected EG_FSM<T> fsm;
        protected T context;

        /// <summary>
        /// Set by Enter and cleared by Exit and when the state is added. Overrides must call the
        /// base methods to keep it accurate.
        /// </summary>
        public bool stateWasInitiated { get; private set; }

        public EG_FSMState() { }

        /// <summary>
        /// Called by AddState, so OnInitialized runs each time a state is added, including when it
        /// is re-added.
        /// </summary>
        internal void SetMachineAndContext(EG_FSM<T> fsm, T context)
        {
            this.fsm = fsm;
            this.context = context;
            this.stateWasInitiated = false;
            OnInitialized();
        }

        public virtual void OnInitialized() { }

        public virtual void Enter()
        {
            stateWasInitiated = true;
        }

        public virtual void Logic() { }

        public virtual void Update() { }

        public virtual void Restart() { }

        public virtual void Exit() {
            this.stateWasInitiated = false;
        }

        public virtual void Destroy() { }

        public virtual void SetParameters(params object[] args) { } 
    }

    [Serializable]
    public sealed class EG_FSM<T>
    {
        private T context;
        private EG_FSMState<T> currentState;
        private EG_FSMState<T> previousState;

        public EG_FSMState<T> CurrentState
        {
            get { return this.currentState; }
        }

        public EG_FSMState<T> PreviousState
        {
            get { return this.previousState; }
        }

        private Dictionary<Type, EG_FSMState<T>> states = new Dictionary<Type, EG_FSMState<T>>();

        /// <summary>
        /// previousState starts as the initial state, so CheckIfPreviousState holds for it before
        /// any change.
        /// </summary>
        public EG_FSM(T context, EG_FSMState<T> initialState)
        {
            this.context = context;
            AddState(initialState);

            this.previousState = initialState;
            this.currentState = initialState;
            this.currentState.Enter();
        }

        public bool CheckIfIsState(EG_FSMState<T> state)
        {
            return this.currentState == state;
        }

        public bool CheckIfPreviousState(EG_FSMState<T> state)
        {
            return this.previousState == state;
        }

        public void AddState(EG_FSMState<T> state)
        {
            state.SetMachineAndContext(this, this.context);
            this.states[state.GetType()] = state;
        }

        public void Update()
        {
            currentState.Logic();
            currentState.Update();
        }

        public void Destroy()
        {
            foreach(KeyValuePair<Type, EG_FSMState<T>> state in states)
            {
                state.Value.Destroy();
            }
        }

        /// <summary>
        /// Asking for the current type returns it without calling Exit or Enter. The target must
        /// already have been added, or the lookup throws KeyNotFoundException, and that lookup
        /// happens after the current state has already exited.
        /// </summary>
        public R ChangeState<R>() where R : EG_FSMState<T>
        {
            var newType = typeof(R);
            if (this.currentState != null)
            {
                if (this.currentState.GetType() == newType)
                    return this.currentState as R;

                this.currentState.Exit();
                this.previousState = this.currentState;
            }

            this.currentState = states[newType];
            this.currentState.Enter();

            return this.currentState as R;
        }

        /// <summary>
        /// Matches on the type's short name ignoring case. First throws InvalidOperationException
        /// when no added state matches.
        /// </summary>
        public EG_FSMState<T> ChangeState(string name)
        {
            if (this.currentState != null)
            {
                if(this.currentState.GetType().Name.Equals(name, StringComparison.CurrentCultureIgnoreCase))
                    return this.currentState;

                this.currentState.Exit();
                this.previousState = this.currentState;
            }

            // Looked up among the added states by the same short name, ignoring case.
            Type newType = states.Keys.First(type => type.Name.Equals(name, StringComparison.CurrentCultureIgnoreCase));
            this.currentState = states[newType];
            this.currentState.Enter();

            return this.currentState;
        }
    }
}
