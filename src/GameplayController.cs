/*
 * Runs one gameplay session in a Unity scene: it holds the time, bullet, enemy, object and flow
 * subsystems, the player characters and the level's waypoint paths. Configure builds the
 * GameLogic, starts the time controller, subscribes to the message bus and registers the
 * subsystems. The Init methods then start music and enable controls. Update ticks the timed
 * subsystems with the time controller's speed, and LateUpdate moves the camera and then the
 * characters; both stop while paused. Message handlers spawn and remove enemies, count objectives
 * and shots, and trigger game over. Restart, exit to menu and destruction take this down in a set
 * order.
 */
using welvalin;
using welvalin.AI;
using welvalin.welvalin;
using welvalin.welvalin.AI;
using welvalin.welvalin.audio;
using welvalin.welvalin.core;
using welvalin.welvalin.data;
using welvalin.welvalin.game;
using welvalin.welvalin.util;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static Constants;

public class GameplayController : MonoBehaviour
{
    [SerializeField]
    protected GameObject spawnPoint;
    [SerializeField]
    protected GameLogic gameLogic;

    [SerializeField]
    private EndLevelPoint endLevelPoint;
    /// <summary>
    /// Created by the field initializer so the reference exists before Configure; AddControllers
    /// registers it for both per-frame updates and restarts.
    /// </summary>
    [SerializeField]
    private EnemiesController enemiesController = new EnemiesController();
    [SerializeField]
    protected BulletController bulletController = new BulletController();
    [SerializeField]
    protected GameTimeController gameTimeController = new GameTimeController();
    [SerializeField]
    protected GameplayFlowController gameplayFlowController = new GameplayFlowController();
    [SerializeField]
    protected ObjectsController objectsController = new ObjectsController();

    [SerializeField]
    protected CameraRelative cameraGameplay;
    [SerializeField]
    protected Transform mapCenterPointTR;
    [SerializeField]
    protected Transform mapEndPointTR;

    /// <summary>
    /// Filled through AddLevelPath, searched by GetPathWaypoints and cleared on every teardown
    /// path.
    /// </summary>
    protected List<PathWaypoints> levelPaths = new List<PathWaypoints>();

    protected GameHudScreen gameHudScreen;
    protected PoolGameController poolGameController;

    /// <summary>
    /// Player entities copied in by SetCharacters; OnSpawnEnemy, OnPickUpAmmo and SyncPlayerData
    /// read index 0 as the main player, so they need at least one entry.
    /// </summary>
    private List<EntityController> characters = new List<EntityController>();
    /// <summary>
    /// Ticked by Update and told of pauses; AddControllers fills it in the order time, bullets,
    /// enemies.
    /// </summary>
    private List<IUpdateTimedSystems> updateTimedSystems = new List<IUpdateTimedSystems>();
    /// <summary>
    /// Also holds objectsController, which is restarted and destroyed through this list but never
    /// ticked.
    /// </summary>
    private List<IRestart> restartableSystems = new List<IRestart>();
    /// <summary>
    /// The same characters seen as ITarget; appended to in SetCharacters and cleared on teardown.
    /// </summary>
    private List<ITarget> playersTR = new List<ITarget>();

    /// <summary>
    /// Written only by OnGamePausedCallback; it gates Update and LateUpdate and is passed to each
    /// newly spawned enemy.
    /// </summary>
    private bool gameIsPaused = false;
    /// <summary>
    /// Starts at 1 and changes only when Configure receives a level other than -1.
    /// </summary>
    private int currentLevelNumber = 1;
    /// <summary>
    /// Cleared by UpdateUI once the HUD starts, and set by GameOver.
    /// </summary>
    private bool gameCannotBePaused = false;

    [Header("Audio")]
    [SerializeField]
    private AudioFile gameMusic;
    [SerializeField]
    private AudioFile ambientMusic;


    public AudioFile GetLevelMusic
    {
        get
        {
            return gameMusic;
        }
    }
    public AudioFile GetAmbientMusic
    {
        get
        {
            return ambientMusic;
        }
    }
    public Transform GetMapEndPointTr
    {
        get
        {
            return mapEndPointTR;
        }
    }
    public Transform GetMapCenterPointTr
    {
        get
        {
            return mapCenterPointTR;
        }
    }
    public EndLevelPoint GetEndLevelPoint
    {
        get
        {
            return endLevelPoint;
        }
    }
    /// <summary>
    /// Returns null while the camera object is inactive in the hierarchy, so OnSpawnEnemy can hand
    /// a null camera to a new enemy.
    /// </summary>
    public Camera GetActiveCamera
    {
        get
        {
            if (!cameraGameplay.gameObject.activeInHierarchy)
                return null;
            return cameraGameplay.GetCameraReadOnly;
        }
    }
    public GameObject GetSpawnPointGO
    {
        get
        {
            return spawnPoint;
        }
    }
    public GameLogic GetGameLogic
    {
        get
        {
            return gameLogic;
        }
    }
    public ObjectsController GetObjectsController
    {
        get
        {
            return objectsController;
        }
    }
    public GameplayFlowController GetGameplayFlowController
    {
        get
        {
            return gameplayFlowController;
        }
    }
    public EnemiesController GetEnemiesController
    {
        get
        {
            return enemiesController;
        }
    }
    public bool GetGameCannotBePaused
    {
        get
        {
            return gameCannotBePaused;
        }
    }
    public CameraRelative GetGameplayCamera
    {
        get
        {
            return cameraGameplay;
        }
    }
    /// <summary>
    /// Linear search that returns the first path whose Number equals id, or null when none matches,
    /// as after a teardown has cleared the list.
    /// </summary>
    public PathWaypoints GetPathWaypoints(int id)
    {
        for (int i = 0; i < levelPaths.Count; i++)
        {
            if (levelPaths[i].Number == id) return levelPaths[i];
        }
        return null;
    }
    public int GetCurrentLevelNumber
    {
        get
        {
            return currentLevelNumber;
        }
    }
    /// <summary>
    /// Looked up here so Configure can pass it to bulletController; stays null if the scene has no
    /// PoolGameController.
    /// </summary>
    private void Awake()
    {        
        poolGameController = FindObjectOfType<PoolGameController>();
    }

    /// <summary>
    /// Teardown run by Unity; it matches Destroy except that the HUD is only disabled, not closed.
    /// Pause and message subscriptions go first so no handler runs against half-destroyed state.
    /// </summary>
    private void OnDestroy()
    {
        if (EG_Singleton<EG_Core>.GetInstance() != null)
        {
            EG_Singleton<EG_Core>.GetInstance().onGamePaused -= OnGamePausedCallback;
            EG_Singleton<EG_Core>.GetInstance().StopAllAudio();
        }
        RemoveMessages();
        // CleanUpControllers reaches the subsystems only through the registry lists, so it must
        // run before RemoveControllers clears them; systems that sit in both lists receive
        // IDestroy once per list.
        CleanUpControllers();
        RemoveControllers();
        for (int i = 0; i < characters.Count; i++)
        {
            characters[i].IDestroy();
        }
        characters.Clear();
        playersTR.Clear();
        levelPaths.Clear();

        if(gameLogic != null)
            gameLogic.Destroy();
        gameLogic = null;

        
        if (EG_Singleton<FXController>.GetInstance() != null)
        {
            EG_Singleton<FXController>.GetInstance().CleanUpPool();
        }
        if (poolGameController != null)
            poolGameController.CleanUpPool();
        if (EG_Singleton<EG_Core>.GetInstance() != null)
            EG_Singleton<EG_Core>.GetInstance().PopScreen(null);
        if (gameHudScreen != null)
            gameHudScreen.DisableScreen();
        gameHudScreen = null;

        if (gameplayFlowController != null)
            gameplayFlowController.IDestroy();
        gameplayFlowController = null;
        objectsController = null;
        bulletController = null;
        gameTimeController = null;

    }
    /// <summary>
    /// Public form of the OnDestroy teardown that also closes the HUD; after it has run, the null
    /// checks and the emptied lists make most later steps do nothing.
    /// </summary>
    public void Destroy()
    {        
        if (EG_Singleton<EG_Core>.GetInstance() != null)
        {
            EG_Singleton<EG_Core>.GetInstance().onGamePaused -= OnGamePausedCallback;
            EG_Singleton<EG_Core>.GetInstance().StopAllAudio();
        }
        RemoveMessages();
        CleanUpControllers();
        RemoveControllers();
        for (int i = 0; i < characters.Count; i++)
        {
            characters[i].IDestroy();
        }
        characters.Clear();
        playersTR.Clear();
        levelPaths.Clear();

        if (gameLogic != null)
            gameLogic.Destroy();
        gameLogic = null;

        
        if (EG_Singleton<FXController>.GetInstance() != null)
        {
            EG_Singleton<FXController>.GetInstance().CleanUpPool();
        }
        if (poolGameController != null)
            poolGameController.CleanUpPool();
        if (EG_Singleton<EG_Core>.GetInstance() != null)
            EG_Singleton<EG_Core>.GetInstance().PopScreen(null);
        if (gameHudScreen != null)
        {
            gameHudScreen.DisableScreen();
            gameHudScreen.CloseScreen();
        }
        gameHudScreen = null;

        if (gameplayFlowController != null)
            gameplayFlowController.IDestroy();
        gameplayFlowController = null;
        objectsController = null;
        bulletController = null;
        gameTimeController = null;       

    }
    /// <summary>
    /// Partial teardown used by CleanUpGameplay. Unlike Destroy it keeps gameLogic, which
    /// LoadMainMenu still saves, leaves pools and controller references alone, and also removes
    /// achievement listeners.
    /// </summary>
    private void StopGame()
    {
        if (EG_Singleton<EG_Core>.GetInstance() != null)
        {
            EG_Singleton<EG_Core>.GetInstance().onGamePaused -= OnGamePausedCallback;
        }
        RemoveMessages();
        CleanUpControllers();
        EG_Singleton<EG_Core>.GetInstance().RemoveAchievementsListeners();
        RemoveControllers();

        for (int i = 0; i < characters.Count; i++)
            characters[i].IDestroy();
        
        characters.Clear();
        playersTR.Clear();
        levelPaths.Clear();
    }
    /// <summary>
    /// Appends without clearing, so it must follow a RemoveControllers (or start from empty lists)
    /// or each system would be ticked twice per frame; Configure and RestartGameplayCompleted each
    /// call it once.
    /// </summary>
    protected void AddControllers()
    {
        updateTimedSystems.Add(gameTimeController);
        updateTimedSystems.Add(bulletController);
        updateTimedSystems.Add(enemiesController);

        restartableSystems.Add(gameTimeController);
        restartableSystems.Add(bulletController);
        restartableSystems.Add(enemiesController);
        restartableSystems.Add(objectsController);
    }
    private void RemoveControllers()
    {
        updateTimedSystems.Clear();
        restartableSystems.Clear();
    }
    /// <summary>
    /// Walks each list from the end so the restartable systems are destroyed first, then the timed
    /// ones.
    /// </summary>
    private void CleanUpControllers()
    {
        for (int i = restartableSystems.Count - 1; i > -1; i--)
            restartableSystems[i].IDestroy();

        for (int i = updateTimedSystems.Count - 1; i > -1; i--)
            updateTimedSystems[i].IDestroy();
    }
    #region Monobehaviour Funcions
    /// <summary>
    /// The speed is read from gameTimeController again for each system, so every timed system, the
    /// time controller included, gets the value current at its turn.
    /// </summary>
    private void Update()
    {
        if (gameIsPaused) return;

        for (int i = 0; i < updateTimedSystems.Count; i++)
        {
            updateTimedSystems[i].IOnUpdate(gameTimeController.GetCurrentTimeSpeed());
        }


    }
    /// <summary>
    /// Runs after every Update in the frame, so the camera and then the characters act on the
    /// already advanced subsystems.
    /// </summary>
    private void LateUpdate()
    {
        if (gameIsPaused) return;
        //View
        cameraGameplay.UpdateCamera();

        //Characters
        for (int i = 0; i < characters.Count; i++)
        {
            characters[i].IOnUpdate();
        }
    }
    #endregion

    /// <summary>
    /// Callback handed to gameTimeController.Init; the day argument is ignored and each call
    /// advances the flow controller once.
    /// </summary>
    protected void OnTimePassed(uint day)
    {
        gameplayFlowController.IOnUpdate();

    }


    /// <summary>
    /// Order matters: the camera and HUD are found first, the time controller is started at "5X",
    /// and GameLogic is built from value and initialised with the stored user's current level
    /// rather than currentLevelNumber. Then messages are subscribed, bullets get the pool and the
    /// registries are filled. A level of -1 leaves currentLevelNumber as it was.
    /// </summary>
    public void Configure(int value, int level = -1)
    {
        cameraGameplay = FindObjectOfType<CameraRelative>();
        gameHudScreen = EG_Singleton<EG_Core>.GetInstance().GetScreen<GameHudScreen>();

        gameTimeController.Init(OnTimePassed);
        gameTimeController.SetGameSpeed("5X");
        
        gameLogic = new GameLogic(value);
        if (level != -1)
        {
            currentLevelNumber = level;
        }
        gameLogic.Init(EG_Singleton<DataDDBB>.GetInstance().GetCurrentUserData.GetUser.GetLevel.GetCurrentLevel);
        AddMessages();               
        bulletController.Init(poolGameController);
        bulletController.ActiveController(true);
        AddControllers();
        objectsController.Init();

    }
    /// <summary>
    /// Kept apart from Configure; each call adds another subscription, because C# events keep
    /// duplicate handlers, and it clears the core's paused flag.
    /// </summary>
    public void EnablePauseGame()
    {
        EG_Singleton<EG_Core>.GetInstance().onGamePaused += OnGamePausedCallback;
        EG_Singleton<EG_Core>.GetInstance().GamePaused = false;
    }
    
    /// <summary>
    /// Starts every character and then locks controls, which stay off until InitGameInstruction,
    /// InitGameFromBossInstruction or a BossReady message enables them; DisableControls uses
    /// gameHudScreen, so Configure must run first.
    /// </summary>
    public void InitCharacters()
    {
        for (int i = 0; i < characters.Count; i++)
        {
            characters[i].gameObject.SetActive(true);
            characters[i].IStart();
        }
        DisableControls();
    }

    /// <summary>
    /// Plays the level music, enables bullets and controls, then after a 0.1 second timer calls
    /// UpdateUI through the timer context, which also re-allows pausing.
    /// </summary>
    public virtual void InitGameInstruction()
    {        
        EG_Singleton<EG_Core>.GetInstance().SetId(gameMusic);
        EG_Singleton<EG_Core>.GetInstance().SetId(ambientMusic);

        EG_Singleton<InspectorStorage>.GetInstance().SetPostProcessEffects();
        EG_Singleton<EG_Core>.GetInstance().PlayMusic(gameMusic, 1, 1);
        bulletController.ActiveController(true);
        EnableControls();
        EG_Singleton<EG_Core>.GetInstance().StartTimer(0.1f, this, (c) =>
        {
            (c.Context as GameplayController).UpdateUI();
        });        
    }

    /// <summary>
    /// Same start sequence as InitGameInstruction but plays the ambient track instead of the level
    /// music.
    /// </summary>
    public void InitGameFromBossInstruction()
    {        
        EG_Singleton<EG_Core>.GetInstance().SetId(gameMusic);
        EG_Singleton<EG_Core>.GetInstance().SetId(ambientMusic);
        EG_Singleton<InspectorStorage>.GetInstance().SetPostProcessEffects();
        EG_Singleton<EG_Core>.GetInstance().PlayMusic(ambientMusic, 1, 1);
        bulletController.ActiveController(true);
        EnableControls();
        EG_Singleton<EG_Core>.GetInstance().StartTimer(0.1f, this, (c) =>
        {
            (c.Context as GameplayController).UpdateUI();
        });
    }

    private void UpdateUI()
    {
        gameHudScreen.InitGame();
        SetGameCannotBePaused(false);
    }
    #region Restaring Game
    /// <summary>
    /// Waits 0.2 seconds and then runs the first of two restart stages.
    /// </summary>
    public void Restart()
    {        
        EG_Singleton<EG_Core>.GetInstance().StartTimer(0.2f, true,  this, (c) =>
        {
            (c.Context as GameplayController).RestartGameplay();
        });    
    }
    /// <summary>
    /// First restart stage: it drops the pause and message subscriptions so nothing reacts
    /// mid-reset, then resets the camera, logic, registered systems and characters. RestartPlayer
    /// schedules the second stage before RemoveControllers clears the registries, so Update ticks
    /// nothing until RestartGameplayCompleted refills them.
    /// </summary>
    private void RestartGameplay()
    {
        EG_Singleton<EG_Core>.GetInstance().onGamePaused -= OnGamePausedCallback;
        RemoveMessages();
        GetGameplayCamera.ResetCamera();
        EG_Singleton<InspectorStorage>.GetInstance().Restart();
        gameLogic.Restart();

        for (int i = 0; i < restartableSystems.Count; i++)
            restartableSystems[i].IOnRestart();

        for (int i = 0; i < characters.Count; i++)
        {
            characters[i].DisableControls();
            characters[i].IOnRestart();
        }        
        RestartPlayer();
        gameHudScreen.Restart();
        RemoveControllers();

        EG_Singleton<FXController>.GetInstance().IRestart();
    }
    /// <summary>
    /// Second restart stage, run 0.3 seconds after RestartPlayer: it restarts the time controller
    /// at "5X", refills the registries, restarts the flow and resubscribes messages. The core pause
    /// event stays unsubscribed until EnablePauseGame is called.
    /// </summary>
    private void RestartGameplayCompleted()
    {
        gameTimeController.Init(OnTimePassed);
        gameTimeController.SetGameSpeed("5X");        
        AddControllers();
        gameplayFlowController.IOnRestart();        

        AddMessages();        

    }
    /// <summary>
    /// Only characters that still have lives get the restart animation trigger; the others are left
    /// as they are.
    /// </summary>
    private void RestartPlayer()
    {
        for (int i = 0; i < characters.Count; i++)
        {
            if (!characters[i].IGetIsDeadNoMoreLives)
            {
                characters[i].GetCharacterAnimations.SetTrigger(NakedStrings.AnimationRestart);
            }
        }
        
        EG_Singleton<EG_Core>.GetInstance().StartTimer(0.3f, true, this, (c) =>
        {
            (c.Context as GameplayController).RestartGameplayCompleted();
        });
    }
    #endregion


    /// <summary>
    /// Stores the flag and forwards it to the timed systems and the characters; a full garbage
    /// collection runs only on entering pause, not on resume.
    /// </summary>
    private void OnGamePausedCallback(bool ispaused)
    {

        gameIsPaused = ispaused;
        for (int i = 0; i < updateTimedSystems.Count; i++)
        {
            updateTimedSystems[i].IOnGamePaused(gameIsPaused);
        }
        for (int i = 0; i < characters.Count; i++)
        {
            characters[i].IOnGamePaused(gameIsPaused);
        }
        if(gameIsPaused)
        {
            System.GC.Collect();
        }
    }
    /// <summary>
    /// Called from InitCharacters and on game over; the HUD is disabled along with every character.
    /// </summary>
    public void DisableControls()
    {
        for (int i = 0; i < characters.Count; i++)
        {
            characters[i].DisableControls();
        }
        gameHudScreen.DisableControls();
    }
    public void EnableControls()
    {
        for (int i = 0; i < characters.Count; i++)
        {
            characters[i].EnableControls();
        }
        gameHudScreen.EnableControls();
    }
    /// <summary>
    /// Reached only through the EnableDisableObjects message.
    /// </summary>
    private void DisableObjects()
    {
        for (int i = 0; i < characters.Count; i++)
        {
            characters[i].DisableObjects();
        }
    }
    private void EnableObjects()
    {
        for (int i = 0; i < characters.Count; i++)
        {
            characters[i].EnableObjects();
        }
    }
    public void SetGameCannotBePaused(bool cannotbepaused)
    {
        gameCannotBePaused = cannotbepaused;
    }

    public void AddLevelPath(PathWaypoints path)
    {
        levelPaths.Add(path);
    }
    public List<EntityController> GetCharacters
    {
        get
        {
            return characters;
        }
    }
    /// <summary>
    /// The list is copied, so later changes to the caller's list don't reach here, but playersTR is
    /// appended to rather than rebuilt, so a second call without a teardown keeps the old targets.
    /// </summary>
    public void SetCharacters(List<EntityController> gameCharacters)
    {
        characters = new List<EntityController>(gameCharacters);
        for (int i = 0; i < characters.Count; i++)
        {
            playersTR.Add(characters[i]);
        }
    }
    /// <summary>
    /// Builds a new list on each call; it is empty when there are no characters or all of them are
    /// out of lives.
    /// </summary>
    public List<EntityController> GetAllAlivePlayers()
    {
        List<EntityController> alive = new List<EntityController>();
        for (int i = 0; i < characters.Count; i++)
        {
            if (!characters[i].IGetIsDeadNoMoreLives)
            {
                alive.Add(characters[i]);
            }
        }
        return alive;
    }

    #region Audio
    public void PlayLevelMusic()
    {
        EG_Singleton<EG_Core>.GetInstance().PlayMusic(gameMusic, 1, 1);
    }
    /// <summary>
    /// Stops both tracks, since either one may be playing depending on which Init method started
    /// the level.
    /// </summary>
    public void StopLevelMusic()
    {
        EG_Singleton<EG_Core>.GetInstance().StopMusic(ambientMusic);
        EG_Singleton<EG_Core>.GetInstance().StopMusic(gameMusic);
    }
    #endregion
    #region Messages Callback
    private void OnEnableDisableControls(EG_MessageEnableDisableControls message)
    {
        if (message.IsActive)
            EnableControls();
        else
            DisableControls();
    }
    /// <summary>
    /// Uses the same message type as OnEnableDisableControls; the two are told apart only by the
    /// message id they are registered under.
    /// </summary>
    private void OnEnableDisableObjects(EG_MessageEnableDisableControls message)
    {
        if (message.IsActive)
            EnableObjects();
        else
            DisableObjects();
    }
    /// <summary>
    /// Total1 sets the primary objective count and Total2 the secondary one.
    /// </summary>
    private void OnObjectives(EG_MessageObjectives message)
    {
        gameLogic.SetObjectives(message.Total1);
        gameLogic.SetSecondaryObjectives(message.Total2);
    }
    /// <summary>
    /// Counts one secondary objective, passes the message amount to the secondary credits and shows
    /// the message value on the HUD.
    /// </summary>
    private void OnMissionSecondaryCompleted(EG_MessageCompletedMission message)
    {
        gameLogic.IncreaseSecondaryObjectives();
        gameLogic.SetCreditsSecondaryObjectives(message.Amount);
        gameHudScreen.MissionCompleted(message.Value);
    }
    private void OnMissionCompleted(EG_MessageCompletedMission message)
    {
        gameLogic.IncreaseObjectives();
        gameLogic.SetCreditsObjectives(message.Amount);
        gameHudScreen.MissionCompleted(message.Value);
    }
    private void OnMissionUpdate(EG_MessageUpdateMission message)
    {
        gameHudScreen.MissionUpdate(message.Value, message.Amount);
    }

    private void OnPlayerShoot(EG_MessagePlayerShoot message)
    {
        gameLogic.IncreasePlayerShoot();
    }
    /// <summary>
    /// Takes an instance from the pool by name and, if there is none, logs and returns. Otherwise
    /// it registers the enemy, resets it, syncs it to the current pause state, places it, gives it
    /// the camera and starts it with the main player as target. Only then is its attached object
    /// added as an AI obstacle.
    /// </summary>
    private void OnSpawnEnemy(EG_MessageSpawnEnemy message)
    {
        EntityController ec = poolGameController.GetControllerFromPool(message.EnemyName);
        if (!ec)
        {
            Debug.LogError("ENEMY DOESN'T EXIST WITHIN THE POOL= " + message.EnemyName);
            return;
        }

        enemiesController.Add(ec);
        ec.IOnRestart();
        ec.IOnGamePaused(gameIsPaused);
        ec.ISetStartingPoint(message.Position, message.Direction);
        ec.SetCamera(GetActiveCamera);
        ec.IStart(message.PathId, message.BehaviourAI, message.ResponseTime, message.IsEnabled, message.CountThisEnemy, characters[0]);
        EG_Singleton<ObstaclesControllerAI>.GetInstance().AddObstacle(ec.GetCharacterAttached.GetComponent<ObstacleAI>());
    }

    /// <summary>
    /// Unlocks a slot in the saved user data and on the main player's first CombatComponent; the
    /// loop returns at the first match.
    /// </summary>
    private void OnPickUpAmmo(EG_MessagePickupAmmo message)
    {
        EG_Singleton<DataDDBB>.GetInstance().GetCurrentUserData.GetUser.UnlockSlot();
        for (int i = 0; i < characters[0].GetIComponents.Count; i++)
        {
            if(characters[0].GetIComponents[i] is CombatComponent)
            {
                ((CombatComponent)characters[0].GetIComponents[i]).UnlockSlot();
                return;
            }
        }
    }
    /// <summary>
    /// Drops the enemy from the enemy controller and counts the kill; removing it as an obstacle is
    /// handled by a separate message.
    /// </summary>
    private void OnRemoveEnemyClbck(EG_MessageRemoveEnemy message)
    {
        enemiesController.Remove(message.EnemyId);
        gameLogic.IncreaseEnemyDeadCounter();
    }
    private void OnRemoveEnemyFromScene(EG_MessageRemoveEnemyFromScene message)
    {
        
        EG_Singleton<ObstaclesControllerAI>.GetInstance().RemoveObstacle(message.EnemyId);
    }
    /// <summary>
    /// Subscribed and unsubscribed with the others but has no body, so player-dead messages have no
    /// effect here.
    /// </summary>
    private void OnPlayerDeadClbck(EG_MessagePlayerDead message)
    {


    }
    /// <summary>
    /// Freezes the camera and controls, runs GameOver, and then stops the music and all remaining
    /// audio.
    /// </summary>
    private void OnGameOverClbck(EG_MessageGameover message)
    {
        cameraGameplay.SetPause(true);
        DisableControls();
        GameOver();
        StopLevelMusic();
        EG_Singleton<EG_Core>.GetInstance().StopAllAudio();
    }
    private void OnBossReady(EG_MessageBossReady message)
    {
        EnableControls();
    }
    /// <summary>
    /// Unsubscribes from the core pause event first so a later resume from the core can't unpause,
    /// then forces the paused state directly, which halts Update and LateUpdate, and switches the
    /// flow to Gameover.
    /// </summary>
    private void GameOver()
    {
        EG_Singleton<EG_Core>.GetInstance().onGamePaused -= OnGamePausedCallback;
        gameCannotBePaused = true;
        OnGamePausedCallback(true);
        gameplayFlowController.ChangeFlow(GameEnums.GameFlow.Gameover);
    }
    #endregion

    #region CleanUp Gameplay
    /// <summary>
    /// Shows the loading screen with the localized loading text and passes CleanUpGameplay as its
    /// callback.
    /// </summary>
    public virtual void ExitGameToMenu()
    {
        EG_Singleton<EG_Core>.GetInstance().FadeInLoadingScreen(EG_Singleton<EG_Core>.GetInstance().GetString(NakedStrings.LoadingText), CleanUpGameplay);
    }
    /// <summary>
    /// Pops the current screen and closes the HUD, then destroys the timed systems, which
    /// StopGame's CleanUpControllers destroys again. Audio is stopped and LoadMainMenu runs after
    /// 0.2 seconds.
    /// </summary>
    public void CleanUpGameplay()
    {
        EG_Singleton<EG_Core>.GetInstance().PopScreen();
        if (gameHudScreen != null)
        {
            gameHudScreen.DisableScreen();
            gameHudScreen.CloseScreen();
        }
        // Must come before StopGame, which destroys the characters and clears the list this reads.
        SyncPlayerData();

        for (int i = 0; i < updateTimedSystems.Count; i++)
        {
            updateTimedSystems[i].IDestroy();
        }
        cameraGameplay.ResetCamera();
        StopGame();
        StopLevelMusic();
        EG_Singleton<EG_Core>.GetInstance().StopAllSounds();
        EG_Singleton<EG_Core>.GetInstance().StartTimer(0.2f, true, this, (c) =>
        {
            (c.Context as GameplayController).LoadMainMenu();
        });

    }

    /// <summary>
    /// For the main player's first CombatComponent it clears the stored ammo and saves packs for
    /// slots 1 and 2 only, since j stops before 3. Each pack is added once per purchased clip, so a
    /// pack with TotalClipsPurchased 3 leads to three AddAmmo calls for its slot.
    /// </summary>
    public void SyncPlayerData()
    {
        for (int i = 0; i < characters[0].GetIComponents.Count; i++)
        {
            if(characters[0].GetIComponents[i] is CombatComponent)
            {
                EG_Singleton<DataDDBB>.GetInstance().GetCurrentUserData.GetUser.GetStoreData.ClearAmmo();
                for (int j = 1; j < 3; j++)
                {
                    AmmoPack ap = ((CombatComponent)characters[0].GetIComponents[i]).GetAmmopack(j);
                    if (ap != null)
                    {
                        for(int h = 0; h < ap.TotalClipsPurchased; h++)
                            EG_Singleton<DataDDBB>.GetInstance().GetCurrentUserData.GetUser.GetStoreData.AddAmmo(ap, j);
                    }
                }
                return;
            }
        }        
    }
    /// <summary>
    /// gameLogic is still alive here because StopGame doesn't destroy it; its data is saved before
    /// the screens are cleared, the game is unpaused and the menu scene is loaded.
    /// </summary>
    private void LoadMainMenu()
    {
        EG_Singleton<DataDDBB>.GetInstance().SaveAllData(gameLogic);
        EG_Singleton<EG_Core>.GetInstance().PopAllScreens();
        EG_Singleton<EG_Core>.GetInstance().GamePaused = false;
        MenuScene scene = new MenuScene();
        EG_Singleton<EG_Core>.GetInstance().LoadNewScene(scene);
    }
    #endregion
    #region Messaging Methods
    /// <summary>
    /// Each line must match its AddMessages line in message type, id and handler for the removal to
    /// apply; delegates made from the same method on the same instance compare equal.
    /// </summary>
    private void RemoveMessages()
    {
        EG_MessagesController<EG_MessageSpawnEnemy>.RemoveObserver((int)GameEnums.MessageTypes.SpawnEnemy, OnSpawnEnemy);
        EG_MessagesController<EG_MessageRemoveEnemy>.RemoveObserver((int)GameEnums.MessageTypes.RemoveEnemy, OnRemoveEnemyClbck);        
        EG_MessagesController<EG_MessageGameover>.RemoveObserver((int)GameEnums.MessageTypes.GameOver, OnGameOverClbck);        
        EG_MessagesController<EG_MessagePlayerDead>.RemoveObserver((int)GameEnums.MessageTypes.PlayerDead, OnPlayerDeadClbck);
        EG_MessagesController<EG_MessagePlayerShoot>.RemoveObserver((int)GameEnums.MessageTypes.PlayerShoot, OnPlayerShoot);
        EG_MessagesController<EG_MessageCompletedMission>.RemoveObserver((int)GameEnums.MessageTypes.MissionCompletedUI, OnMissionCompleted);
        EG_MessagesController<EG_MessageCompletedMission>.RemoveObserver((int)GameEnums.MessageTypes.MissionSecondaryCompletedUI, OnMissionSecondaryCompleted);
        EG_MessagesController<EG_MessageUpdateMission>.RemoveObserver((int)GameEnums.MessageTypes.MissionUpdateUI, OnMissionUpdate);
        EG_MessagesController<EG_MessageObjectives>.RemoveObserver((int)GameEnums.MessageTypes.Objectives, OnObjectives);
        
        EG_MessagesController<EG_MessageEnableDisableControls>.RemoveObserver((int)GameEnums.MessageTypes.EnableDisableControls, OnEnableDisableControls);
        EG_MessagesController<EG_MessageEnableDisableControls>.RemoveObserver((int)GameEnums.MessageTypes.EnableDisableObjects, OnEnableDisableObjects);        
        EG_MessagesController<EG_MessageRemoveEnemyFromScene>.RemoveObserver((int)GameEnums.MessageTypes.RemoveEnemyFromScene, OnRemoveEnemyFromScene);
        EG_MessagesController<EG_MessagePickupAmmo>.RemoveObserver((int)GameEnums.MessageTypes.PickedUpAmmoPackage, OnPickUpAmmo);
        EG_MessagesController<EG_MessageBossReady>.RemoveObserver((int)GameEnums.MessageTypes.BossReady, OnBossReady);

    }
    /// <summary>
    /// Called by Configure and RestartGameplayCompleted, each time after RemoveMessages or on a
    /// fresh start, so each handler is registered once.
    /// </summary>
    protected void AddMessages()
    {
        EG_MessagesController<EG_MessageSpawnEnemy>.AddObserver((int)GameEnums.MessageTypes.SpawnEnemy, OnSpawnEnemy);
        EG_MessagesController<EG_MessageRemoveEnemy>.AddObserver((int)GameEnums.MessageTypes.RemoveEnemy, OnRemoveEnemyClbck);        
        EG_MessagesController<EG_MessageGameover>.AddObserver((int)GameEnums.MessageTypes.GameOver, OnGameOverClbck);        
        EG_MessagesController<EG_MessagePlayerDead>.AddObserver((int)GameEnums.MessageTypes.PlayerDead, OnPlayerDeadClbck);
        EG_MessagesController<EG_MessagePlayerShoot>.AddObserver((int)GameEnums.MessageTypes.PlayerShoot, OnPlayerShoot);
        EG_MessagesController<EG_MessageCompletedMission>.AddObserver((int)GameEnums.MessageTypes.MissionCompletedUI, OnMissionCompleted);
        EG_MessagesController<EG_MessageCompletedMission>.AddObserver((int)GameEnums.MessageTypes.MissionSecondaryCompletedUI, OnMissionSecondaryCompleted);
        EG_MessagesController<EG_MessageUpdateMission>.AddObserver((int)GameEnums.MessageTypes.MissionUpdateUI, OnMissionUpdate);
        EG_MessagesController<EG_MessageObjectives>.AddObserver((int)GameEnums.MessageTypes.Objectives, OnObjectives);
        
        EG_MessagesController<EG_MessageEnableDisableControls>.AddObserver((int)GameEnums.MessageTypes.EnableDisableControls, OnEnableDisableControls);
        EG_MessagesController<EG_MessageEnableDisableControls>.AddObserver((int)GameEnums.MessageTypes.EnableDisableObjects, OnEnableDisableObjects);        
        EG_MessagesController<EG_MessageRemoveEnemyFromScene>.AddObserver((int)GameEnums.MessageTypes.RemoveEnemyFromScene, OnRemoveEnemyFromScene);
        EG_MessagesController<EG_MessagePickupAmmo>.AddObserver((int)GameEnums.MessageTypes.PickedUpAmmoPackage, OnPickUpAmmo);
        EG_MessagesController<EG_MessageBossReady>.AddObserver((int)GameEnums.MessageTypes.BossReady, OnBossReady);
    }

    #endregion
}
