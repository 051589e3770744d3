/*
 * Spawns a fixed group of enemies at exit points when something stays inside any of its detection
 * triggers. Start wires each detector to TriggerStay; the trigger disables all detectors, records
 * the intruder's position as the enemies' facing target and calls SpawnEnemies. SpawnEnemies
 * spawns one enemy per exit point, at once or on staggered timers, optionally with an effect
 * first. The reactivated flag blocks a second wave until the reactivation timer re-enables the
 * detectors. IOnRestart cancels timers and re-arms everything.
 */
using welvalin;
using welvalin.welvalin;
using welvalin.welvalin.core;
using welvalin.welvalin.data;
using welvalin.welvalin.game;
using welvalin.welvalin.util;
using UnityEngine;
using System.Collections.Generic;
using static Constants;

public class SpawnerEnemies : MonoBehaviour, IRestart
{
    #region Variables
    [Header("Enemies To Spawn")]
    [Tooltip("A number between 1-6 MAXIMUM")]
    [SerializeField]
    private EnemyGroup enemyGroup;

    /// <summary>
    /// Seconds after a wave starts before detection re-arms; exactly -1 leaves the spawner spent
    /// until IOnRestart.
    /// </summary>
    [Tooltip("Put -1 to not reactivate this point again")]
    [SerializeField]
    private float timeToReactivate = -1;

    /// <summary>
    /// Spawn indexes this by enemy number, so it needs at least enemyGroup.totalEnemies entries.
    /// </summary>
    [SerializeField]
    private Transform[] exitPoints;

    [SerializeField]
    private DetectionComponentGO[] detection;

    [Tooltip("Make sure the entities doesn't spawn just in the player's face")]
    [SerializeField]
    private bool spawnEntitiesOnView;

    [SerializeField]
    private bool hiddenByDefault;

    [SerializeField]
    private bool spawnWithFX;

    [SerializeField]
    private bool enabledOnSpawn = true;
    /// <summary>
    /// Wait between the spawn effect and the enemy when spawnWithFX is set.
    /// </summary>
    [SerializeField]
    private float delayToSpawnEnemies = 0.75f;

    private EG_MessageSpawnEnemy messageSpawn = new EG_MessageSpawnEnemy();
    private EG_MessageFX messageSpawnFX = new EG_MessageFX();

    private GameplayController gameplayController;

    private uint timerReactivateId;
    /// <summary>
    /// Latest delayed-spawn timer id; every pending spawn timer id is also kept in pendingSpawnTimers
    /// so StopTimer cancels all scheduled enemies.
    /// </summary>
    private uint timerSpawnDelayed;
    private uint timerSpawnDelayedFX;
    private readonly List<uint> pendingSpawnTimers = new List<uint>();

    private Vector3 targetPos = Vector3.zero;
    private Camera camera3D;
    /// <summary>
    /// Gate for SpawnEnemies: true while a wave may start, cleared as soon as one does.
    /// </summary>
    private bool reactivated;

    [SerializeField]
    private PathWaypoints pathWaypoints;
    #endregion

    #region Engine Methods
    /// <summary>
    /// Init runs here, so a group from InitSpawnerFromConfig must be set before Start.
    /// hiddenByDefault deactivates the object, but the rest of Start still runs and wires the
    /// detectors.
    /// </summary>
    private void Start()
    {
        reactivated = true;

        gameplayController = FindObjectOfType<GameplayController>();

        enemyGroup.Init();
        if (hiddenByDefault)
        {
            gameObject.SetActive(false);
        }

        camera3D = gameplayController.GetActiveCamera;

        for (int i = 0; i < detection.Length; ++i)
        {
            detection[i].ISetData(new object[]{
                0u,
            });
            detection[i].OnEvntTriggerStay = TriggerStay;
            detection[i].EnableCollider();
        }
    }

    /// <summary>
    /// Detaches TriggerStay from the detectors before dropping references; timers are cancelled
    /// only while the core singleton still exists.
    /// </summary>
    private void OnDestroy()
    {
        for (int i = 0; i < detection.Length; ++i)
        {
            detection[i].DisableCollider();
            detection[i].OnEvntTriggerStay = null;
        }

        if (EG_Core.GetInstance() != null)
        {
            EG_Core.GetInstance().StopTimerWithID(timerReactivateId);
            EG_Core.GetInstance().StopTimerWithID(timerSpawnDelayed);
            EG_Core.GetInstance().StopTimerWithID(timerSpawnDelayedFX);
            foreach (uint id in pendingSpawnTimers)
            {
                EG_Core.GetInstance().StopTimerWithID(id);
            }
        }
        pendingSpawnTimers.Clear();

        timerReactivateId = 0;
        enemyGroup = null;
        gameplayController = null;
        messageSpawn = null;
        messageSpawnFX = null;
    }
    #endregion

    #region Public Methods
    public void InitSpawnerFromConfig(EnemyGroup group)
    {
        enemyGroup = group;
    }

    public void SetPathFromConfig(PathWaypoints path)
    {
        pathWaypoints = path;
    }

    /// <summary>
    /// Stops pending spawns, restores the group's AI type, re-enables the detectors, reattaches
    /// TriggerStay and reopens the reactivated gate.
    /// </summary>
    public void IOnRestart()
    {
        StopTimer();
        enemyGroup.ResetBehaviour();
        for (int i = 0; i < detection.Length; ++i)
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

    /// <summary>
    /// After OnDestroy clears enemyGroup, this returns 0 and GetEnemyType returns an empty string.
    /// </summary>
    public int GetTotalEnemies()
    {
        if (enemyGroup == null)
            return 0;
        return enemyGroup.totalEnemies;
    }

    public string GetEnemyType()
    {
        if (enemyGroup == null)
            return "";
        return enemyGroup.enemyType;
    }
    #endregion

    #region Private Methods
    /// <summary>
    /// With spawnEntitiesOnView set, the spawner's viewport position must lie in a thin band just
    /// outside the screen: above, below, left or right. For example, (0.5, 1.2) is in the top band
    /// and spawns, while mid-screen (0.5, 0.5) does not. Because &amp;&amp; binds tighter than ||,
    /// the z &gt; 0 test applies only to the right band.
    /// </summary>
    private void TriggerStay(Transform aTransform)
    {
        if (spawnEntitiesOnView)
        {
            Vector3 screenPoint = camera3D.WorldToViewportPoint(transform.position);
            bool onScreen = screenPoint.x > -0.25f && screenPoint.x < 1.3f &&
                screenPoint.y >= 1.18f && screenPoint.y < 1.3f
                ||
                 screenPoint.x > -0.25f && screenPoint.x < 1.3f &&
                screenPoint.y > -0.25f && screenPoint.y < -0.2f
                ||
                 screenPoint.x > -0.25f && screenPoint.x < -0.2f &&
                screenPoint.y > -0.25f && screenPoint.y < 1.3f
                ||
                 screenPoint.x >= 1.18f && screenPoint.x < 1.3f &&
                screenPoint.y > -0.25f && screenPoint.y < 1.3f && screenPoint.z > RNumbers.ZERO;

            if (onScreen)
            {
                // Detectors are disabled before spawning so the stay callback does not request
                // another wave on every physics step.
                for (int i = 0; i < detection.Length; ++i)
                {
                    detection[i].DisableCollider();
                }
                targetPos = aTransform.position;
                SpawnEnemies();
            }
        }
        else
        {
            for (int i = 0; i < detection.Length; ++i)
            {
                detection[i].DisableCollider();
            }
            targetPos = aTransform.position;
            SpawnEnemies();
        }
    }

    /// <summary>
    /// Enemy i uses exitPoints[i]. When delayBetween is non-zero, it waits delayBetween * i
    /// seconds: with 0.4 and three enemies, the timers fire at 0, 0.4 and 0.8 seconds.
    /// </summary>
    private void SpawnEnemies()
    {
        if (!reactivated)
            return;

        reactivated = false;

        for (int i = 0; i < enemyGroup.totalEnemies; ++i)
        {
            if (enemyGroup.delayBetween != 0)
            {
                // All closures in a for loop share i, so it is copied; otherwise every callback
                // would read i after the loop ended.
                int j = i;
                timerSpawnDelayed = EG_Core.GetInstance().StartTimerId(enemyGroup.delayBetween * i, this, (EG_Timer cacheAction) =>
                {
                    SpawnerEnemies dest = (cacheAction.Context as SpawnerEnemies);

                    dest.Spawn(j);
                });
                pendingSpawnTimers.Add(timerSpawnDelayed);
            }
            else
            {
                Spawn(i);
            }
        }

        // The reactivation countdown starts when the wave is scheduled, not when its last enemy
        // appears.
        if (timeToReactivate != -1)
        {
            timerReactivateId = EG_Core.GetInstance().StartTimerId(timeToReactivate, this, (EG_Timer cacheAction) =>
            {
                SpawnerEnemies dest = (cacheAction.Context as SpawnerEnemies);

                dest.Reactivate();
            });
        }
    }

    /// <summary>
    /// With spawnWithFX, the effect is posted 1.8 units above the exit point and the enemy follows
    /// after delayToSpawnEnemies; otherwise the enemy is posted at once. The path number is -1 when
    /// no path is assigned.
    /// </summary>
    private void Spawn(int positionId)
    {
        Vector3 pos = exitPoints[positionId].position;

        if(spawnWithFX)
        {
            messageSpawnFX.SetData((int)GameEnums.MessageTypes.SpawnFX, new Vector3(pos.x, pos.y + 1.8f, pos.z));
            EG_MessagesController<EG_MessageFX>.Post((int)GameEnums.MessageTypes.SpawnFX, messageSpawnFX);

            timerSpawnDelayedFX = EG_Core.GetInstance().StartTimerId(delayToSpawnEnemies, this, (EG_Timer cacheAction) =>
            {
                SpawnerEnemies dest = (cacheAction.Context as SpawnerEnemies);

                dest.SpawnDelayed(pos);
            });
            pendingSpawnTimers.Add(timerSpawnDelayedFX);
        }
        else
        {
            messageSpawn.SetData(
           0u,
           enemyGroup.enemyType,
           enemyGroup.aiTypes,
           enemyGroup.reactionTime,
           pos,
           targetPos - pos,
           pathWaypoints == null? -1 : pathWaypoints.Number,
           enabledOnSpawn,
           true
           );

            EG_MessagesController<EG_MessageSpawnEnemy>.Post((int)GameEnums.MessageTypes.SpawnEnemy, messageSpawn);
        }
    }

    /// <summary>
    /// Builds the same message as Spawn's immediate branch, but when the effect timer fires, so
    /// enemyGroup and targetPos are read at that time.
    /// </summary>
    private void SpawnDelayed(Vector3 pos)
    {
        messageSpawn.SetData(
            0u,
            enemyGroup.enemyType,
            enemyGroup.aiTypes,
            enemyGroup.reactionTime,
            pos,
            targetPos - pos,            
            pathWaypoints == null ? -1 : pathWaypoints.Number,
            enabledOnSpawn,
            true
          );

         EG_MessagesController<EG_MessageSpawnEnemy>.Post((int)GameEnums.MessageTypes.SpawnEnemy, messageSpawn);
    }

    /// <summary>
    /// Reopens the gate and re-enables the detectors; TriggerStay stays attached because only
    /// OnDestroy removes it.
    /// </summary>
    private void Reactivate()
    {
        reactivated = true;
        for (int i = 0; i < detection.Length; ++i)
        {
            detection[i].EnableCollider();
        }
    }

    /// <summary>
    /// Empties the list after cancelling so the next wave starts tracking from nothing.
    /// </summary>
    private void StopTimer()
    {
        EG_Core.GetInstance().StopTimerWithID(timerReactivateId);
        EG_Core.GetInstance().StopTimerWithID(timerSpawnDelayed);
        EG_Core.GetInstance().StopTimerWithID(timerSpawnDelayedFX);
        foreach (uint id in pendingSpawnTimers)
        {
            EG_Core.GetInstance().StopTimerWithID(id);
        }
        pendingSpawnTimers.Clear();
    }
    #endregion

    #region Helpers
    /// <summary>
    /// Settings for the single wave. Init records the AI type for ResetBehaviour and appends the
    /// difficulty to enemyType, so calling it twice would append the difficulty again.
    /// </summary>
    [System.Serializable]
    public class EnemyGroup
    {
        public string enemyType;
        [Range(1f, 6f)]
        public int totalEnemies = 5;
        public float reactionTime = 1;
        public GameEnums.BehaviourAITypes aiTypes = GameEnums.BehaviourAITypes.Max;
        private GameEnums.BehaviourAITypes initialAI = GameEnums.BehaviourAITypes.Max;
        public float delayBetween;

        public void ResetBehaviour()
        {
            aiTypes = initialAI;
        }

        public void Init()
        {
            initialAI = aiTypes;
            enemyType += EG_Singleton<DataDDBB>.GetInstance().GetDataOptions.Difficulty;
        }
    }

    #endregion
}
