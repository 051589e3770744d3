/*
 * Runs an AI action that halts its entity and spawns a wave of enemies at random spots around a
 * point one unit ahead of it. Once every planned enemy has spawned or been skipped, it posts a
 * change to the LogicAfterSpawnEnemies state. OnEnterState sets the wave size from the entity's
 * health, and Execute starts at most one wave per entry. Each enemy gets up to 20 tries at a spot
 * GetPosition accepts, then a delayed timer calls Spawn, which posts the effect and spawn messages
 * and counts the enemy. Timer ids are kept so OnExitState and OnDestroy can stop pending spawns.
 */
namespace welvalin.welvalin.data
{
    using UnityEngine;
    using global::welvalin.welvalin.util;
    using System.Collections.Generic;
    using System.Globalization;
    using System;
    using UnityEngine.AI;
    using global::welvalin.welvalin.game;
    using global::welvalin.welvalin;
    using global::welvalin.welvalin.core;

    public class AiActionSpawnEnemiesSpiderTank : AiBaseAction
    {
        #region v TIMERS

        private uint timerAttackId = 0;
        private uint timerSpawnDelayed = 0;
        /// <summary>
        /// Holds the id of every pending spawn timer of the current wave. It is cleared on exit and
        /// on destroy.
        /// </summary>
        private List<uint> timersSpawnDelayed = new List<uint>();

        #endregion ^ TIMERS
        #region v REFERENCES

        private EG_MessageChangeAiState messageChangeAiState = new EG_MessageChangeAiState();
        private EG_MessageSpawnEnemy messageSpawn = new EG_MessageSpawnEnemy();
        private EG_MessageFX messageSpawnFX = new EG_MessageFX();
        private MovementBaseComponent movementBase;
        private HealthComponent healthComponent;

        #endregion ^ REFERENCES
        #region v LOGIC/DATA
        private readonly float spawnRadius;
        private LayerMask layermaskForCollisions;
        private RaycastHit[] hitTargetResultsForPosition = new RaycastHit[20];
        private NavMeshHit hitNavMesh;

        private GameEnums.BehaviourAITypes aiTypes = GameEnums.BehaviourAITypes.Max;
        /// <summary>
        /// Starts at the TotalEnemies parameter and is changed only by OnEnterState's health
        /// thresholds. It is never reset to the parameter.
        /// </summary>
        private int totalEnemies = 1;
        /// <summary>
        /// Counts both spawned and skipped enemies. Reaching totalEnemies ends the wave and resets
        /// the count to 0.
        /// </summary>
        private int totalSpawned = 0;
        private string enemyType = string.Empty;
        private readonly float delayBetween;
        #endregion ^ LOGIC/DATA

        /// <summary>
        /// Just so that the AiFactory can create an instance of this action
        /// </summary>
        public AiActionSpawnEnemiesSpiderTank()
        { }
        public AiActionSpawnEnemiesSpiderTank(List<string> parameters)
            :base(parameters)
        {
            spawnRadius = float.Parse(this.parameters["SpawnRadius"].ToString(), CultureInfo.InvariantCulture);
            // A spawn spot is rejected when the downward sphere cast hits anything on this enemy
            // layer.
            layermaskForCollisions = EG_Singleton<InspectorStorage>.GetInstance().GetLayer(Constants.NakedStrings.EnemyLayer);
            enemyType = this.parameters["EnemyType"].ToString() + EG_Singleton<DataDDBB>.GetInstance().GetDataOptions.Difficulty;
            aiTypes = (GameEnums.BehaviourAITypes)Enum.Parse(typeof(GameEnums.BehaviourAITypes), this.parameters["AiType"].ToString());
            totalEnemies = int.Parse(this.parameters["TotalEnemies"].ToString());
            delayBetween = float.Parse(this.parameters["DelayBetween"].ToString(), CultureInfo.InvariantCulture);
        }
        public override void Execute()
        {
            if (aiState.EntityBehaviour.GetEntity.IGetIsDead)
            {
                return;
            }
            DoAction();
        }
        public override void OnEnterState()
        {
            float healthPercent;

            base.OnEnterState();

            // Cleared on each entry so the wave can run again; the spawned count resets after a
            // full wave or on exit.
            ActionInProgress = false;

            // Components are looked up only while movementBase is unset. If several match, the
            // last one of each type in the list wins.
            if (movementBase == null)
            {
                for (int i = 0; i < aiState.EntityBehaviour.GetEntity.GetIComponents.Count; i++)
                {
                    if (aiState.EntityBehaviour.GetEntity.GetIComponents[i] is MovementBaseComponent)
                    {
                        movementBase = aiState.EntityBehaviour.GetEntity.GetIComponents[i] as MovementBaseComponent;
                    }
                    if (aiState.EntityBehaviour.GetEntity.GetIComponents[i] is HealthComponent)
                    {
                        healthComponent = aiState.EntityBehaviour.GetEntity.GetIComponents[i] as HealthComponent;
                    }
                }
            }
            // Wave size comes from the mapped health value: below 0.3 gives 4, below 0.5 gives 3
            // and below 0.7 gives 2. At 0.7 or above, totalEnemies keeps its current value. For
            // example, 0.45 gives 3.
            healthPercent = Helpers.Map01(healthComponent.GetHealth, 0, healthComponent.GetInitialHealth);
            if(healthPercent < 0.3f)
            {
                totalEnemies = 4;
            }
            else if (healthPercent < 0.5f)
            {
                totalEnemies = 3;
            }
            else if (healthPercent < 0.7f)
            {
                totalEnemies = 2;
            }
            movementBase.IStop();
        }
        /// <summary>
        /// Stops pending spawn timers and resets the count so an interrupted wave starts from zero
        /// on the next entry. ActionInProgress is reset on entry instead.
        /// </summary>
        public override void OnExitState()
        {
            EG_Singleton<EG_Core>.GetInstance().StopTimerWithID(timerAttackId);
            EG_Singleton<EG_Core>.GetInstance().StopTimerWithID(timerSpawnDelayed);
            for (int i = 0; i < timersSpawnDelayed.Count; i++)
            {
                EG_Singleton<EG_Core>.GetInstance().StopTimerWithID(timersSpawnDelayed[i]);
            }
            timersSpawnDelayed.Clear();
            totalSpawned = 0;
            timerSpawnDelayed = 0;
            timerAttackId = 0;
            base.OnExitState();
        }
        public override void OnDestroy()
        {
            movementBase = null;

            if (EG_Singleton<EG_Core>.GetInstance() != null)
            {
                EG_Singleton<EG_Core>.GetInstance().StopTimerWithID(timerAttackId);
                EG_Singleton<EG_Core>.GetInstance().StopTimerWithID(timerSpawnDelayed);
                for (int i = 0; i < timersSpawnDelayed.Count; i++)
                {
                    EG_Singleton<EG_Core>.GetInstance().StopTimerWithID(timersSpawnDelayed[i]);
                }
            }
            timersSpawnDelayed.Clear();
            messageSpawn = null;
            messageSpawnFX = null;

            base.OnDestroy();
        }
        private void DoAction()
        {
            if (aiState.EntityBehaviour.GetEntity.IGetIsDead)
            {
                return;
            }
            // ActionInProgress is set by SpawnEnemies and cleared only by OnEnterState, so each
            // entry runs at most one wave.
            if (ActionInProgress)
            {
                return;
            }

            EG_Singleton<EG_Core>.GetInstance().PlaySpawnEnemiesSound();

            SpawnEnemies();
        }
        private void EndAction()
        {
            // The reused message carries this entity's id and the name of the state to switch to.
            messageChangeAiState.SetData(aiState.EntityBehaviour.GetEntity.IGetId, "LogicAfterSpawnEnemies");
            EG_MessagesController<EG_MessageChangeAiState>.Post((int)GameEnums.MessageTypes.ChangeAiState, messageChangeAiState);
        }
        private void SpawnEnemies()
        {
            ActionInProgress = true;

            for (int i = 0; i < totalEnemies; i++)
            {
                Vector3 posSpawn = GetPosition();

                // Stays true only when all 20 tries were rejected, in which case this enemy is
                // skipped.
                bool defaultPositionWasAssigned = true;
                // Tries up to 20 candidates. GetPosition returns Vector3.zero for a rejected one.
                for (int j = 0; j < 20; j++)
                {
                    posSpawn = GetPosition();
                    if(posSpawn != Vector3.zero)
                    {
                        defaultPositionWasAssigned = false;
                        break;
                    }
                }
                // posSpawn is declared inside the loop body, so each lambda captures its own spot.
                // Enemy i spawns after delayBetween * i seconds, for example 0, 0.8 and 1.6 with a
                // delay of 0.8.
                if (!defaultPositionWasAssigned)
                {
                    // A skipped enemy is counted as spawned so the wave can still end.
                    timerSpawnDelayed = EG_Singleton<EG_Core>.GetInstance().StartTimerId(delayBetween * i, this, cacheAction => (cacheAction.Context as AiActionSpawnEnemiesSpiderTank).Spawn(posSpawn));
                    timersSpawnDelayed.Add(timerSpawnDelayed);
                }
                else
                {
                    totalSpawned++;
                }
            }
            // Covers the case where every enemy was skipped and no Spawn will run; otherwise the
            // last Spawn ends the wave. With 3 enemies and 1 skipped, the count is 1 here, and two
            // Spawn calls bring it to 3.
            if (totalSpawned >= totalEnemies)
            {
                totalSpawned = 0;
                EndAction();
            }
        }
        private Vector3 GetPosition()
        {
            // Assigning onUnitSphere to a Vector2 keeps its x and y, so the horizontal offset from
            // the entity's position plus its forward vector is at most spawnRadius. The candidate
            // is tested at height 80.
            Vector2 randomPosition = UnityEngine.Random.onUnitSphere * spawnRadius;
            Vector3 posForSpawn = new Vector3(
                randomPosition.x + (aiState.EntityBehaviour.GetEntity.IGetTransform.position.x + aiState.EntityBehaviour.GetEntity.IGetTransform.forward.x),
                80, 
                randomPosition.y + (aiState.EntityBehaviour.GetEntity.IGetTransform.position.z + aiState.EntityBehaviour.GetEntity.IGetTransform.forward.z)
                );
            // A candidate is rejected when the navigation mesh lies within 3 units of the point at
            // height 80.
            if (NavMesh.SamplePosition(posForSpawn, out hitNavMesh, 3, NavMesh.AllAreas))
            {
                return Vector3.zero;
            }

            // A candidate is also rejected when a sphere of radius 2.5, cast 105 units straight
            // down, hits the enemy layer. An accepted spot is then moved to the entity's own
            // height.
            if (Physics.SphereCastNonAlloc(posForSpawn, 2.5f, -Vector3.up, hitTargetResultsForPosition, 105, layermaskForCollisions) != 0)
            {
                return Vector3.zero;
            }

            posForSpawn.y = aiState.EntityBehaviour.GetEntity.IGetTransform.position.y;
            return posForSpawn;
        }
        private void Spawn(Vector3 position)
        {
            totalSpawned++;
            // The effect is placed 1.8 units above the spot, and the enemy faces the entity's
            // current target.
            messageSpawnFX.SetData((int)GameEnums.MessageTypes.SpawnFX, new Vector3(position.x, position.y + 1.8f, position.z));
            EG_MessagesController<EG_MessageFX>.Post((int)GameEnums.MessageTypes.SpawnFX, messageSpawnFX);

            Vector3 direction = aiState.EntityBehaviour.GetTarget.position - position;
            messageSpawn.SetData(0, enemyType, aiTypes, 0.1f, position, direction);
            EG_MessagesController<EG_MessageSpawnEnemy>.Post((int)GameEnums.MessageTypes.SpawnEnemy, messageSpawn);

            if (totalSpawned >= totalEnemies)
            {
                totalSpawned = 0;
                EndAction();
            }
        }
    }
}
