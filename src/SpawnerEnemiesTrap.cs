/*
 * Spawns an enemy group when any of its detectors reports an object inside it. It first turns all
 * detectors off and records that object's position. For each enemy it posts a spawn-effect message
 * at the exit point with the same index, then after delayToSpawnEnemies posts a spawn-enemy
 * message there. EG_Core timers can stagger enemies by delayBetween and re-arm the detectors after
 * timeToReactivate. The reactivated flag allows one wave until Reactivate or IOnRestart. Every
 * timer id is kept so restart and destroy can cancel pending spawns.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using welvalin;
using welvalin.welvalin.audio;
using welvalin.welvalin.core;
using welvalin.welvalin.data;
using welvalin.welvalin.game;
using welvalin.welvalin.util;


public class SpawnerEnemiesTrap : MonoBehaviour, IRestart
{
    //---------------------------------------------------    
    // Inspector Variables
    //---------------------------------------------------    

    [Tooltip("A number between 1-6 MAXIMUM")]
    [SerializeField]
    [Header("Enemies To Spawn")]
    private EnemyGroup enemyGroup;

    /// <summary>
    /// Compared exactly against -1; any other value, including 0, schedules a reactivation.
    /// </summary>
    [Tooltip("Put -1 to not reactivate this point again")]
    [SerializeField]
    private float timeToReactivate = -1f;
    /// <summary>
    /// Indexed by enemy number, so it needs at least totalEnemies entries.
    /// </summary>
    [SerializeField]
    private Transform[] exitPoints;
    [SerializeField]
    private DetectionComponentGO[] detection;

    [SerializeField]
    private bool hiddenByDefault;

    [SerializeField]
    private bool silentSpawn;
    [SerializeField]
    private bool enabledOnSpawn = true;
    [SerializeField]
    private bool doNotRotateToTarget = true;
    [SerializeField]
    private float delayToSpawnEnemies = 0.75f;

    //---------------------------------------------------    
    // Attributes
    //---------------------------------------------------    
    private uint timerReactivateId = 0;
    private uint timerSpawnDelayed = 0;
    private uint timerSpawnDelayedFX = 0;
    /// <summary>
    /// Holds every spawn and effect timer id. The single timer fields only keep the latest one, so
    /// this list is what lets StopTimer cancel them all.
    /// </summary>
    private List<uint> timerSpawnDelayedIds = new List<uint>();
    /// <summary>
    /// Both messages are reused: each post rewrites and sends the same instance.
    /// </summary>
    private EG_MessageSpawnEnemy messageSpawn = new EG_MessageSpawnEnemy();
    private EG_MessageFX messageSpawnFX = new EG_MessageFX();
    /// <summary>
    /// True while a wave may start. SpawnEnemies clears it; Reactivate and IOnRestart set it again.
    /// </summary>
    private bool reactivated;
    private Vector3 targetPos = Vector3.zero;
 

    //---------------------------------------------------    
    // PUBLIC METHODS

    private void Start()
    {
        reactivated = true;

        // Deactivating does not stop this call, so the detectors below are still set up for a
        // hidden spawner.
        if (hiddenByDefault) gameObject.SetActive(false);

        for (int i = 0; i < detection.Length; i++)
        {
            detection[i].ISetData(0u);
            detection[i].OnEvntTriggerStay = TriggerStay;
            detection[i].EnableCollider();
        }

        // Init records the starting AI type for ResetBehaviour and appends the difficulty to
        // enemyType. It must run once per group, because each call appends again.
        enemyGroup.Init();
    }

    private void OnDestroy()
    {
        if (detection != null)
        {
            for (int i = 0; i < detection.Length; i++)
            {
                if (detection[i] != null)
                {
                    detection[i].DisableCollider();
                    detection[i].OnEvntTriggerStay = null;
                }
            }
        }

        // Pending timers are only stopped when an EG_Core instance exists.
        if (EG_Core.GetInstance() != null)
        {
            EG_Core.GetInstance().StopTimerWithID(timerReactivateId);
            EG_Core.GetInstance().StopTimerWithID(timerSpawnDelayed);
            EG_Core.GetInstance().StopTimerWithID(timerSpawnDelayedFX);
            for (int i = 0; i < timerSpawnDelayedIds.Count; i++) EG_Core.GetInstance().StopTimerWithID(timerSpawnDelayedIds[i]);
        }
        timerSpawnDelayedIds.Clear();

        // IDestroy reuses this same teardown, which leaves these references null.
        detection = null;
        exitPoints = null;
        enemyGroup = null;
        messageSpawn = null;
        messageSpawnFX = null;
    }

    /// <summary>
    /// Start calls Init on whatever group is set then, so a group assigned after Start is never
    /// initialized.
    /// </summary>
    public void InitSpawnerFromConfig(EnemyGroup group)
    {
        enemyGroup = group;
    }

    public void IOnRestart()
    {
        StopTimer();

        // Puts back the AI type captured by EnemyGroup.Init.
        enemyGroup.ResetBehaviour();

        for (int i = 0; i < detection.Length; i++)
        {
            detection[i].EnableCollider();
            detection[i].OnEvntTriggerStay = TriggerStay;
        }

        reactivated = true;
    }

    public void IDestroy()
    {
        OnDestroy();
    }

    public int GetTotalEnemies()
    {
        return enemyGroup.totalEnemies;
    }


    public string GetEnemyType()
    {
        return enemyGroup.enemyType;
    }

    //---------------------------------------------------    
    // PRIVATE METHODS
    void TriggerStay(Transform aTransform)
    {
        // All detectors go off so the staying object does not keep retriggering. The reactivated
        // check in SpawnEnemies also blocks a second wave.
        for (int i = 0; i < detection.Length; i++) detection[i].DisableCollider();

        targetPos = aTransform.position;

        SpawnEnemies();
    }

    private void SpawnEnemies()
    {
        if (!reactivated) return;

        reactivated = false;

        for (int i = 0; i < enemyGroup.totalEnemies; i++)
        {
            // A delay of 0 spawns every enemy right away. For example, 0.5 with 3 enemies starts
            // timers at 0, 0.5 and 1.0.
            if(enemyGroup.delayBetween != 0f)
            {
                // A for-loop variable is shared across iterations, so a lambda capturing i would
                // see its final value. This copy gives each timer its own index.
                int position = i;

                timerSpawnDelayed = EG_Core.GetInstance().StartTimerId(enemyGroup.delayBetween * i, this, (cacheAction) =>
                {
                    (cacheAction.Context as SpawnerEnemiesTrap).Spawn(position);
                });
                timerSpawnDelayedIds.Add(timerSpawnDelayed);
            }
            else
            {
                Spawn(i);
            }

        }

        // The reactivation timer starts when the wave is triggered, not after the last enemy has
        // appeared.
        if(timeToReactivate != -1f) {
            timerReactivateId = EG_Core.GetInstance().StartTimerId(timeToReactivate, this, (cacheAction) => {
                (cacheAction.Context as SpawnerEnemiesTrap).Reactivate();
            });
        }
    }

    /// <summary>
    /// positionId is the enemy's index in the wave.
    /// </summary>
    private void Spawn(int positionId)
    {
        Vector3 pos = exitPoints[positionId].position;

        if (silentSpawn)
        {
            // Both branches post under the SpawnFX message id; only the type stored in the message
            // differs. The effect is placed 1.8 units above the exit point.
            messageSpawnFX.SetData((int)GameEnums.MessageTypes.SpawnFXSilent, new Vector3(pos.x, pos.y + 1.8f, pos.z));
            EG_MessagesController<EG_MessageFX>.Post((uint)GameEnums.MessageTypes.SpawnFX, messageSpawnFX);
        }
        else
        {
            messageSpawnFX.SetData((int)GameEnums.MessageTypes.SpawnFX, new Vector3(pos.x, pos.y + 1.8f, pos.z));
            EG_MessagesController<EG_MessageFX>.Post((uint)GameEnums.MessageTypes.SpawnFX, messageSpawnFX);
        }

        timerSpawnDelayedFX = EG_Core.GetInstance().StartTimerId(delayToSpawnEnemies, this, (cacheAction) =>
        {
            (cacheAction.Context as SpawnerEnemiesTrap).SpawnDelayed(pos);
        });
        timerSpawnDelayedIds.Add(timerSpawnDelayedFX);
    }

    private void SpawnDelayed(Vector3 pos)
    {
        // When rotation is allowed, this is the vector from the exit point to the recorded target.
        // For example, a spawn at (0,0,0) and a target at (3,0,4) give (3,0,4). Otherwise it is
        // the zero vector.
        var angle = !doNotRotateToTarget? (targetPos - pos) : Vector3.zero;

        messageSpawn.SetData(0u,
                                enemyGroup.enemyType,
                                enemyGroup.aiTypes,
                                enemyGroup.reactionTime,
                                pos,
                                angle,
                                -1,
                                enabledOnSpawn);
        EG_MessagesController<EG_MessageSpawnEnemy>.Post((uint)GameEnums.MessageTypes.SpawnEnemy, messageSpawn);//Messages.MESSAGE_SPAWN_ENEMY
    }

    /// <summary>
    /// Re-arms any detectors still present and lets the next trigger start a new wave.
    /// </summary>
    private void Reactivate()
    {
        reactivated = true;

        for (int i = 0; i < detection.Length; i++)
        {

            if (detection[i] != null)
            {
                detection[i].EnableCollider();
            }

        }
    }

    /// <summary>
    /// Cancels every pending timer and zeroes the ids so later stops do not reuse stale ones.
    /// </summary>
    private void StopTimer()
    {
        EG_Core.GetInstance().StopTimerWithID(timerReactivateId);
        EG_Core.GetInstance().StopTimerWithID(timerSpawnDelayed);
        EG_Core.GetInstance().StopTimerWithID(timerSpawnDelayedFX);
        for (int i = 0; i < timerSpawnDelayedIds.Count; i++) EG_Core.GetInstance().StopTimerWithID(timerSpawnDelayedIds[i]);
        timerSpawnDelayedIds.Clear();
        timerReactivateId = 0;
        timerSpawnDelayed = 0;
        timerSpawnDelayedFX = 0;
    }


    [Serializable]
    public class EnemyGroup
    {
        public GameEnums.BehaviourAITypes aiTypes = GameEnums.BehaviourAITypes.Max;
        public string enemyType;
        [Range(1, 10)]
        public int totalEnemies = 5;
        public float reactionTime = 1f;
        public float delayBetween;
        /// <summary>
        /// Private, so Unity does not save it. It only holds what Init copied from aiTypes.
        /// </summary>
        private GameEnums.BehaviourAITypes initialAI = GameEnums.BehaviourAITypes.Max;

        public void ResetBehaviour()
        {
            aiTypes = initialAI;
        }

        public void Init()
        {
            initialAI = aiTypes;
            // Every later spawn message and GetEnemyType use this difficulty-suffixed name.
            enemyType += EG_Singleton<DataDDBB>.GetInstance().GetDataOptions.Difficulty;
        }
    }

}
