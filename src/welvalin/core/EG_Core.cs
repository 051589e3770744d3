/*
 * A persistent singleton that builds the game's core subsystems and routes most calls to them:
 * timers, save/load, user data, language and the core scene are created in Initialize, and the
 * gamepad in Start. Sounds, achievements and the loading screen come from serialized fields, and
 * the screens controller arrives later through SetScreensController. Each frame Update ticks the
 * timers and reads gamepad input unless the application is paused. Scene changes run as a small
 * state machine: ExitAndLaunchScene calls OnExit on the current scene, polls ExitCompleted on
 * short timers, destroys it, enters the next scene, and polls EnterCompleted before clearing
 * isChangingScene.
 */
using System;
using System.Collections.ObjectModel;
using DG.Tweening;
using PathCreation;
using UnityEngine;
using UnityEngine.SceneManagement;
using welvalin.welvalin.ui;
using welvalin.welvalin.util;
using welvalin.welvalin.audio;
using welvalin.welvalin.core;

namespace welvalin
{
  /// <summary>
  /// Most public members only forward to a subsystem field, so they fail if that subsystem is not
  /// yet created or assigned.
  /// </summary>
  public class EG_Core : EG_Singleton<EG_Core>
  {
    #region FIELDS - SERIALIZED
    /// <summary>
    /// When true, Start calls EnterCoreInit, which sends DefaultCoreScene through the normal
    /// scene-change path.
    /// </summary>
    [SerializeField] private bool startInCoreScene = true;
    /// <summary>
    /// Pool size that LoadCoreSystems passes to InitTimerManager.
    /// </summary>
    [SerializeField] private int totalTimersPooled = 2500;
    /// <summary>
    /// Read and written only through UseGamepad; this class itself never branches on it.
    /// </summary>
    [SerializeField] private bool useGamepad = true;

    /// <summary>
    /// Every loading-screen method below uses this without a null check, so it must be set in the
    /// inspector or through SetLoadingScreen first.
    /// </summary>
    [SerializeField] private LoadingScreen loadingScreen;
    #endregion

    #region FIELDS
    EG_LanguageController language;
    EG_ScreensController screens;
    EG_TimerController timer;
    public EG_Gamepad gamepad;
    EG_GamepadDisconnectionModule gamepadDisconnection;
    ISave saveLoad;
    EG_DefaultUser defaultUser;
    /// <summary>
    /// Serialized rather than created in code; OnDestroy only drops the reference, while
    /// achievementsController also gets its Destroy call.
    /// </summary>
    [SerializeField] private EG_SoundsGamePool soundsGamePool;
    [SerializeField] private AchievementsController achievementsController;

    /// <summary>
    /// Passed to UpdateTimers every frame.
    /// </summary>
    bool gamePaused;
    /// <summary>
    /// Public flag that nothing in this class reads or writes.
    /// </summary>
    public bool coreLoadingDone;
    /// <summary>
    /// The scene being left during a transition; RestartCurrentScene re-enters it if a change is
    /// still in progress.
    /// </summary>
    EG_Scene previousScene;
    public Action<bool> onGamePaused;

    public EG_ScreensController GetScreensController()
    {
      return screens;
    }

    /// <summary>
    /// Guards ExitAndLaunchScene so only one transition runs; it stays true from the start of an
    /// exit until the new scene reports EnterCompleted.
    /// </summary>
    private bool isChangingScene;
    /// <summary>
    /// Holds the id of the most recent retry timer, so RestartCurrentScene can stop it.
    /// </summary>
    private uint timerChangeScene = 99999999;
    /// <summary>
    /// Holds the id of the most recent exit/enter poll timer, for the same reason.
    /// </summary>
    private uint timerWaitScene = 99999999;

    private DefaultCoreScene coreScene;

    /// <summary>
    /// Setting this also pauses or resumes all timers and raises onGamePaused, on every set even
    /// when the value does not change.
    /// </summary>
    public bool GamePaused
    {
      get { return gamePaused; }
      set
      {
        gamePaused = value;
        // Needs the timer controller, so it must not be set before Initialize has run
        // LoadCoreSystems.
        timer.PauseAllTimers(gamePaused);
        if (null != onGamePaused)
          onGamePaused(gamePaused);
      }
    }

    //current scene
    public EG_Scene CurrentScene
    {
      // Changed only by the scene-transition methods.
      get;
      private set;
    }
    #endregion

    protected override void Initialize(bool dontdestroy = false)
    {
      // Always passes true, whatever argument was given.
      base.Initialize(true);

      gamePaused = false;
      // Must run before Start and Update, since both depend on the timer and the other systems it
      // creates.
      LoadCoreSystems();
      isChangingScene = false;
    }

    private void Start()
    {
      // The gamepad is created here, not in Initialize; Update calls gamepad.UpdateInput and
      // relies on Unity calling Start before the first Update.
      InitExternalPlugins();

      if (startInCoreScene)
      {
        EnterCoreInit();
      }
    }

    //called when this object is destroyed
    public override void OnDestroy()
    {
      // Subsystems that have Destroy or cleanup methods get them called, then every reference is
      // dropped; screens and soundsGamePool are only dropped.
      coreScene = null;

      if (saveLoad != null)
      {
        saveLoad.Destroy();
      }

      saveLoad = null;
      screens = null;
      soundsGamePool = null;

      if (gamepad != null)
      {
        gamepad.Destroy();
        gamepad = null;
      }

      if (gamepadDisconnection != null)
      {
        gamepadDisconnection.Destroy();
        gamepadDisconnection = null;
      }

      if (timer != null)
      {
        timer.DestroyAndCleanUp();
        timer = null;
      }

      if (language != null)
      {
        language.Destroy();
        language = null;
      }

      if (achievementsController != null)
      {
        achievementsController.Destroy();
        achievementsController = null;
      }

      defaultUser = null;
    }

    /// <summary>
    /// Set by OnApplicationPause. While true, timers and gamepad input are not updated at all.
    /// GamePaused is different: it still ticks the timers and tells them the game is paused.
    /// </summary>
    bool unityPlayerInPause;

    private void Update()
    {
      if (!unityPlayerInPause)
      {
        timer.UpdateTimers(gamePaused);
        gamepad.UpdateInput();
      }
    }

    private void OnApplicationPause(bool pause)
    {
      unityPlayerInPause = pause;
    }

    //all the system loading will be held here, like timers, saves, etc
    private void LoadCoreSystems()
    {
      // DOTween.Init with null options, then capacity for 500 tweeners and 10 sequences.
      DOTween.Init(null, null, null).SetCapacity(500, 10);

      defaultUser = new EG_DefaultUser();

      saveLoad = new EG_SaveLoadPC();

      coreScene = new DefaultCoreScene();

      //create the timer controller that will be kept alive along the game
      timer = new EG_TimerController();

      GC.KeepAlive(timer);

      // Must follow the creation of the timer controller on the line above.
      InitTimerManager(totalTimersPooled);

      //create the language system
      language = new EG_LanguageController ();
    }

    private void InitExternalPlugins()
    {
      gamepad = new EG_GamepadPC();
      gamepad.Init();

      // Created without Init; InitGamepadDisconnected later passes it the gamepad.
      gamepadDisconnection = new EG_GamepadDisconnectionModule();
    }

    public bool UseGamepad
    {
      get => useGamepad;
      set => useGamepad = value;
    }

    public EG_Gamepad GetGamepad()
    {
      return gamepad;
    }
    ///CAUTION: THIS POPUP APPEAS ONLY WHEN USING A GAMEPAD
    public void InitGamepadDisconnected()
    {
      // Needs Start to have created both the gamepad and the disconnection module.
      gamepadDisconnection.Init ( gamepad );
    }

    public void ShowPopupGamepadToBeReplaced ( Action[] onActions )
    {
      gamepadDisconnection.ShowPopupGamepadToBeReplaced ( onActions );
    }

    public void ClosePopupGamepadDisconnected()
    {
      gamepadDisconnection.ClosePopup ();
    }

    public int GetLastControllerIdUsed
    {
      get => gamepadDisconnection.GetLastControllerIdUsed;
    }

    public void ClearGamepadDisconnectedActions ()
    {
      gamepadDisconnection.ClearActions();
    }

    public bool GetGamepadDisconnectionIsPaused
    {
      get =>  gamepadDisconnection.GetIsPaused;
    }

    public void AddAction (Action callback )
    {
      gamepadDisconnection.AddAction(callback);
    }

    public void SetLoadingScreen(LoadingScreen loadingScreen)
    {
      this.loadingScreen = loadingScreen;
    }

    /// <summary>
    /// duration and delay are forwarded unchanged; their meaning at 0 is decided by LoadingScreen.
    /// </summary>
    public void FadeOutLoadingScreen ( Action onFinish, float duration=0, float delay=0 )
    {
      loadingScreen.Close ( onFinish, duration, delay );
    }
    /// <summary>
    /// Closes with no completion callback.
    /// </summary>
    public void FadeOutLoadingScreen()
    {
      loadingScreen.Close(null);
    }


    public void FadeInLoadingScreen ( string message, Action onFinish, float duration=0, float delay=0 )
    {
      loadingScreen.Open ( message, onFinish, duration, delay );
    }
    public void FadeInLoadingScreen ( string message )
    {
      loadingScreen.OpenWithDefaults ( message );
    }
    /// <summary>
    /// Uses LoadingScreen's own default message and timings.
    /// </summary>
    public void FadeInLoadingScreen()
    {
      loadingScreen.OpenWithDefaults();
    }

    public void ShowLoadingScreen ( string message )
    {
      loadingScreen.ShowWithMesssage(message);
    }

    public void ShowLoadingScreen ( string message, Action onFinish )
    {
      loadingScreen.ShowWithCallback(message, onFinish);
    }

    public void UpdateProgress(float progress)
    {
      loadingScreen.UpdateProgress(progress);
    }

    public void EnterCoreInit()
    {
      // Goes through the same transition path as any other scene, so the core scene gets OnEnter
      // and the EnterCompleted polling.
      ExitAndLaunchScene(coreScene);
    }

    public void LoadNewScene ( EG_Scene aScene, bool isadditive = false )
    {
      ExitAndLaunchScene ( aScene, isadditive );
    }

    //to restart and finishing and entering the same scene
    public void RestartCurrentScene ( bool isadditive = false )
    {
      // During a transition this stops both pending timers, cancels any Invoke of
      // ExitAndLaunchScene, clears the guard and re-enters the scene being left. When no
      // transition is running, it passes CurrentScene to itself. Trace: previousScene =
      // CurrentScene, then OnExit, then NewSceneLoaded calls Destroy on that scene and OnEnter on
      // the same object again, so EG_Scene must support being entered after Destroy.
      if (isChangingScene && null != previousScene)
      {
        timer.StopTimerWithID(timerChangeScene);
        timer.StopTimerWithID(timerWaitScene);
        CancelInvoke("ExitAndLaunchScene");
        isChangingScene = false;
        ExitAndLaunchScene(previousScene, isadditive);
      }
      else
      {
        ExitAndLaunchScene(CurrentScene, isadditive);
      }
    }

    //start the transition of the previous scene to the next
    void ExitAndLaunchScene ( EG_Scene aScene, bool isadditive = false )
    {
      // When a transition is busy, the request is retried every 0.016 s. Each retry that still
      // finds it busy schedules another, so several requests can wait in parallel, and the first
      // to find the guard clear wins.
      if (!isChangingScene)
      {
        isChangingScene = true;

        //if there's no an open scene in current, just enter this new one
        if (null != CurrentScene)
        {
          //tell the current scene to start the exit process
          previousScene = CurrentScene;
          // previousScene is recorded before OnExit so that a restart during the exit can target
          // it.
          CurrentScene.OnExit ();

          //so check if all was completed after the scene exited
          if (!CurrentScene.ExitCompleted)
          {
            //wait while they ends
            WaitToExitSceneComplete ( aScene, isadditive );
          }
          else
          {
            NewSceneLoaded ( aScene, isadditive );
          }
        }
        else
        {
          // First scene case: nothing to exit, so the new scene is entered directly.
          CurrentScene = aScene;

          //time to enter this new scene
          if (null != CurrentScene)
            CurrentScene.OnEnter ( isadditive );

          //wait until entered
          WaitToLoadNewSceneComplete ();
        }
      }
      else
      {
        //try to load a new scenen recursively
        timerChangeScene = timer.StartTimerId(0.016f, true, this, cacheAction => (cacheAction.Context as EG_Core).ExitAndLaunchScene(aScene, isadditive));
      }
    }

    //wait until the exit animation is completed
    void WaitToExitSceneComplete ( EG_Scene aScene, bool isadditive = false )
    {
      // Polls once per retry tick. The true argument is the cannotbePaused flag, which is also
      // passed by the other transition timers.
      if (!CurrentScene.ExitCompleted)
      {
        //wait for a next frame to check again
        timerWaitScene = timer.StartTimerId(0.016f, true, this, cacheAction => (cacheAction.Context as EG_Core).WaitToExitSceneComplete(aScene, isadditive));
      }
      else
      {
        //exit scene state was completed, new a new scene is loaded
        NewSceneLoaded ( aScene, isadditive );
      }
    }

    //a gameobject was found, destroy the old scene and enter the new one
    void NewSceneLoaded ( EG_Scene aScene, bool isadditive = false )
    {
      // The old scene is destroyed before the reference is replaced; after this only previousScene
      // still points to it.
      CurrentScene.Destroy ();
      CurrentScene = aScene;
      CurrentScene.OnEnter ( isadditive );
      WaitToLoadNewSceneComplete ();
    }

    //wait until the new scene is completed to remove the change state
    void WaitToLoadNewSceneComplete ()
    {
      // isChangingScene is cleared only when EnterCompleted is true, which is what lets waiting
      // ExitAndLaunchScene retries proceed.
      if (!CurrentScene.EnterCompleted)
      {
        //wait for a next frame to check again
        timerWaitScene = timer.StartTimerId(0.016f, true, this,cacheAction => (cacheAction.Context as EG_Core).WaitToLoadNewSceneComplete());
      }
      else
      {
        isChangingScene = false;
      }
    }


    ///languages
    //load a new set of string or words from a language file
    //it contains a unique key and an unique value per language
    public void LoadLanguageFileCSV(TextAsset translationsFile, LanguageType mylanguage, Action<bool> callback)
    {
      language.LoadLanguageFileCSV(translationsFile, mylanguage, callback);
    }

    //remove all the strings from the system
    public void ClearAllStrings()
    {
      language.ClearAllStrings();
    }

    /// <summary>
    /// Unsuscribe and Suscribe skip the call when language is null, unlike the other language
    /// forwards.
    /// </summary>
    public void Unsuscribe(Action function)
    {
      if (null != language)
      {
        language.Unsubscribe( function );
      }
    }

    public void Suscribe(Action function)
    {
      if (null != language)
      {
        language.Subscribe( function );
      }
    }

    //check if it is the first time the game is running, check if the system was set to english, otherwise set to board device language
    public void CheckLanguageFirstRun()
    {
      language.CheckLanguageFirstRun();
    }

    public void SetNewLanguage(LanguageType newlanguage)
    {
      language.SetNewLanguage(newlanguage);
    }

    public int GetLanguageId()
    {
      return language.GetLanguageId;
    }

    public LanguageType GetLanguage()
    {
      return language.GetLanguage();
    }
    public LanguageType[] GetLanguagesSupported()
    {
      return language.GetLanguagesSupported();
    }

    //get a string from the strings system
    public string GetString(string key)
    {
      // language is created in Initialize, so the literal "Error" is returned only before that or
      // after OnDestroy.
      if (null != language)
      {
        return language.GetString ( key );
      }
      else
      {
        return "Error";
      }
    }



    #region TIMERS
    /// <summary>
    /// Also called by LoadCoreSystems with totalTimersPooled.
    /// </summary>
    public void InitTimerManager(int amountOfTimers)
    {
      timer.InitTimerManager(amountOfTimers);
    }

    /// <summary>
    /// Cleans up the timer controller but keeps the reference, unlike OnDestroy, which also nulls
    /// it.
    /// </summary>
    public void DestroyAndCleanUp()
    {
      timer.DestroyAndCleanUp();
    }

    public bool CheckIfTimerManagerWasInitiated()
    {
      return timer.CheckIfTimerManagerWasInitiated();
    }

    /// <summary>
    /// Unlike the GamePaused setter, this leaves gamePaused unchanged and does not raise
    /// onGamePaused, so the next Update still passes the old flag to UpdateTimers.
    /// </summary>
    public void PauseAllTimers(bool gameIsPaused)
    {
      timer.PauseAllTimers ( gameIsPaused );
    }

    public void StopAllTimers()
    {
      timer.StopAllTimers();
    }

    public void StopTimerWithID(uint timerid)
    {
      timer.StopTimerWithID(timerid);
    }

    public EG_Timer GetUnusedTimer()
    {
      return timer.GetUnusedTimer ();
    }

    public void StartTimer (float timerValue, object aContext, Action<EG_Timer> newcallback)
    {
      timer.StartTimer (timerValue, aContext, newcallback );
    }

    public void StartTimer(float timerValue, bool cannotbePaused, object aContext, Action<EG_Timer> newcallback)
    {
      timer.StartTimer(timerValue, cannotbePaused, aContext, newcallback);
    }

    /// <summary>
    /// The Id variants return an id that StopTimerWithID accepts, which the scene-transition code
    /// uses for cancellation.
    /// </summary>
    public uint StartTimerId(float timerValue, object aContext, Action<EG_Timer> newcallback)
    {
      return timer.StartTimerId ( timerValue, aContext, newcallback );
    }

    public uint StartTimerId(float timerValue, bool cannotbePaused, object aContext, Action<EG_Timer> newcallback)
    {
      return timer.StartTimerId ( timerValue, cannotbePaused, aContext, newcallback);
    }
    #endregion

    ///////////////////////////////////
    #region SAVELOAD

    //init the save system
    public void InitSave()
    {
      // EG_SaveLoadPC is created in LoadCoreSystems, but its Init runs only when this is called.
      saveLoad.Init();
    }

    public void SetUserIdSave(int userId)
    {
      saveLoad.SetUserId(userId);
    }

    //save a file given its namefilename
    public void Save(string stringToPass, string filename)
    {
      saveLoad.Save(stringToPass, filename);
    }

    //act like a callback passing the value to use
    public void Load(string filename, Action<byte[]> onLoadedcallback)
    {
      //try to load a file with the name
      saveLoad.Load(filename, onLoadedcallback);
    }

    public T Load<T>(string filename)
    {
      return saveLoad.Load<T>(filename);
    }

    //delete a  file givem
    public void DeleteFile(string filename)
    {
      saveLoad.Delete(filename);
    }

    ////remove all the cache so reset all the values, just init again
    public void ResetSave()
    {
      saveLoad.Reset();
    }

    public void UpdateSaveLoadCache()
    {
      saveLoad.UpdateCacheResume();
    }
    #endregion


    /// <summary>
    /// Requires SetScreensController first. ActionInitScreenController sets the controller and then
    /// calls its Init directly.
    /// </summary>
    public void InitScreensController()
    {
      screens.Init ();
    }

    public void SetScreensController(EG_ScreensController controller)
    {
      screens = controller;
    }

    public T GetScreen<T>() where T : EG_ScreenBase
    {
      // The screen methods and GetScreens dereference screens, so they fail until
      // SetScreensController has been called.
      return screens.GetScreen<T>();
    }

    public T GetScreen<T>(string screenName) where T : EG_ScreenBase
    {
      return screens.GetScreen<T>(screenName);
    }

    public EG_ScreenBase GetScreen(string screenName)
    {
      return screens.GetScreen(screenName);
    }

    public EG_ScreenBase GetOpenScreenButThisOne(string screenName)
    {
      return screens.GetOpenScreenButThisOne(screenName);
    }

    public void PushScreen(EG_ScreenBase screen, Action onOpenDone = null)
    {
      screens.PushScreen(screen, onOpenDone);
    }

    public void PopScreen(Action onCloseDone = null)
    {
      screens.PopScreen(onCloseDone);
    }

    public void PopAllScreens(Action onAllscreensClosed = null)
    {
      screens.PopAllScreens(onAllscreensClosed);
    }

    public ReadOnlyCollection<EG_ScreenBase> GetScreens
    {
      get { return screens.GetScreens; }
    }

    #region Sounds
    public void InitLoadAllSounds()
    {
      // Called by the ActionAudioPool boot step, which waits 0.1 s before completing.
      soundsGamePool.InitLoadAllSounds();
    }

    public void LoadMusic(string name, bool repeat)
    {
      soundsGamePool.LoadMusic(name, repeat);
    }

    public void SetId(AudioFile audio)
    {
      soundsGamePool.SetId(audio);
    }

    public void ChangeMasterMusicVolume(float value)
    {
      soundsGamePool.ChangeMasterMusicVolume ( value );
    }

    public void ChangeMasterSoundVolume(float value)
    {
      soundsGamePool.ChangeMasterSoundVolume(value);
    }

    public void ChangeVolume(AudioFile audio, float value = 0)
    {
      // Forwards to the pool's ChangeSoundVolume.
      soundsGamePool.ChangeSoundVolume(audio, value);
    }

    public void ChangeSoundVolumeToMaster(AudioFile audio, float value)
    {
      soundsGamePool.ChangeSoundVolumeToMaster(audio, value);
    }

    public void PlaySound(AudioFile sound, float volume = 0, bool repeat=false)
    {
      soundsGamePool.PlaySound(sound, volume, repeat);
    }

    public void PlaySound(string name, float volume = 0)
    {
      soundsGamePool.PlaySound(name, volume);
    }

    /// <summary>
    /// Private overload that adds pitch; a public call with a bool third argument resolves to the
    /// bool overload above.
    /// </summary>
    void PlaySound(AudioFile sound, float volume = 0, float pitch = 1.0f, bool repeat = false)
    {
      soundsGamePool.PlaySound(sound, volume, pitch, repeat);
    }

    public void PlaySoundNoVolume(AudioFile sound, bool repeat = false)
    {
      soundsGamePool.PlaySoundNoVolume(sound, repeat);
    }

    public void StopSound(AudioFile audioclip)
    {
      soundsGamePool.StopSound(audioclip);
    }

    public void StopSoundByName(AudioFile audioclip)
    {
      soundsGamePool.StopSoundByName(audioclip);
    }

    public void PlayMusic(AudioFile music)
    {
      soundsGamePool.PlayMusic(music);
    }

    public void PlayMusic(string name)
    {
      soundsGamePool.PlayMusic(name);
    }

    public void PlayMusic(string name, float fadeinTime)
    {
      soundsGamePool.PlayMusic(name, fadeinTime);
    }

    public void PlayMusic(AudioFile music, float fadetime)
    {
      // Resolves to the (AudioFile, float, float) overload with volume 0; how 0 is treated is up
      // to the pool.
      PlayMusic(music, 0, fadetime);
    }

    public void PauseMusic(AudioFile music)
    {
      soundsGamePool.PauseMusic(music);
    }

    public void ResumeMusic(AudioFile music)
    {
      soundsGamePool.ResumeMusic(music);
    }

    public void PlayMusic(string musicName, float volume, float fadetime)
    {
      soundsGamePool.PlayMusic(musicName, volume, fadetime);
    }

    public void PlayMusic(AudioFile music, float volume, float fadetime)
    {
      soundsGamePool.PlayMusic(music, volume, fadetime);
    }

    public void StopMusic(float fadeTime = 0.2f)
    {
      // The StopMusic overloads fade over 0.2 s unless a time is given.
      soundsGamePool.StopMusic(fadeTime);
    }

    public void StopMusic(AudioFile music, float fadeTime = 0.2f)
    {
      soundsGamePool.StopMusic(music, fadeTime);
    }

    public void StopMusic(string musicName, float fadeTime = 0.2f)
    {
      soundsGamePool.StopMusic(musicName, fadeTime);
    }

    public void DestroyMusic()
    {
      soundsGamePool.DestroyMusic();
    }

    public void DestroyMusic(AudioFile music)
    {
      soundsGamePool.DestroyMusic(music);
    }

    public void DestroyMusic(uint musicId)
    {
      soundsGamePool.DestroyMusic(musicId);
    }

    public void DestroyMusic(string name)
    {
      soundsGamePool.DestroyMusic(name);
    }

    public void StopAllAudio()
    {
      soundsGamePool.StopAllAudio();
    }

    public void StopAllSounds()
    {
      soundsGamePool.StopAllSound();
    }

    public void PlayGenericSoundError()
    {
      soundsGamePool.PlayGenericSoundError();
    }

    public void PlaySpawnEnemiesSound()
    {
      soundsGamePool.PlaySpawnEnemiesSound();
    }

		public void EnableMusic()
		{
			soundsGamePool.EnableMusic();
		}

		public void DisableMusic()
		{
			soundsGamePool.DisableMusic();
		}

		public void EnableSounds()
		{
			soundsGamePool.EnableSounds();
		}

		public void DisableSounds()
		{
			soundsGamePool.DisableSounds();
		}
		
    #endregion


    #region User Info
    /// <summary>
    /// User members forward to the EG_DefaultUser created in LoadCoreSystems, so they work from
    /// Initialize on.
    /// </summary>
    public int GetUserId => defaultUser.GetUserId;

    public string GetUserUId => defaultUser.GetUserUId;

    public string GetUserName => defaultUser.GetUserName;

    public void InitUser(int id, string uid, string username)
    {
      defaultUser.InitUser(id, uid, username);
    }

    public void SetUserId(int id)
    {
      defaultUser.SetUserId(id);
    }

    public void SetUserUId(string uid)
    {
      defaultUser.SetUserUId(uid);
    }

    public void SetUserName(string username)
    {
      defaultUser.SetUserName(username);
    }

    #endregion


    #region  achievements

    public void InitAchievements()
    {
      // achievementsController is serialized, so these forwards need it assigned in the inspector.
      achievementsController.Init();
    }

    public void InitAchievementsSystem ( int userid, string uid)
    {
      // Takes the same user id and uid pair that InitUser stores.
      achievementsController.InitSystem(userid, uid);
    }

    public void SyncAchievements( Action<bool> onSynced )
    {
      achievementsController.Sync(onSynced);
    }

    public void SetAchievementsUserData ( int userId, string uId, Action<bool> onSynced )
    {
      achievementsController.SetUserData(userId, uId, onSynced);
    }

    public void ResetAchievements()
    {
      achievementsController.Reset();
    }

    public void InitAchievementsListeners()
    {
      achievementsController.InitListeners();
    }

    public void RemoveAchievementsListeners()
    {
      achievementsController.RemoveListeners();
    }

    #endregion

  }
}
