/*
 * A destructible object that spawns enemies in waves around itself until it is shot down. Start
 * builds the hit, death and explosion helpers, StartSpawner subscribes to hit messages, and
 * SpawnEnemies starts the first wave. InternalSpawn spawns one group at random points within
 * spawnRadius. Each enemy first gets a spawn effect message and then, on a short timer, a
 * spawn-enemy message. After each group a timer schedules the next one through SpawnEnemies; after
 * the last group an optional reactivation timer restarts from the first. On the killing hit all
 * timers stop, the death and explosion helpers run, and OnSpawnerDestroyed lets subclasses react.
 */
using DG.Tweening;
using welvalin;
using welvalin.welvalin;
using welvalin.welvalin.core;
using welvalin.welvalin.data;
using welvalin.welvalin.game;
using welvalin.welvalin.util;
using welvalin.game;
using UnityEngine;
using UnityEngine.AI;
using System.Collections.Generic;
using static Constants;

public class DestructableSpawner : MonoBehaviour, IHitableCharacter, IRestart
{
    #region Variables
    /// <summary>
    /// Seconds after the last group before the waves restart from the first group; InternalSpawn
    /// compares against exactly -1, and that value turns restarting off.
    /// </summary>
    [SerializeField]
    [Tooltip("Put -1 to not reactivate this point again")]
    private float timeToReactivate = -1;
    /// <summary>
    /// GetPosition scales a random unit-sphere direction by this value and uses only its x and y
    /// parts as horizontal offsets, so candidates lie within this distance of the spawner.
    /// </summary>
    [SerializeField]
    private float spawnRadius = 8;
    [SerializeField]
    private int health = 100;
    [SerializeField]
    private float radiusExplosion = 4;

    /// <summary>
    /// Waves are spawned in array order, and each entry's Init runs once in Start, so
    /// InitSpawnerFromConfig must replace the array before Start for configured groups to be
    /// initialised.
    /// </summary>
    [Header("Enemies To Spawn")]
    [Tooltip("A number between 1-6 MAXIMUM")]
    [SerializeField]
    private EnemyGroup[] enemyGroup;

    [SerializeField]
    private CharacterVisualsGameobject characterVisualsAttachedGO;
    [SerializeField]
    private int damageExplosion;

    [SerializeField]
    private LayerMask layerExplosion;

    [SerializeField]
    private GameObject destroyedParticlesGO;
    [SerializeField]
    private Collider colliderGO;

    /// <summary>
    /// Both message objects are reused for every post, and each SetData overwrites the previous
    /// contents before the message is posted.
    /// </summary>
    private EG_MessageSpawnEnemy messageSpawn = new EG_MessageSpawnEnemy();
    private EG_MessageFX messageSpawnFX = new EG_MessageFX();

    private GameplayController gameplayController;

    /// <summary>
    /// Timer ids returned by EG_Core; StopTimers and OnDestroy cancel all of them together.
    /// </summary>
    private uint timerReactivateId;
    private uint timerSpawnInitialDelay;
    private uint[] timerSpawnDelayed;
    private uint timerNextGroupId;
    private uint timerSpawnDelayedFX;
    private readonly List<uint> pendingSpawnFXTimers = new List<uint>();

    private Vector3 targetPos = Vector3.zero;
    private Camera camera3D;
    private Transform tr;
    private LayerMask layermaskForCollisions;

    private uint id;
    public uint IGetId { get { return id; } }

    private GetHitObjectsComponent getHitComponent = new GetHitObjectsComponent();
    private DeathSpawnerComponent deathComponent = new DeathSpawnerComponent();

    private int currentGroup = 0;

    private ExplosiveObject explosiveObject = new ExplosiveObject();
    /// <summary>
    /// Starts at 1 and is set back to 1 on restart, so it is always one more than the number of
    /// SpawnDelayed calls since then.
    /// </summary>
    private int totalEnemiesSpawnedGlobally = 1;
    public int GetTotalEnemiesSpawned { get { return totalEnemiesSpawnedGlobally; } }
    public int GetTotalGroups { get { return enemyGroup.Length; } }
    #endregion

    #region Engine Methods

    /// <summary>
    /// Needs a GameplayController in the scene and characterVisualsAttachedGO assigned; the id is
    /// generated first because both the death and the hit component receive it in their data.
    /// </summary>
    protected virtual void Start()
    {
        tr = transform;

        gameplayController = FindObjectOfType<GameplayController>();


        id = IdGenerator.GetNewUId();

        deathComponent.ISetData(new object[]{
            characterVisualsAttachedGO.transform,//Transform
            characterVisualsAttachedGO.GetDeathTypeId,//Int
            characterVisualsAttachedGO.GetScore,//Int
            id,
        });

        getHitComponent.InitComponent(transform, null, null);
        getHitComponent.ISetData(new object[]{
            characterVisualsAttachedGO.GetEffectTypeId,
            characterVisualsAttachedGO.GetEffectGroupTypeId,
            id,
            health,
            characterVisualsAttachedGO
        });
        explosiveObject.Init(tr, id, radiusExplosion, damageExplosion, layerExplosion);
        camera3D = gameplayController.GetActiveCamera;

        // Sums the enemies of all groups to size timerSpawnDelayed; Init also appends the current
        // difficulty to each group's enemyType and records its AI type for restarts.
        int totalenemies = 0;
        for (int i = 0; i < enemyGroup.Length; ++i)
        {
            totalenemies += enemyGroup[i].totalEnemies;
            enemyGroup[i].Init();
        }

        characterVisualsAttachedGO.InitHudViewUI(camera3D);
        characterVisualsAttachedGO.HideHudViewUI();
        // The first pass assigns the enemy layer and the second ORs in the collidables layer,
        // giving the union mask that GetPosition's sphere cast tests against.
        for (int i = 0; i < 2; ++i)
        {
            if (i == 0)
            {
                layermaskForCollisions = EG_Singleton<InspectorStorage>.GetInstance().GetLayer(NakedStrings.EnemyLayer);
            }
            else
            {
                layermaskForCollisions |= EG_Singleton<InspectorStorage>.GetInstance().GetLayer(NakedStrings.CollidablesLayer);
            }
        }
        destroyedParticlesGO.SetActive(false);
        // One slot per enemy plus one; InternalSpawn restarts its index at 0 for every group, so
        // later groups reuse the same slots.
        timerSpawnDelayed = new uint[totalenemies + 1];
    }

    protected virtual void OnDestroy()
    {
        EG_MessagesController<EG_MessageHitCharacters>.RemoveObserver((int)GameEnums.MessageTypes.HitCharacterReceived, OnHitReceived);

        // When the core singleton is no longer available, timer cancellation is skipped, but the
        // rest of the teardown still runs.
        if (EG_Core.GetInstance() != null)
        {
            EG_Core.GetInstance().StopTimerWithID(timerReactivateId);
            EG_Core.GetInstance().StopTimerWithID(timerNextGroupId);
            EG_Core.GetInstance().StopTimerWithID(timerSpawnInitialDelay);
            EG_Core.GetInstance().StopTimerWithID(timerSpawnDelayedFX);
            foreach (uint fxId in pendingSpawnFXTimers)
            {
                EG_Core.GetInstance().StopTimerWithID(fxId);
            }

            for (int i = 0; i < timerSpawnDelayed.Length; ++i)
            {
                EG_Core.GetInstance().StopTimerWithID(timerSpawnDelayed[i]);
            }
        }
        pendingSpawnFXTimers.Clear();

        timerReactivateId = 0;
        enemyGroup = null;
        gameplayController = null;
        messageSpawn = null;
        messageSpawnFX = null;

        getHitComponent.IDestroy();
        deathComponent.IDestroy();
    }
    #endregion

    #region Public Methods
    /// <summary>
    /// Returns the spawner to its pre-wave state: timers stop, the collider disabled on death is
    /// re-enabled, particles are hidden, and AI types and counters are reset. It does not
    /// re-subscribe to hit messages, which OnHitReceived removes on death, so StartSpawner must run
    /// again for hits to register.
    /// </summary>
    public void IOnRestart()
    {
        StopTimers();
        colliderGO.enabled = true;
        destroyedParticlesGO.SetActive(false);
        for (int i = 0; i < enemyGroup.Length; ++i)
        {
            enemyGroup[i].ResetBehaviour();
        }
        deathComponent.IReset();
        getHitComponent.IReset();
        totalEnemiesSpawnedGlobally = 1;

        currentGroup = 0;

        characterVisualsAttachedGO.RestartHudViewUI();
    }

    public void IDestroy()
    {
        OnDestroy();
    }

    public void InitSpawnerFromConfig(EnemyGroup[] groups)
    {
        enemyGroup = groups;
    }

    /// <summary>
    /// No bounds check here; position must be a valid group index, and the same holds for
    /// GetEnemyType.
    /// </summary>
    public int GetTotalEnemies(int position)
    {
        return enemyGroup[position].totalEnemies;
    }

    public string GetEnemyType(int position)
    {
        return enemyGroup[position].enemyType;
    }

    public void StartSpawner()
    {
        EG_MessagesController<EG_MessageHitCharacters>.AddObserver((int)GameEnums.MessageTypes.HitCharacterReceived, OnHitReceived);
    }

    /// <summary>
    /// Applies the first group's initialDelay before every wave, because this method is also the
    /// callback of the next-group timer and of Reactivate. For example, initialDelay 2 and
    /// delayNextGroup 1 make each later group start 3 seconds after the previous one. A delay of 0
    /// or less spawns at once.
    /// </summary>
    public void SpawnEnemies()
    {
        float delay = enemyGroup[0].initialDelay;
        if (delay <= 0)
        {
            InternalSpawn();
        }
        else
        {
            // The timer hands this spawner back as its context, so the callback reaches the
            // instance through cacheAction rather than a captured reference.
            timerSpawnInitialDelay = EG_Core.GetInstance().StartTimerId(delay, this, (EG_Timer cacheAction) =>
            {
                DestructableSpawner dest = (cacheAction.Context as DestructableSpawner);

                dest.InternalSpawn();
            });
        }
    }

    private void InternalSpawn()
    {
        characterVisualsAttachedGO.ShowHudViewUI();
        // Read before currentGroup advances, so it is the pause after the group about to be
        // spawned.
        float delay = currentGroup >= enemyGroup.Length ? 0 : enemyGroup[currentGroup].delayNextGroup;
        int index = 0;
        // For each enemy, up to RNumbers.TWENTY candidates are drawn. found becomes false at the
        // first non-zero point from GetPosition, and only then is the enemy spawned, so an enemy
        // whose attempts all return zero is skipped.
        for (int i = 0; i < enemyGroup[currentGroup].totalEnemies; ++i)
        {
            if (enemyGroup[currentGroup].delayBetween != 0)
            {
                Vector3 posSpawn = GetPosition();
                bool found = true;
                for (int t = 0; t < RNumbers.TWENTY; ++t)
                {
                    posSpawn = GetPosition();
                    if (posSpawn != Vector3.zero)
                    {
                        found = false;
                        break;
                    }
                }

                if (!found)
                {
                    int currentGrupCopy = currentGroup;
                    // Enemy i waits delayBetween * i seconds, and skipped enemies still count.
                    // With delayBetween 0.5 and four enemies, the timers fire at 0, 0.5, 1 and 1.5
                    // seconds. currentGroup is copied because the field advances before the timer
                    // fires.
                    timerSpawnDelayed[index] = EG_Core.GetInstance().StartTimerId(enemyGroup[currentGroup].delayBetween * i, this, (EG_Timer cacheAction) =>
                    {
                        DestructableSpawner dest = (cacheAction.Context as DestructableSpawner);

                        dest.Spawn(posSpawn, currentGrupCopy);
                    });
                    ++index;
                }
            }
            else
            {
                Vector3 posSpawn = GetPosition();

                bool found = true;
                for (int t = 0; t < RNumbers.TWENTY; ++t)
                {
                    posSpawn = GetPosition();
                    if (posSpawn != Vector3.zero)
                    {
                        found = false;
                        break;
                    }
                }

                if (!found)
                {
                    int currentGrupCopy = currentGroup;
                    Spawn(posSpawn, currentGrupCopy);
                }
            }
        }
        ++currentGroup;


        // After the last group, the reactivation timer starts only if restarting is enabled and
        // the spawner is alive. Otherwise the next group is scheduled delay seconds later, or all
        // timers stop if the spawner died meanwhile.
        if (currentGroup >= enemyGroup.Length)
        {
            if (timeToReactivate != -1 && !getHitComponent.IGetIsDead)
            {
                timerReactivateId = EG_Core.GetInstance().StartTimerId(timeToReactivate, this, (EG_Timer cacheAction) =>
                {
                    DestructableSpawner dest = (cacheAction.Context as DestructableSpawner);

                    dest.Reactivate();
                });
            }
        }
        else
        {
            if (getHitComponent.IGetIsDead)
            {
                StopTimers();
            }
            else
            {
                index = 0;
                timerNextGroupId = EG_Core.GetInstance().StartTimerId(delay, this, (EG_Timer cacheAction) =>
                {
                    DestructableSpawner dest = (cacheAction.Context as DestructableSpawner);

                    dest.SpawnEnemies();
                });
            }
        }
    }

    /// <summary>
    /// Posts the spawn effect 1.8 units above the point, then spawns the enemy 0.6 seconds later so
    /// the effect shows first.
    /// </summary>
    private void Spawn(Vector3 position, int groupid)
    {
        messageSpawnFX.SetData((int)GameEnums.MessageTypes.SpawnFX, new Vector3(position.x, position.y + 1.8f, position.z));
        EG_MessagesController<EG_MessageFX>.Post((int)GameEnums.MessageTypes.SpawnFX, messageSpawnFX);

        // Every effect timer id is kept in pendingSpawnFXTimers, so StopTimers cancels every pending
        // spawn.
        timerSpawnDelayedFX = EG_Core.GetInstance().StartTimerId(0.6f, this, (EG_Timer cacheAction) =>
        {
            DestructableSpawner dest = (cacheAction.Context as DestructableSpawner);

            dest.SpawnDelayed(position, groupid);
        });
        pendingSpawnFXTimers.Add(timerSpawnDelayedFX);
    }

    /// <summary>
    /// Uses the group id captured when the spawn was scheduled, so later changes to currentGroup do
    /// not alter the enemy type; the facing is the vector from the spawn point toward targetPos.
    /// </summary>
    private void SpawnDelayed(Vector3 pos, int groupid)
    {
        Vector3 forward = (targetPos - pos);

        messageSpawn.SetData(
           0u,
           enemyGroup[groupid].enemyType,
           enemyGroup[groupid].aiTypes,
           enemyGroup[groupid].reactionTime,
           pos,
            forward,
            -1,
            true,
            false
           );
        ++totalEnemiesSpawnedGlobally;

        EG_MessagesController<EG_MessageSpawnEnemy>.Post((int)GameEnums.MessageTypes.SpawnEnemy, messageSpawn);
    }

    #endregion

    #region Private Methods
    /// <summary>
    /// Called by the reactivation timer; a dead spawner only stops its timers, while a live one
    /// restarts the waves from group 0.
    /// </summary>
    private void Reactivate()
    {
        if (getHitComponent.IGetIsDead)
        {
            StopTimers();
        }
        else
        {
            currentGroup = 0;
            SpawnEnemies();
        }
    }


    /// <summary>
    /// Returns Vector3.zero to reject a candidate, and callers treat that as a failed attempt. The
    /// candidate sits 100 units up at a random horizontal offset. It is rejected when
    /// NavMesh.SamplePosition finds a point within RNumbers.THREE_POINT_5, or when a sphere of
    /// radius RNumbers.ONE_POINT_FIVE cast 105 units down hits the enemy or collidables layers. An
    /// accepted point takes the spawner's own height.
    /// </summary>
    private Vector3 GetPosition()
    {
        Vector3 pos = (Random.onUnitSphere * spawnRadius);
        Vector3 finalpos = new Vector3(pos.x + tr.position.x, 100f, pos.y + tr.position.z);
        if (
            NavMesh.SamplePosition(finalpos, out hitNavMesh, RNumbers.THREE_POINT_5, NavMesh.AllAreas)
          )
        {
            return Vector3.zero;
        }
        else if (Physics.SphereCastNonAlloc(finalpos, 
            RNumbers.ONE_POINT_FIVE, -Vector3.up, hitTargetResultsForPosition, 105f, (int)layermaskForCollisions) != 0)
        {
            return Vector3.zero;
        }

        finalpos.y = tr.position.y;

        return finalpos;
    }


    /// <summary>
    /// Cancels the initial-delay, per-enemy, group, reactivation and effect timers, then empties
    /// the effect list so the next waves start tracking from nothing.
    /// </summary>
    private void StopTimers()
    {
        EG_Core.GetInstance().StopTimerWithID(timerReactivateId);
        EG_Core.GetInstance().StopTimerWithID(timerNextGroupId);
        EG_Core.GetInstance().StopTimerWithID(timerSpawnDelayedFX);
        foreach (uint fxId in pendingSpawnFXTimers)
        {
            EG_Core.GetInstance().StopTimerWithID(fxId);
        }
        pendingSpawnFXTimers.Clear();
        EG_Core.GetInstance().StopTimerWithID(timerSpawnInitialDelay);

        for (int i = 0; i < timerSpawnDelayed.Length; ++i)
        {
            EG_Core.GetInstance().StopTimerWithID(timerSpawnDelayed[i]);
        }
    }

    /// <summary>
    /// Ignores hits this spawner sent, hits addressed to another id and hits after death; a
    /// HitValue of -1 after RefreshData ends handling. On the killing hit the observer is removed
    /// and the collider disabled before SetIsDead, so later hit messages are no longer delivered
    /// here.
    /// </summary>
    private void OnHitReceived(EG_MessageHitCharacters message)
    {
        if (IGetId == message.SenderId)//IT's me who shot the memssage!!
            return;
        else if (IGetId != message.ReceiverId)// Don't receive this message
            return;
        else if (getHitComponent.IGetIsDead)
            return;

        getHitComponent.RefreshData(message.Hitdamage, message.PositionHit, message.NormalHit, message.BulletNameType);

        if (getHitComponent.HitValue == -1)
            return;

        ShowHealthBar(getHitComponent.GetHealth, getHitComponent.GetInitialHealth, getHitComponent.HitValue);

        if (getHitComponent.IGetIsDead)
        {
            //I'm dead!! you killed me!
            EG_MessagesController<EG_MessageHitCharacters>.RemoveObserver((int)GameEnums.MessageTypes.HitCharacterReceived, OnHitReceived);
            colliderGO.enabled = false;
            SetIsDead(message.SenderId);
        }
    }

    /// <summary>
    /// Timers stop first so no wave spawns after death. Then the death component gets the killer id
    /// before it executes, the explosion runs, the debris particles appear, and subclasses are
    /// notified last.
    /// </summary>
    private void SetIsDead(uint killerId)
    {
        StopTimers();
        deathComponent.SetKillerData(killerId);
        deathComponent.IExecute();
        explosiveObject.Execute();
        destroyedParticlesGO.SetActive(true);
        OnSpawnerDestroyed();
    }

    private void ShowHealthBar(int health, int initialHealth, int hitvalue)
    {
        characterVisualsAttachedGO.SetHealthValue(health, initialHealth, true, null);
        characterVisualsAttachedGO.SetHit(hitvalue);
        characterVisualsAttachedGO.ShowHudViewUI();
    }
    /// <summary>
    /// Empty hook for subclasses, called at the end of SetIsDead.
    /// </summary>
    protected virtual void OnSpawnerDestroyed()
    {

    }

    #endregion
    #region Helpers
    /// <summary>
    /// Serialized settings for one wave. Init records the inspector AI type for ResetBehaviour and
    /// appends the current difficulty to enemyType, so a second call would append the difficulty
    /// again.
    /// </summary>
    [System.Serializable]
    public class EnemyGroup
    {
        public string enemyType;
        /// <summary>
        /// Range limits inspector input only; groups given through InitSpawnerFromConfig are not
        /// clamped here.
        /// </summary>
        [Range(1f, 6f)]
        public int totalEnemies = 5;
        public float reactionTime = 1;
        public GameEnums.BehaviourAITypes aiTypes = GameEnums.BehaviourAITypes.Max;
        private GameEnums.BehaviourAITypes initialAI = GameEnums.BehaviourAITypes.Max;
        public float initialDelay;
        public float delayBetween;
        public float delayNextGroup = 1;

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


    /// <summary>
    /// Preallocated buffer for the non-allocating sphere cast in GetPosition, which only checks
    /// whether the hit count is non-zero.
    /// </summary>
    RaycastHit[] hitTargetResultsForPosition = new RaycastHit[RNumbers.FIFTEEN];

    NavMeshHit hitNavMesh;
}
