/*
 * Runs an AI action that spawns enemy waves at a named scene point during a boss fight.
 * OnEnterState must run first, because it finds the spawn point and both gate visuals by name.
 * After that, each Execute, while the entity is alive and no wave is running, plays a sound, opens
 * the gate on the point's side and starts one timer per enemy plus one timer that later clears
 * ActionInProgress. Points other than the two STATIC ones show a spawn effect first and spawn 0.7
 * seconds later. Gates close on a CloseDoorsSpawner message once a spawn has happened.
 */
namespace welvalin.welvalin.data
{
    using UnityEngine;
    using global::welvalin.welvalin.util;
    using System.Collections.Generic;
    using System.Globalization;
	using System;
	using global::welvalin.welvalin.core;
	
	public class AiActionSpawnEnemiesFinalBossInPositionWithTimer : AiBaseAction
    {
        #region v RIVALS
        private uint timerSpawnDelayedId = 0;
        private uint timerSpawnAfterFXId = 0;
        private uint timerNextSpawnId = 0;
        /// <summary>
        /// Every timer id this action starts is added here and cleared only in OnDestroy, which
        /// stops each one still pending.
        /// </summary>
        private readonly List<uint> timerSpawnDelayedIds = new List<uint>();
        private readonly List<uint> timerSpawnAfterFXIds = new List<uint>();
        #endregion ^ RIVALS

        #region v RIVALS VARS

        private readonly string pointName = string.Empty;
        private Transform spawnerPointTR;
        private readonly string enemyType = string.Empty;
        private readonly GameEnums.BehaviourAITypes aiTypes = GameEnums.BehaviourAITypes.Max;
        private readonly int totalEnemies = 1;
        private readonly float delayBetween;
        private readonly float timeNextSpawn;

        /// <summary>
        /// One message instance of each kind is reused, and SetData overwrites it before every
        /// Post.
        /// </summary>
        private EG_MessageSpawnEnemy messageSpawn = new EG_MessageSpawnEnemy();
        private EG_MessageFX messageSpawnFX = new EG_MessageFX();

        private ObjectVisualsBase objectVisualsBaseLeft;
        private ObjectVisualsBase objectVisualsBaseRight;
        /// <summary>
        /// Set by Spawn and cleared when the gates close, so a close message that arrives before
        /// any spawn is ignored.
        /// </summary>
        private bool doorsOpened;

        #endregion ^ RIVALS VARS
        /// <summary>
        /// Just so that the AiFactory can create an instance of this action
        /// </summary>
        public AiActionSpawnEnemiesFinalBossInPositionWithTimer()
        { }
        public AiActionSpawnEnemiesFinalBossInPositionWithTimer(List<string> parameters)
            :base(parameters)
        {
            // Each key must exist or the indexer throws. Floats use the invariant culture, so a
            // value such as 0.5 parses the same under any locale.
            pointName = this.parameters["PointName"].ToString();
            // The current difficulty option is appended to the configured type name, so one
            // configured type spawns a different type name per difficulty.
            enemyType = this.parameters["EnemyType"].ToString() + EG_Singleton<DataDDBB>.GetInstance().GetDataOptions.Difficulty;
            aiTypes = (GameEnums.BehaviourAITypes)Enum.Parse(typeof(GameEnums.BehaviourAITypes), this.parameters["AiType"].ToString());
            totalEnemies = int.Parse(this.parameters["TotalEnemies"].ToString());
            delayBetween = float.Parse(this.parameters["DelayBetween"].ToString(), CultureInfo.InvariantCulture);
            timeNextSpawn = float.Parse(this.parameters["TimeForNextWave"].ToString(), CultureInfo.InvariantCulture);

            // The observer is added at construction rather than on state entry, so gates can close
            // while this action is not active. OnDestroy removes it.
            EG_MessagesController<EG_MessageCloseDoorsBossSpawner>.AddObserver((int)GameEnums.MessageTypes.CloseDoorsSpawner, OnMessageCloseGates);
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
            base.OnEnterState();

            //v RIVALS EX
            timerSpawnDelayedId = 0;
            timerSpawnAfterFXId = 0;

            // Lookups run once and are cached across entries. GameObject.Find returns null when no
            // object has that exact name, so these objects must exist.
            if (spawnerPointTR == null)
            {
                spawnerPointTR = GameObject.Find(pointName).GetComponent<Transform>();
            }
            if(objectVisualsBaseLeft == null)
            {
                objectVisualsBaseLeft = GameObject.Find("MovableGridLeft").GetComponent<ObjectVisualsBase>();
            }
            if(objectVisualsBaseRight == null)
            {
                objectVisualsBaseRight = GameObject.Find("MovableGridRight").GetComponent<ObjectVisualsBase>();
            }
        }
        public override void OnDestroy()
        {
            EG_MessagesController<EG_MessageCloseDoorsBossSpawner>.RemoveObserver((int)GameEnums.MessageTypes.CloseDoorsSpawner, OnMessageCloseGates);

            if (EG_Singleton<EG_Core>.GetInstance() != null)
            {
                //v RIVALS EX
                EG_Singleton<EG_Core>.GetInstance().StopTimerWithID(timerSpawnDelayedId);
                EG_Singleton<EG_Core>.GetInstance().StopTimerWithID(timerSpawnAfterFXId);
                foreach (uint id in timerSpawnDelayedIds)
                {
                    EG_Singleton<EG_Core>.GetInstance().StopTimerWithID(id);
                }
                foreach (uint id in timerSpawnAfterFXIds)
                {
                    EG_Singleton<EG_Core>.GetInstance().StopTimerWithID(id);
                }
                timerSpawnDelayedIds.Clear();
                timerSpawnAfterFXIds.Clear();
                EG_Singleton<EG_Core>.GetInstance().StopTimerWithID(timerNextSpawnId);
            }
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
            // ActionInProgress stays true from SpawnEnemies until the wave-interval timer fires,
            // so Execute calls in between do nothing.
            if (ActionInProgress)
            {
                return;
            }

            if (enemyType.Equals("MineForBoss"))
            {
                EG_Singleton<EG_Core>.GetInstance().PlaySound("enemy01_intruder_002", 0.6f);
            }
            else
            {
                EG_Singleton<EG_Core>.GetInstance().PlaySpawnEnemiesSound();
            }
            
            SpawnEnemies();
        }

        #region v MISC
        private void SpawnEnemies()
        {
            ActionInProgress = true;

            // The gate is chosen by substring, so a name containing both Left and Right opens both
            // gates, and a name with neither opens none.
            if(pointName.Contains("Left"))
            {
                objectVisualsBaseLeft.Use();
            }
            if(pointName.Contains("Right"))
            {
                objectVisualsBaseRight.Use();
            }
            
            for (int i = 0; i < totalEnemies; i++)
            {
                // Timer i fires after delayBetween * i seconds, so three enemies with a delay of
                // 0.5 spawn at 0, 0.5 and 1.0 seconds. The spawn point position is read when each
                // timer fires.
                timerSpawnDelayedId = EG_Singleton<EG_Core>.GetInstance().StartTimerId(delayBetween * i, this, cacheAction => (cacheAction.Context as AiActionSpawnEnemiesFinalBossInPositionWithTimer).Spawn(spawnerPointTR.position));
                timerSpawnDelayedIds.Add(timerSpawnDelayedId);
            }
            // This timer starts with the spawns and does not wait for them. If timeNextSpawn is
            // shorter than delayBetween * (totalEnemies - 1), the next wave can start while this
            // one is still spawning.
            timerNextSpawnId = EG_Singleton<EG_Core>.GetInstance().StartTimerId(timeNextSpawn, this, cacheAction => (cacheAction.Context as AiActionSpawnEnemiesFinalBossInPositionWithTimer).OnTimerNextSpawnDone());
        }
        /// <summary>
        /// Comes the message for spawning an enemy
        /// </summary>
        private void Spawn(Vector3 position)
        {
            // Only these two exact point names spawn at once, facing the current target. Every
            // other point uses a random spot near the point, with an effect first.
            if(pointName.Equals("STATICSpawnEnemyLeft") || pointName.Equals("STATICSpawnEnemyRight"))
            {
                Vector3 direction = aiState.EntityBehaviour.GetTarget.position - position;

                messageSpawn.SetData(0, enemyType, aiTypes, 0.1f, position, direction);
                EG_MessagesController<EG_MessageSpawnEnemy>.Post((int)GameEnums.MessageTypes.SpawnEnemy, messageSpawn);
            }
            else
            {
                Vector3 toPosition = GetPosition(spawnerPointTR.position);

                // The effect sits 1.8 units above the chosen spot. The captured toPosition makes
                // the enemy appear at that same spot 0.7 seconds later.
                messageSpawnFX.SetData((int)GameEnums.MessageTypes.SpawnFX, new Vector3(toPosition.x, toPosition.y + 1.8f, toPosition.z));
                EG_MessagesController<EG_MessageFX>.Post((int)GameEnums.MessageTypes.SpawnFX, messageSpawnFX);

                timerSpawnAfterFXId = EG_Singleton<EG_Core>.GetInstance().StartTimerId(0.7f, this, cacheAction => (cacheAction.Context as AiActionSpawnEnemiesFinalBossInPositionWithTimer).SpawnDelayed(toPosition));
                timerSpawnAfterFXIds.Add(timerSpawnAfterFXId);
            }
            doorsOpened = true;
        }
        private void SpawnDelayed(Vector3 idKey)
        {
            Vector3 direction = aiState.EntityBehaviour.GetTarget.position - idKey;

            messageSpawn.SetData(0, enemyType, aiTypes, 0.1f, idKey, direction);
            EG_MessagesController<EG_MessageSpawnEnemy>.Post((int)GameEnums.MessageTypes.SpawnEnemy, messageSpawn);
        }
        private Vector3 GetPosition(Vector3 pivotPosition)
        {
            // Only x and z of a random point on a sphere of radius 2.5 are used, and y comes from
            // the pivot, so the horizontal offset is between 0 and 2.5. For example, sphere point
            // (0.6, 0.8, 0) gives an offset of 1.5 along x.
            Vector3 randomPosition = UnityEngine.Random.onUnitSphere * 2.5f;
            Vector3 srcPos = new Vector3(randomPosition.x + pivotPosition.x, pivotPosition.y, randomPosition.z + pivotPosition.z);

            return srcPos;
        }
        #endregion ^ MISC
        #region v MESSAGES
        private void OnTimerNextSpawnDone()
        {
            ActionInProgress = false;
        }
        /// <summary>
        /// Finishes the gate visual on the spawn point's side, using the same substring test as
        /// SpawnEnemies, then clears doorsOpened so repeated close messages do nothing until the
        /// next spawn.
        /// </summary>
        private void OnMessageCloseGates(EG_MessageCloseDoorsBossSpawner message)
        {
            if(!doorsOpened)
            {
                return;
            }
            if (pointName.Contains("Left"))
            {
                objectVisualsBaseLeft.Finish();
            }
            if (pointName.Contains("Right"))
            {
                objectVisualsBaseRight.Finish();
            }
            doorsOpened = false;
        }

        #endregion ^ MESSAGES
    }
}
