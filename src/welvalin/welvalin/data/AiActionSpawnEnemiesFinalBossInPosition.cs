/*
 * Spawns a wave of enemies for the final boss at a named spawn point as an AI state action. The
 * constructor reads the point name, enemy type (with the current difficulty appended), AI type,
 * count and delay from parameters, and subscribes to the close-doors message. On entering the
 * state it caches the spawn point, both gate visuals and the movement component, stops movement,
 * and, if the entity is alive, plays a sound, opens the gate matching the point name and schedules
 * one timer per enemy. The two STATIC points spawn directly; other points show a spawn FX at a
 * random nearby spot and spawn there 0.7 s later. A close-doors message closes the gate only after
 * a spawn has opened it.
 */
using System.Globalization;
using System.Collections.Generic;
using welvalin.welvalin.core;
using welvalin.welvalin.game;
using welvalin.welvalin.util;
using UnityEngine;

namespace welvalin.welvalin.data
{
    public class AiActionSpawnEnemiesFinalBossInPosition : AiBaseAction
    {
        private MovementBaseComponent movementBase;

        private uint timerSpawnDelayedId;
        /// <summary>
        /// Holds every per-enemy and post-FX timer id so exit and destroy can stop them all; the
        /// two single-id fields keep only the latest ones.
        /// </summary>
        private readonly List<uint> timerSpawnDelayedIds = new List<uint>();
        private uint timerSpawnAfterFXId;
        private Transform spawnerPointTR;

        private readonly float delayBetween;

        private ObjectVisualsBase objectVisualsBaseLeft;
        private ObjectVisualsBase objectVisualsBaseRight;

        /// <summary>
        /// Set by any spawn and cleared when the gates close, so a close-doors message arriving
        /// before any spawn does nothing.
        /// </summary>
        private bool doorsOpened;

        private readonly string pointName = string.Empty;
        private readonly string enemyType = string.Empty;
        private readonly GameEnums.BehaviourAITypes aiTypes = GameEnums.BehaviourAITypes.Max;
        private readonly int totalEnemies = 1;

        private EG_MessageSpawnEnemy messageSpawn = new EG_MessageSpawnEnemy();
        private EG_MessageFX messageSpawnFX = new EG_MessageFX();

        public AiActionSpawnEnemiesFinalBossInPosition() {}

        public AiActionSpawnEnemiesFinalBossInPosition(List<string> parameters) : base(parameters)
        {
            pointName = this.parameters["PointName"].ToString();
            // The difficulty is read once here, so changing the options later does not change this
            // action's enemy type.
            enemyType = this.parameters["EnemyType"].ToString() + EG_Singleton<DataDDBB>.GetInstance().GetDataOptions.Difficulty;
            // Enum.Parse is case-sensitive and throws for a name outside BehaviourAITypes.
            aiTypes = (GameEnums.BehaviourAITypes)System.Enum.Parse(typeof(GameEnums.BehaviourAITypes), this.parameters["AiType"].ToString());
            totalEnemies = int.Parse(this.parameters["TotalEnemies"].ToString());
            // The invariant culture makes "1.5" parse as 1.5 on any locale.
            delayBetween = float.Parse(this.parameters["DelayBetween"].ToString(), CultureInfo.InvariantCulture);

            // Registered for the whole lifetime of the instance and removed only in OnDestroy.
            EG_MessagesController<EG_MessageCloseDoorsBossSpawner>.AddObserver((int)GameEnums.MessageTypes.CloseDoorsSpawner, OnMessageCloseGates);
        }

        /// <summary>
        /// Execute is empty: all the work comes from OnEnterState and the timers.
        /// </summary>
        public override void Execute()
        {
        }

        public override void OnEnterState()
        {
            base.OnEnterState();

            this.doorsOpened = false;
            // Cleared on every entry so DoAction starts a new wave each time the state is entered.
            this.ActionInProgress = false;
            this.timerSpawnDelayedId = 0;
            this.timerSpawnAfterFXId = 0;

            if (spawnerPointTR == null)
            {
                // Each lookup throws when no active object has the name, and each runs only until
                // its field is set.
                spawnerPointTR = GameObject.Find(pointName).GetComponent<Transform>();
            }
            if (objectVisualsBaseLeft == null)
            {
                objectVisualsBaseLeft = GameObject.Find("MovableGridLeft").GetComponent<ObjectVisualsBase>();
            }
            if (objectVisualsBaseRight == null)
            {
                objectVisualsBaseRight = GameObject.Find("MovableGridRight").GetComponent<ObjectVisualsBase>();
            }

            if (this.movementBase == null)
            {
                int countComponents = aiState.EntityBehaviour.GetEntity.GetIComponents.Count;
                for (int a = 0; a < countComponents; a++)
                {
                    if (aiState.EntityBehaviour.GetEntity.GetIComponents[a] is MovementBaseComponent)
                    {
                        this.movementBase = aiState.EntityBehaviour.GetEntity.GetIComponents[a] as MovementBaseComponent;
                    }
                }
            }
            this.movementBase.IStop();
            DoAction();
        }

        public override void OnExitState()
        {
            for (int i = 0; i < this.timerSpawnDelayedIds.Count; i++)
            {
                EG_Singleton<EG_Core>.GetInstance().StopTimerWithID(this.timerSpawnDelayedIds[i]);
            }
            this.timerSpawnDelayedIds.Clear();
            EG_Singleton<EG_Core>.GetInstance().StopTimerWithID(this.timerSpawnDelayedId);
            EG_Singleton<EG_Core>.GetInstance().StopTimerWithID(this.timerSpawnAfterFXId);
            this.timerSpawnDelayedId = 0;
            this.timerSpawnAfterFXId = 0;
            base.OnExitState();
        }

        public override void OnDestroy()
        {
            EG_MessagesController<EG_MessageCloseDoorsBossSpawner>.RemoveObserver((int)GameEnums.MessageTypes.CloseDoorsSpawner, OnMessageCloseGates);
            this.movementBase = null;
            if (EG_Singleton<EG_Core>.GetInstance() != null)
            {
                for (int i = 0; i < this.timerSpawnDelayedIds.Count; i++)
                {
                    EG_Singleton<EG_Core>.GetInstance().StopTimerWithID(this.timerSpawnDelayedIds[i]);
                }
                this.timerSpawnDelayedIds.Clear();
                EG_Singleton<EG_Core>.GetInstance().StopTimerWithID(this.timerSpawnDelayedId);
                EG_Singleton<EG_Core>.GetInstance().StopTimerWithID(this.timerSpawnAfterFXId);
            }
            this.messageSpawn = null;
            this.messageSpawnFX = null;
            base.OnDestroy();
        }

        private void DoAction()
        {
            if (aiState.EntityBehaviour.GetEntity.IGetIsDead)
            {
                return;
            }
            if (ActionInProgress)
            {
                return;
            }
            // The sound plays once per wave, not once per enemy.
            EG_Singleton<EG_Core>.GetInstance().PlaySpawnEnemiesSound();
            SpawnEnemies();
        }

        private void SpawnEnemies()
        {
            this.ActionInProgress = true;

            // The gate is chosen by substring: a name containing both words opens both gates, and
            // a name containing neither opens none.
            if (pointName.Contains("Left"))
            {
                objectVisualsBaseLeft.Use(null);
            }
            if (pointName.Contains("Right"))
            {
                objectVisualsBaseRight.Use(null);
            }

            for (int i = 0; i < this.totalEnemies; i++)
            {
                // Enemy i spawns after delayBetween * i seconds, for example 0, 1.5 and 3 seconds
                // for three enemies with 1.5. Every timer id is kept, so exit stops all of
                // them.
                this.timerSpawnDelayedId = EG_Singleton<EG_Core>.GetInstance().StartTimerId(delayBetween * i, this,
                    cacheAction => {
                        var self = cacheAction.Context as AiActionSpawnEnemiesFinalBossInPosition;
                        // The spawn point's position is read when each timer fires, not when it is
                        // scheduled.
                        self.Spawn(spawnerPointTR.position);
                    }
                );
                this.timerSpawnDelayedIds.Add(this.timerSpawnDelayedId);
            }
        }

        private void Spawn(Vector3 position)
        {
            // An exact name match here spawns the enemy at once, with no FX and no random offset.
            if (this.pointName.Equals("STATICSpawnEnemyLeft")
            || this.pointName.Equals("STATICSpawnEnemyRight"))
            {
                // The enemy's direction points from the spawn spot to the target's current
                // position.
                Vector3 direction = aiState.EntityBehaviour.GetTarget.position - position;
                messageSpawn.SetData(0, enemyType, aiTypes, 0.1f, position, direction, -1, true, false);
                EG_MessagesController<EG_MessageSpawnEnemy>.Post((int)GameEnums.MessageTypes.SpawnEnemy, messageSpawn);
            }
            else
            {
                // Each enemy gets its own random spot, which the lambda below captures so the
                // delayed spawn uses that same spot.
                Vector3 sp = this.GetPosition(this.spawnerPointTR.position);
                // The FX is raised 1.8 units above the spawn spot.
                messageSpawnFX.SetData((int)GameEnums.MessageTypes.SpawnFX, new Vector3(sp.x, sp.y+1.8f, sp.z), null, 0);
                EG_MessagesController<EG_MessageFX>.Post((int)GameEnums.MessageTypes.SpawnFX, messageSpawnFX);
                this.timerSpawnAfterFXId = EG_Singleton<EG_Core>.GetInstance().StartTimerId(0.7f, this,
                    cacheAction => {
                        var self = cacheAction.Context as AiActionSpawnEnemiesFinalBossInPosition;
                        self.SpawnDelayed(sp);
                    }
                );
                // Added to the list so leaving the state also cancels a spawn still waiting on its
                // FX.
                this.timerSpawnDelayedIds.Add(this.timerSpawnAfterFXId);
            }
            this.doorsOpened = true;
        }

        private void SpawnDelayed(Vector3 position)
        {
            Vector3 direction= aiState.EntityBehaviour.GetTarget.position - position;
            messageSpawn.SetData(0, enemyType, aiTypes, 0.1f, position, direction, -1, true, false);
            EG_MessagesController<EG_MessageSpawnEnemy>.Post((int)GameEnums.MessageTypes.SpawnEnemy, messageSpawn);
        }

        private Vector3 GetPosition(Vector3 pivotPosition)
        {
            // Random.onUnitSphere gives a point on a sphere of radius 2.5; dropping y leaves a
            // flat offset of 0 to 2.5 units, e.g. (1.5, 2, 0) yields x+1.5 and z+0 at the pivot's
            // height.
            Vector3 pos = Random.onUnitSphere * 2.5f;
            return new Vector3(pos.x + pivotPosition.x, pivotPosition.y, pos.z + pivotPosition.z);
        }

        private void OnMessageCloseGates(EG_MessageCloseDoorsBossSpawner message)
        {
            if (!this.doorsOpened)
            {
                return;
            }

            // The gate is closed using the same substring rule that opened it.
            if (pointName.Contains("Left"))
            {
                objectVisualsBaseLeft.Finish(null);
            }
            if (pointName.Contains("Right"))
            {
                objectVisualsBaseRight.Finish(null);
            }
            this.doorsOpened = false;
        }
    }
}
