/*
 * Per-entity AI state machine built from behaviour data. SetController must come first, then
 * SetData, which picks a behaviour by enum name and builds states, pathfinding, raycast and
 * obstacle components. SetData also subscribes to ChangeAiState messages. Start enters the first
 * state after a 0.25 s timer. Update then runs actions every frame and decisions at the configured
 * interval. State changes arrive either from decisions through OnChangeStateCallback or from
 * messages for this entity through StartWithState. WasInitiated gates both Update and
 * decision-driven transitions.
 */
using welvalin.AI;
using welvalin.welvalin.core;
using welvalin.welvalin.data;
using welvalin.welvalin.parsedata;
using welvalin.welvalin.util;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

namespace welvalin.welvalin.game
{
    public class EntityBehaviour
    {
        public AiState CurrentState { get; private set; }
        public AiState PreviousState { get; private set; }
        public ObstacleAI GetObstacle { get => this.obstacle; }
        public float GetTimeInState { get => this.CurrentState != null ? this.CurrentState.TimeInThisState : 0; }
        public Vector3 GetInitialPosition { get => this.initialPosition; }
        public Vector3 GetCurrentWaypointPosition { get => this.currentWaypointPosition; }
        public int GetPathId { get => this.pathId; }
        /// <summary>
        /// Set by SetController and by state entry, cleared by Stop; while false, Update and
        /// decision callbacks do nothing.
        /// </summary>
        public bool WasInitiated { get; private set; }
        public EntityController GetEntity { get => this.entityController; }
        public PathfindingComponent GetPathfindComponent { get => this.pathfindComponent; }
        public RaycastComponent GetRaycastComponent { get => this.raycastComponent; }
        public Transform GetTarget { get => this.target; }

        private EntityController entityController;
        private PathfindingComponent pathfindComponent;
        private List<AiState> states = new List<AiState>();
        private Transform target;
        private float lastDecisionsUpdate;
        /// <summary>
        /// Seconds between decision checks; zero or less means every frame.
        /// </summary>
        private float decissionsFrequency;
        private int pathId = -1;

        private ObstacleAI obstacle;
        private RaycastComponent raycastComponent;
        /// <summary>
        /// Sentinel position until SetInitialPosition supplies a real one.
        /// </summary>
        private Vector3 initialPosition = Constants.Static_OutsideScreenPos;
        private Vector3 currentWaypointPosition = Constants.Static_OutsideScreenPos;

        public void SetInitialPosition(Vector3 initialPosition)
        {
            this.initialPosition = initialPosition;
            this.currentWaypointPosition = initialPosition;
        }

        public void SetCurrentWaypointPosition(Vector3 currentPosition)
        {
            this.currentWaypointPosition = currentPosition;
        }

        /// <summary>
        /// Must precede SetData, because Init reads the controller's id, transform, attributes and
        /// children.
        /// </summary>
        public void SetController(EntityController controller)
        {
            this.entityController = controller;
            this.WasInitiated = true;
        }

        private void Init(AiStatesJsonData states, float decissionUpdateInterval)
        {
            // Tearing down old states and the message handler first lets SetData be called again
            // without leaving stale states behind.
            this.CleanAllStates();

            this.pathfindComponent = new PathfindingComponent();
            this.raycastComponent = new RaycastComponent();
            this.raycastComponent.Init(this.entityController.IGetTransform);

            var data = EG_Singleton<DataDDBB>.GetInstance();
            this.decissionsFrequency = decissionUpdateInterval;

            // Builds one AiState per data entry in the data's order; index 0 becomes the starting
            // state in InitState.
            for (var i = 0; i < states.States.Count; i++)
            {
                var decision = data.CreateAIDecissions(states.States[i].Decisions);
                var actions = data.CreateAIActions(states.States[i].Actions);
                var state = new AiState(states.States[i].Id, actions, decision);
                this.states.Add(state);
            }

            for (var i = 0; i < this.states.Count; i++)
            {
                this.states[i].Init(this, this.OnChangeStateCallback);
            }

            var offsetVariant = this.entityController.GetData.GetAttributesController.GetAttributeValue(GameEnums.AttributeType.OffsetAttr);
            this.pathfindComponent.Init(this.entityController.IGetId, this.entityController.IGetTransform, offsetVariant, true);

            // Expects an ObstacleAI somewhere under the entity; Init dereferences the result
            // without a null check.
            this.obstacle = this.entityController.GetComponentInChildren<ObstacleAI>();
            this.obstacle.Init(this.entityController.IGetId);

            // Every entity registers for the same message type; OnChangeStateReceived filters by
            // sender id.
            EG_MessagesController<EG_MessageChangeAiState>.AddObserver((int)GameEnums.MessageTypes.ChangeAiState, this.OnChangeStateReceived);
        }

        public void Destroy()
        {
            EG_MessagesController<EG_MessageChangeAiState>.RemoveObserver((int)GameEnums.MessageTypes.ChangeAiState, this.OnChangeStateReceived);
            this.pathfindComponent?.Destroy();

            this.raycastComponent = null;
            this.target = null;

            for (var i = this.states.Count - 1; i > -1; i--)
            {
                this.states[i].Destroy();
            }
        }

        public void Update()
        {
            if (!this.WasInitiated)
            {
                return;
            }

            if (this.CurrentState == null)
            {
                return;
            }

            // Decisions are checked before actions, so on a frame where a transition happens, the
            // new state's actions run in that same frame.
            if (this.decissionsFrequency <= 0)
            {
                this.CurrentState.CheckDecisions();
                this.CurrentState.ExecuteActions();
            }
            else
            {
                // lastDecisionsUpdate starts at 0, so with an interval of 0.5 the first check
                // waits until Time.time passes 0.5 and later checks follow every 0.5 s or more.
                if (Time.time - this.lastDecisionsUpdate > this.decissionsFrequency)
                {
                    this.CurrentState.CheckDecisions();
                    this.lastDecisionsUpdate = Time.time;
                }

                this.CurrentState.ExecuteActions();
            }
        }

        /// <summary>
        /// Arguments are matched by runtime type, in any order. The last int sets the path id, the
        /// last behaviour enum selects the data, and only the first float becomes the decision
        /// interval. An EntityController becomes the target.
        /// </summary>
        public void SetData(params object[] args)
        {
            this.pathId = -1;
            var behaviourTypeToUse = GameEnums.BehaviourAITypes.Max;
            var floatProvided = -1f;

            for (var i = 0; i < args.Length; i++)
            {
                // A boxed enum does not match the int test, so behaviour types reach their own
                // branch.
                if (args[i] is int)
                {
                    this.pathId = (int)args[i];
                }
                else if (args[i] is GameEnums.BehaviourAITypes)
                {
                    behaviourTypeToUse = (GameEnums.BehaviourAITypes)args[i];
                }
                else if (args[i] is float natif && floatProvided == -1f)
                {
                    floatProvided = natif;
                }
                else if (args[i] is EntityController controller)
                {
                    this.target = controller.IGetTransform;
                }
            }

            // A missing float, or one equal to -1, falls back to a 0.5 s interval; with no enum
            // given, the Max behaviour's data is requested.
            if (floatProvided == -1)
            {
                floatProvided = 0.5f;
            }

            var data = EG_Singleton<DataDDBB>.GetInstance().GetAIBehaviour(behaviourTypeToUse.ToString());

            this.Init(data, floatProvided);


        }

        /// <summary>
        /// Clearing WasInitiated freezes Update and decision transitions; pathfinding is cancelled
        /// before it is stopped.
        /// </summary>
        public void Stop()
        {
            this.WasInitiated = false;
            if (this.pathfindComponent != null)
            {
                this.pathfindComponent.Cancel();
                this.pathfindComponent.Stop();
            }
        }

        /// <summary>
        /// Passes this as timer context so the callback can cast it back and enter the first state
        /// 0.25 s later.
        /// </summary>
        public void Start()
        {
            EG_Singleton<EG_Core>.GetInstance().StartTimer(0.25f, this, (cacheAction) =>
            {
                ((EntityBehaviour)cacheAction.Context).InitState();
            });
        }

        /// <summary>
        /// Clears WasInitiated during the switch so decision callbacks fired while entering the new
        /// state are ignored. If InitWithState returns early, the earlier flag is restored.
        /// </summary>
        public void StartWithState(string StateName)
        {
            var wasInitiated = this.WasInitiated;
            this.WasInitiated = false;
            this.InitWithState(StateName);
            if (!this.WasInitiated)
            {
                this.WasInitiated = wasInitiated;
            }
        }

        private void CleanAllStates()
        {
            EG_MessagesController<EG_MessageChangeAiState>.RemoveObserver((int)GameEnums.MessageTypes.ChangeAiState, this.OnChangeStateReceived);
            for (var i = this.states.Count - 1; i > -1; i--)
            {
                this.states[i].Destroy();
            }

            this.states.Clear();
            this.CurrentState = null;
            this.PreviousState = null;
        }

        /// <summary>
        /// The first state is also recorded as the previous state. WasInitiated becomes true even
        /// when there are no states, and Update then exits on the null CurrentState.
        /// </summary>
        private void InitState()
        {
            if (this.states.Count > 0)
            {
                this.CurrentState = this.states[0];
                this.PreviousState = this.states[0];
                this.CurrentState.EnterState();
            }

            this.WasInitiated = true;
        }

        /// <summary>
        /// Returns without change when there are no states, when the name is empty, or when the
        /// name matches the current state.
        /// </summary>
        private void InitWithState(string StateName)
        {
            if (this.states.Count <= 0)
            {
                return;
            }

            if (StateName.Equals(Constants.NakedStrings.Empty))
            {
                return;
            }

            if (this.CurrentState != null)
            {
                if (StateName.Equals(this.CurrentState.StateName))
                {
                    return;
                }

                this.PreviousState = this.CurrentState;
                this.CurrentState.ExitState();
            }

            // An unknown name logs an error and leaves CurrentState null, which makes Update skip
            // until another state is entered.
            this.CurrentState = this.GetState(StateName);
            if (this.CurrentState != null)
            {
                this.CurrentState.EnterState();
            }

            this.WasInitiated = true;
        }

        /// <summary>
        /// Messages are broadcast to all entities, so only those whose sender id matches this
        /// entity's id are applied.
        /// </summary>
        private void OnChangeStateReceived(EG_MessageChangeAiState message)
        {
            if (message.SenderId != this.GetEntity.IGetId)
            {
                return;
            }

            this.StartWithState(message.StateName);
        }

        /// <summary>
        /// Reads CurrentState.StateName, so it relies on a current state existing; that holds
        /// because only the current state's decisions invoke it.
        /// </summary>
        private void OnChangeStateCallback(string stateName)
        {
            if (!this.WasInitiated)
            {
                return;
            }

            if (stateName.Equals(Constants.NakedStrings.Empty))
            {
                return;
            }

            if (stateName.Equals(this.CurrentState.StateName))
            {
                return;
            }

            this.PreviousState = this.CurrentState;
            this.CurrentState.ExitState();

            this.CurrentState = this.GetState(stateName);
            if (this.CurrentState != null)
            {
                this.CurrentState.EnterState();
            }
        }

        /// <summary>
        /// Returns the first state with an exactly equal name, otherwise logs an error and returns
        /// null.
        /// </summary>
        private AiState GetState(string stateName)
        {
            for (var i = 0; i < this.states.Count; i++)
            {
                if (this.states[i].StateName.Equals(stateName))
                {
                    return this.states[i];
                }
            }
            Debug.LogError("You're trying to transition to state called " + stateName + " but it doesn't exist, check the names on the json file");
            return null;
        }

        /// <summary>
        /// Searches only the first state with a matching name, returning null if that state has no
        /// such decision or no state matches.
        /// </summary>
        public AiBaseDecision GetDecision(string stateName, string decisionName)
        {
            for (var i = 0; i < this.states.Count; i++)
            {
                if (this.states[i].StateName.Equals(stateName))
                {
                    return this.states[i].GetDecision(decisionName);
                }
            }
            return null;
        }

        /// <summary>
        /// Searches only the first state with a matching name, returning null if that state has no
        /// such action or no state matches.
        /// </summary>
        public AiBaseAction GetAction(string stateName, string actionName)
        {
            for (var i = 0; i < this.states.Count; i++)
            {
                if (this.states[i].StateName.Equals(stateName))
                {
                    return this.states[i].GetAction(actionName);
                }
            }
            return null;
        }
    }
}
