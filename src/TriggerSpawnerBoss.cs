/*
 * Runs a boss encounter when the player enters the trigger. Activate seals the arena, swaps level
 * music for the boss track and records the ids of every Boss-group enemy. On the first run it
 * plays an alarm, a camera intro and a dialog. On later runs it goes straight to the fight. Once
 * every recorded boss id has been reported removed, it waits, opens the doors, unlocks bossLevelId
 * in the user's boss progression and restores level music. gameWasInitiated is the only state that
 * survives IOnRestart, and it decides whether the intro replays.
 */
using System;
using System.Collections.Generic;
using welvalin;
using welvalin.welvalin.audio;
using welvalin.welvalin.core;
using welvalin.welvalin.data;
using welvalin.welvalin.game;
using welvalin.welvalin.util;
using UnityEngine;

/// <summary>
/// Music selection in every switch covers bossNumber 1 to 4 only; any other value loads, plays,
/// stops and destroys no boss track.
/// </summary>
public class TriggerSpawnerBoss : BaseTrigger, IInit
{
    [SerializeField] float timeToStart = 0.5f;
    [SerializeField] int bossLevelId = 100;
    [SerializeField] AbstractOpenDoors[] connectedDoors = null;
    [SerializeField] CameraBaseTrigger cameraIntroTrigger = null;
    [SerializeField] CameraBaseTrigger cameraAnimationTrigger = null;
    [SerializeField] int bossNumber = 0;
    [SerializeField] Texture2D alarmColorTexture = null;
    [SerializeField] float alarmDuration = 5.1f;
    [Header("Sound")]
    [SerializeField] AudioFile triggerSound = null;
    [SerializeField] AudioFile triggerSound2 = null;
    [SerializeField] AudioFile triggerSoundEnd = null;

    uint timerStartId;

    /// <summary>
    /// Set by an outside owner and invoked with this trigger's id at the start of each Activate.
    /// </summary>
    Action<uint> onObjectFinishedInteraction = null;
    List<EntityController> bossEntityControllers = new List<EntityController> ();
    /// <summary>
    /// Snapshot of boss ids taken in Activate; OnRemoveEnemyClbck compares against it and its
    /// length is the kill target.
    /// </summary>
    uint[] bossIds;

    GameplayController gameplayController = null;
    DialogsScreen dialogsScreen = null;
    GameHudScreen hudScreen = null;

    /// <summary>
    /// One instance is reused for every EnableDisableObjects post; SetData overwrites its payload
    /// before each post.
    /// </summary>
    EG_MessageEnableDisableControls messageEnableDisableObjects = new EG_MessageEnableDisableControls();

    /// <summary>
    /// Counts removal messages whose id matches a recorded boss id; reset in Activate and
    /// IOnRestart.
    /// </summary>
    int totalEnemiesDead;

    /// <summary>
    /// Set only when the intro camera finishes and never cleared here, so after a restart the intro
    /// and dialog are skipped.
    /// </summary>
    bool gameWasInitiated;

    public void SetFinishedInteractionCallback(Action<uint> action)
    {
        onObjectFinishedInteraction = action;
    }

    public void Init()
    {
        EG_Core.GetInstance().SetId(triggerSound);

        EG_Core.GetInstance().SetId(triggerSound2);

        EG_Core.GetInstance().SetId(triggerSoundEnd);
    }

    /// <summary>
    /// Screens and the gameplay controller are fetched lazily on first use and cached for later
    /// activations.
    /// </summary>
    public override void Activate()
    {
        if(onObjectFinishedInteraction!= null)
        {
            onObjectFinishedInteraction(id);
        }

        totalEnemiesDead = 0;

        if(dialogsScreen == null)
        {
            dialogsScreen = EG_Core.GetInstance().GetScreen<DialogsScreen>();
        }
        if(hudScreen == null)
        {
            hudScreen = EG_Core.GetInstance().GetScreen<GameHudScreen>();
        }

        if (gameplayController == null)
        {
            gameplayController = GameObject.FindObjectOfType<GameplayController>();
        }

        // Bosses are collected at activation time, so only Boss-group enemies that exist at that
        // moment count toward the kill target.
        bossEntityControllers = gameplayController.GetEnemiesController.GetAllEnemyByType(GameEnums.GroupTypes.Boss);
        bossIds = new uint[bossEntityControllers.Count];
        for(int i=0;i<bossEntityControllers.Count;i++)
        {
            bossIds[i] = bossEntityControllers[i].IGetId;
        }

        // Subscribing here, before any intro, means boss removals during the intro are already
        // counted.
        EG_MessagesController<EG_MessageRemoveEnemy>.AddObserver((int)GameEnums.MessageTypes.RemoveEnemy, OnRemoveEnemyClbck);

        for (int i = 0; i < connectedDoors.Length; i++)
        {
            connectedDoors[i].CloseDoor();
        }

        gameplayController.DisableControls();

        gameplayController.StopLevelMusic();
        // The track is only loaded here; OnDialogBossClosed starts it once the intro dialog ends
        // or is skipped.
        switch (bossNumber)
        {
            case 1:
                EG_Core.GetInstance().LoadMusic(Constants.NakedStrings.Boss1Music, true);
                break;
            case 2:
                EG_Core.GetInstance().LoadMusic(Constants.NakedStrings.Boss2Music, true);
                break;
            case 3:
                EG_Core.GetInstance().LoadMusic(Constants.NakedStrings.Boss3Music, true);
                break;
            case 4:
                EG_Core.GetInstance().LoadMusic(Constants.NakedStrings.Boss4Music, true);
                break;
        }

        if (!gameWasInitiated)
        {
            // The alarm effect starts after timeToStart, while the intro camera is already running
            // from the next statement.
            EG_Core.GetInstance().StartTimer(timeToStart, this, (cacheAction) =>
            {
                TriggerSpawnerBoss trigger = cacheAction.Context as TriggerSpawnerBoss;
                trigger.PlayIntroTrigger();
            });

            // OnCameraAnimationsFinished runs when the camera intro completes and opens the boss
            // dialog from there.
            cameraIntroTrigger.Execute(OnCameraAnimationsFinished);
        }
        else
        {
            // Repeat runs post the same disable message the intro would post, then jump to the
            // dialog-closed step so the fight setup is identical.
            messageEnableDisableObjects.SetData(0, false);
            EG_MessagesController<EG_MessageEnableDisableControls>.Post((int)GameEnums.MessageTypes.EnableDisableObjects, messageEnableDisableObjects);

            OnDialogBossClosed();
        }
    }

    public override void IDestroy()
    {
        dialogsScreen = null;
        onObjectFinishedInteraction = null;
        base.IDestroy();
        EG_MessagesController<EG_MessageRemoveEnemy>.RemoveObserver((int)GameEnums.MessageTypes.RemoveEnemy, OnRemoveEnemyClbck);

        // The core may already be gone during teardown, so music and timer cleanup are skipped
        // when GetInstance returns null.
        if (EG_Core.GetInstance() != null)
        {
            switch (bossNumber)
            {
                case 1:
                    EG_Core.GetInstance().DestroyMusic(Constants.NakedStrings.Boss1Music);
                    break;
                case 2:
                    EG_Core.GetInstance().DestroyMusic(Constants.NakedStrings.Boss2Music);
                    break;
                case 3:
                    EG_Core.GetInstance().DestroyMusic(Constants.NakedStrings.Boss3Music);
                    break;
                case 4:
                    EG_Core.GetInstance().DestroyMusic(Constants.NakedStrings.Boss4Music);
                    break;
            }

            EG_Core.GetInstance().StopTimerWithID(timerStartId);
        }

        gameplayController = null;
    }

    /// <summary>
    /// Re-enabling the collider lets the player fire the trigger again; unsubscribing stops stale
    /// removals from counting before the next Activate.
    /// </summary>
    public override void IOnRestart()
    {
        base.IOnRestart();

        totalEnemiesDead = 0;

        // dialogsScreen is assigned only in Activate, so it is still null if the trigger never fired.
        if (dialogsScreen != null)
        {
            dialogsScreen.CloseScreen();
        }

        detection.EnableCollider();

        EG_MessagesController<EG_MessageRemoveEnemy>.RemoveObserver((int)GameEnums.MessageTypes.RemoveEnemy, OnRemoveEnemyClbck);

        EG_Core.GetInstance().StopTimerWithID(timerStartId);
    }

    void PlayIntroTrigger()
    {
        messageEnableDisableObjects.SetData(0,false);
        EG_MessagesController<EG_MessageEnableDisableControls>.Post((int)GameEnums.MessageTypes.EnableDisableObjects, messageEnableDisableObjects);

        InspectorStorage.GetInstance().GetPostprocessingEffect.DoAlarmEffect(alarmColorTexture);
        // Player UI stays hidden until OnDialogBossClosed shows it again.
        hudScreen.HidePlayersUI();

        // This sound is started with true and stopped explicitly by StopStound; triggerSound2
        // below is started with false and never stopped here.
        EG_Core.GetInstance().PlaySound(triggerSound, triggerSound.GetVolume(), true);

        // Alarm length scales the clip duration, for example a 1 s clip with alarmDuration 5.1
        // stops the alarm after 5.1 s.
        EG_Core.GetInstance().StartTimer(triggerSound.GetDuration() * alarmDuration, this, (cacheAction) =>
        {
            TriggerSpawnerBoss trigger = cacheAction.Context as TriggerSpawnerBoss;
            trigger.StopStound();
        });

        EG_Core.GetInstance().PlaySound(triggerSound2, triggerSound2.GetVolume(), false);
    }

    void StopStound()
    {
        InspectorStorage.GetInstance().GetPostprocessingEffect.StopAlarmEffect();

        EG_Core.GetInstance().StopSound(triggerSound);
    }

    void OnCameraAnimationsFinished()
    {
        gameWasInitiated = true;

        ActivateBossIntro();
    }

    void ActivateBossIntro()
    {
        // The dialog text key is BossDialog with bossNumber appended, so bossNumber 2 reads the
        // key ending in "2"; OnDialogBossClosed is the close callback.
        dialogsScreen.Init(OnDialogBossClosed, bossNumber, bossEntityControllers, EG_Core.GetInstance().GetString(Constants.NakedStrings.BossDialog + bossNumber));

        dialogsScreen.OpenScreen();
    }

    /// <summary>
    /// Reached either from the dialog close or directly from a repeat Activate.
    /// </summary>
    void OnDialogBossClosed()
    {
        switch(bossNumber)
        {
            case 1:
                EG_Core.GetInstance().PlayMusic(Constants.NakedStrings.Boss1Music); 
                break;
            case 2:
                EG_Core.GetInstance().PlayMusic(Constants.NakedStrings.Boss2Music);
                break;
            case 3:
                EG_Core.GetInstance().PlayMusic(Constants.NakedStrings.Boss3Music);
                break;
            case 4:
                EG_Core.GetInstance().PlayMusic(Constants.NakedStrings.Boss4Music);
                break;
        }

        cameraIntroTrigger.Stop();
        hudScreen.ShowPlayersUI();

        // After 0.65 s the gameplay camera and boss UI take over from the stopped intro camera.
        EG_Core.GetInstance().StartTimer(0.65f, this, (cacheAction) =>
        {
            TriggerSpawnerBoss trigger = cacheAction.Context as TriggerSpawnerBoss;
            trigger.EnableCameraTrigger();
        });
    }

    void EnableCameraTrigger()
    {
        cameraAnimationTrigger.Execute();

        EG_MessageSetBossUI messageSetBoss = new EG_MessageSetBossUI();
        // bossIds is sent with the message, so the boss UI receives the same ids used for the kill
        // count.
        messageSetBoss.SetData(bossNumber, 0, bossNumber, bossIds);
        EG_MessagesController<EG_MessageSetBossUI>.Post((int)GameEnums.MessageTypes.SetBossUI, messageSetBoss);

        EG_MessageBossActivate message = new EG_MessageBossActivate();
        EG_MessagesController<EG_MessageBossActivate>.Post((int)GameEnums.MessageTypes.BossActivate, message);

        // Controls disabled at the start of the intro are re-enabled only here.
        messageEnableDisableObjects.SetData(0, true);
        EG_MessagesController<EG_MessageEnableDisableControls>.Post((int)GameEnums.MessageTypes.EnableDisableObjects, messageEnableDisableObjects);
    }

    protected override void TriggerEnter(Transform tr)
    {
        // The collider is disabled before Activate so one entry cannot start the encounter twice.
        detection.DisableCollider();

        Activate();
    }

    void OnRemoveEnemyClbck(EG_MessageRemoveEnemy message)
    {
        // Every matching id increments the counter, so the same boss id reported twice counts
        // twice; non-boss removals are ignored.
        for(int i=0; i < bossIds.Length;i++)
        {
            if(message.EnemyId == bossIds[i])
            {
                totalEnemiesDead++;
            }
        }

        // With ids [7, 9], removing 7 gives 1 and removing 9 gives 2, which meets the length of 2.
        // With no bosses found, the length is 0 and the first removal message of any enemy ends
        // the fight.
        if(totalEnemiesDead >=bossIds.Length)
        {
            // Unsubscribing first keeps later removals from starting the end sequence again.
            EG_MessagesController<EG_MessageRemoveEnemy>.RemoveObserver((int)GameEnums.MessageTypes.RemoveEnemy, OnRemoveEnemyClbck);
            switch (bossNumber)
            {
                case 1:
                    EG_Core.GetInstance().StopMusic(Constants.NakedStrings.Boss1Music, 3f);
                    break;
                case 2:
                    EG_Core.GetInstance().StopMusic(Constants.NakedStrings.Boss2Music, 3f);
                    break;
                case 3:
                    EG_Core.GetInstance().StopMusic(Constants.NakedStrings.Boss3Music, 3f);
                    break;
                case 4:
                    EG_Core.GetInstance().StopMusic(Constants.NakedStrings.Boss4Music, 3f);
                    break;
            }

            // The 3.2 s wait is slightly longer than the 3f passed to StopMusic, so EndBossFight
            // runs after that call's duration has elapsed.
            EG_Core.GetInstance().StartTimer(3.2f, this, (cacheAction) =>
            {
                TriggerSpawnerBoss trigger = cacheAction.Context as TriggerSpawnerBoss;
                trigger.EndBossFight();
            });
        }
    }

    void EndBossFight()
    {
        EG_MessageOpenCloseBossUI message = new EG_MessageOpenCloseBossUI();
        // Posts a close request for the boss UI with empty text fields.
        message.SetData(0, false, "", "");
        EG_MessagesController<EG_MessageOpenCloseBossUI>.Post((int)GameEnums.MessageTypes.OpenCloseBossUI, message);

        for (int i = 0; i < connectedDoors.Length; i++)
        {
            connectedDoors[i].ForceOpenDoor();
        }

        // Progression is unlocked for bossLevelId, the serialized level id, not for bossNumber.
        DataDDBB.GetInstance().GetCurrentUserData.GetUser.GetBossProgression.Unlock(bossLevelId);

        EG_Core.GetInstance().PlaySound(triggerSoundEnd, triggerSoundEnd.GetVolume(), false);

        cameraAnimationTrigger.Stop();

        gameplayController.PlayLevelMusic();
    }
}
