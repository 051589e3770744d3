/*
 * Runs an arena wave when an entity enters the trigger. Activate closes the doors and freezes the
 * entering entity. After 0.2 s it starts the alarm, and after timeToStart it starts every spawner
 * and unfreezes the entity. Each RemoveEnemyFromScene message counts as a kill, and when kills
 * reach the combined spawned total the doors open, the end sound plays and the camera trigger
 * stops.
 */
using System;
using welvalin;
using welvalin.welvalin.audio;
using welvalin.welvalin.core;
using welvalin.welvalin.data;
using welvalin.welvalin.game;
using welvalin.welvalin.util;
using UnityEngine;


public class TriggerSpawners : BaseTrigger, IInit
{
    [SerializeField] float timeToStart = 0.5f;
    [SerializeField] DestructableSpawner[] spawners = null;
    [SerializeField] AbstractOpenDoors[] connectedDoors = null;
    [SerializeField] CameraBaseTrigger cameraAnimationTrigger = null;
    [SerializeField] Texture2D alarmColorTexture = null;
    [SerializeField] float alarmDuration = 4.8f;
    [Header("Sound")]
    [SerializeField] AudioFile triggerSound = null;
    [SerializeField] AudioFile triggerSound2 = null;
    [SerializeField] AudioFile triggerSoundEnd = null;

    int totalEnemiesKilled;
    uint timerStartId;
    /// <summary>
    /// Taken from the entering transform; null when Activate is called without TriggerEnter or the
    /// transform has no EntityController.
    /// </summary>
    EntityController entityFound;

    Action<uint> onObjectFinishedInteraction = null;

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

    public override void Activate()
    {
        if (onObjectFinishedInteraction != null)
        {
            onObjectFinishedInteraction(id);
        }

        totalEnemiesKilled = 0;

        for (int i = 0; i < connectedDoors.Length; i++)
        {
            connectedDoors[i].CloseDoor();
        }

        if(entityFound != null)
        {
            entityFound.DisableControls();
        }

        // The id is kept so IOnRestart and IDestroy can cancel a spawn still pending.
        timerStartId = EG_Core.GetInstance().StartTimerId(timeToStart, this, (cacheAction) =>
        {
            TriggerSpawners trigger = cacheAction.Context as TriggerSpawners;
            trigger.StartSpawn();
        });

        EG_Core.GetInstance().StartTimer(0.2f, this, (cacheAction) =>
        {
            TriggerSpawners trigger = cacheAction.Context as TriggerSpawners;
            trigger.PlayIntroTrigger();
        });

        // The camera trigger runs from activation until the wave is cleared in OnRemoveEnemyClbck.
        cameraAnimationTrigger.Execute();
    }

    public override void IDestroy()
    {
        onObjectFinishedInteraction = null;
        base.IDestroy();
        EG_MessagesController<EG_MessageRemoveEnemyFromScene>.RemoveObserver((int)GameEnums.MessageTypes.RemoveEnemyFromScene, OnRemoveEnemyClbck);

        if (EG_Core.GetInstance() != null)
        {
            EG_Core.GetInstance().StopTimerWithID(timerStartId);
        }
    }

    public override void IOnRestart()
    {
        base.IOnRestart();

        entityFound = null;

        detection.EnableCollider();

        totalEnemiesKilled = 0;

        EG_MessagesController<EG_MessageRemoveEnemyFromScene>.RemoveObserver((int)GameEnums.MessageTypes.RemoveEnemyFromScene, OnRemoveEnemyClbck);

        EG_Core.GetInstance().StopTimerWithID(timerStartId);
    }

    void PlayIntroTrigger()
    {
        InspectorStorage.GetInstance().GetPostprocessingEffect.DoAlarmEffect(alarmColorTexture);

        EG_Core.GetInstance().PlaySound(triggerSound, triggerSound.GetVolume(), true);

        // Alarm length is clip duration times alarmDuration, for example 1 s × 4.8 gives 4.8 s.
        EG_Core.GetInstance().StartTimer(triggerSound.GetDuration() * alarmDuration, this, (cacheAction) =>
        {
            TriggerSpawners trigger = cacheAction.Context as TriggerSpawners;
            trigger.StopStound();
        });

        EG_Core.GetInstance().PlaySound(triggerSound2, triggerSound2.GetVolume(), false);
    }

    void StopStound()
    {
        InspectorStorage.GetInstance().GetPostprocessingEffect.StopAlarmEffect();

        EG_Core.GetInstance().StopSound(triggerSound);
    }

    void StartSpawn()
    {
        // Subscription precedes spawning, so a removal posted during SpawnEnemies is already
        // counted.
        EG_MessagesController<EG_MessageRemoveEnemyFromScene>.AddObserver((int)GameEnums.MessageTypes.RemoveEnemyFromScene, OnRemoveEnemyClbck);

        for (int i=0;i< spawners.Length;i++)
        {
            spawners[i].StartSpawner();
            spawners[i].SpawnEnemies();
        }

        if (entityFound != null)
        {
            entityFound.EnableControls();
        }
    }

    protected override void TriggerEnter(Transform tr)
    {
        entityFound = tr.GetComponent<EntityController>();

        detection.DisableCollider();

        Activate();
    }

    /// <summary>
    /// Every removal message counts, whatever enemy it names. The target is re-summed from the
    /// spawners on each call, so it follows GetTotalEnemiesSpawned as spawners add enemies. With
    /// spawners of 3 and 4, the 7th message clears the wave.
    /// </summary>
    void OnRemoveEnemyClbck(EG_MessageRemoveEnemyFromScene message)
    {
        totalEnemiesKilled++;
        int totalEnemiesToKill = 0;
        for(int i=0; i < spawners.Length;i++)
        {
            totalEnemiesToKill += spawners[i].GetTotalEnemiesSpawned;
        }

        if (totalEnemiesKilled>=totalEnemiesToKill)
        {
            for (int i = 0; i < connectedDoors.Length; i++)
            {
                connectedDoors[i].ForceOpenDoor();
            }

            EG_Core.GetInstance().PlaySound(triggerSoundEnd, triggerSoundEnd.GetVolume(), false);

            cameraAnimationTrigger.Stop();

            EG_MessagesController<EG_MessageRemoveEnemyFromScene>.RemoveObserver((int)GameEnums.MessageTypes.RemoveEnemyFromScene, OnRemoveEnemyClbck);
        }
    }
}
