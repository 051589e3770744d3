/*
 * Runs a boss-kill mission. The constructor reads the id, credits, boss total and mission text
 * key. ExecuteInstruction records the current boss ids, adds the mission to the HUD and calls the
 * completion callback 0.06 s later, so the instruction finishes at once while the mission stays
 * tracked. Each matching removal raises the kill count and posts either a progress update or, at
 * the threshold, a completed-mission message carrying the credits. OnRestart resets the counts and
 * registers the observer again.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using welvalin.welvalin.core;
using welvalin.welvalin.factory;
using welvalin.welvalin.util;

namespace welvalin.welvalin.data
{
    [System.Serializable]
    public class MissionDestroyBossRushInstruction : Instruction
    {
        #region private vars
        private GameplayController gameplayController;
        private EG_MessageCompletedMission messageCompletedMission = new EG_MessageCompletedMission();
        private EG_MessageUpdateMission messageUpdateMission = new EG_MessageUpdateMission();
        /// <summary>
        /// Read by CheckInstruction; set only when the kill threshold is reached, and cleared by
        /// Destroy and OnRestart.
        /// </summary>
        private bool completed = false;
        private readonly uint id;
        private readonly uint credits;
        private uint[] bossIds;
        private int totalDead;
        private bool lookupFinished;
        private readonly int totalBosses;
        private GameHudScreen hudScreen;
        private readonly string message;
        #endregion

        #region constructors
        public MissionDestroyBossRushInstruction() { }

        /// <summary>
        /// The observer is registered in the constructor, not in Init, and listens on the
        /// remove-enemy event.
        /// </summary>
        public MissionDestroyBossRushInstruction(List<string> parameters) : base(parameters)
        {
            EG_MessagesController<EG_MessageRemoveEnemy>.AddObserver((int)GameEnums.MessageTypes.RemoveEnemy, OnRemoveEnemyBossDestroyedClbck);

            id = uint.Parse(this.parameters["Id"].ToString());
            credits = uint.Parse(this.parameters["Credits"].ToString());
            totalBosses = int.Parse(this.parameters["TotalBosses"].ToString());
            message = this.parameters["Mission"].ToString();
        }
        #endregion

        #region public methods
        public override bool CheckInstruction()
        {
            return completed;
        }

        public override bool ExecuteInstruction()
        {
            // The lookup repeats on each execution until at least TotalBosses bosses are found;
            // with TotalBosses 2 and one boss spawned, the next execution fetches the list again.
            if (!lookupFinished)
            {
                var bosses = gameplayController.GetEnemiesController.GetAllEnemyByType(GameEnums.GroupTypes.Boss);
                // The array is replaced on every lookup, so ids from an earlier lookup are
                // dropped.
                bossIds = new uint[bosses.Count];
                for (int i = 0; i < bosses.Count; i++)
                {
                    bossIds[i] = bosses[i].IGetId;
                }
                if (bossIds.Length >= totalBosses)
                {
                    lookupFinished = true;
                }
            }
            // A single-boss mission sends 0 as its count to the HUD, matching the 0 progress
            // posted for it below; TotalBosses 4 sends 4.
            int _totalBosses = totalBosses == 1 ? 0 : totalBosses;
            hudScreen.AddMission(EG_Singleton<EG_Core>.GetInstance().GetString(message), id, (uint)_totalBosses);
            // The completion callback is deferred by 0.06 s through a timer whose context is this
            // instance.
            EG_Singleton<EG_Core>.GetInstance().StartTimer(0.06f, this, (cacheAction) =>
            {
                (cacheAction.Context as MissionDestroyBossRushInstruction).ExecuteStoredResults();
            });
            return true;
        }

        public override void ExecuteStoredResults()
        {
            if (onCompleteInstruction != null)
            {
                onCompleteInstruction(this);
                onCompleteInstruction = null;
            }
        }

        public override void Destroy()
        {
            completed = false;
            EG_MessagesController<EG_MessageRemoveEnemy>.RemoveObserver((int)GameEnums.MessageTypes.RemoveEnemy, OnRemoveEnemyBossDestroyedClbck);
            base.Destroy();
        }

        public override void OnRestart()
        {
            base.OnRestart();
            completed = false;
            totalDead = 0;
            lookupFinished = false;
            // Removing before adding leaves one registration whether or not the observer was still
            // attached after completion.
            EG_MessagesController<EG_MessageRemoveEnemy>.RemoveObserver((int)GameEnums.MessageTypes.RemoveEnemy, OnRemoveEnemyBossDestroyedClbck);
            EG_MessagesController<EG_MessageRemoveEnemy>.AddObserver((int)GameEnums.MessageTypes.RemoveEnemy, OnRemoveEnemyBossDestroyedClbck);
        }

        public override void Init()
        {
            // Unity's object test resolves the controller only when none is held or it was
            // destroyed; the HUD is handled the same way.
            if (!gameplayController)
            {
                if (EG_Singleton<EG_Core>.GetInstance().CurrentScene is BossRushScene bossRushScene)
                {
                    gameplayController = bossRushScene.GameplayController;
                }
                else
                {
                    gameplayController = UnityEngine.Object.FindObjectOfType<GameplayController>();
                }
            }
            if (!hudScreen)
            {
                hudScreen = EG_Singleton<EG_Core>.GetInstance().GetScreen<GameHudScreen>();
            }
        }

        /// <summary>
        /// Every matching id adds one kill, so the same boss id arriving twice counts twice. If no
        /// boss has been recorded yet, the event is ignored.
        /// </summary>
        private void OnRemoveEnemyBossDestroyedClbck(EG_MessageRemoveEnemy message)
        {
            if (bossIds == null)
            {
                return;
            }
            for (int i = 0; i < bossIds.Length; i++)
            {
                if (message.EnemyId == bossIds[i])
                {
                    totalDead++;
                }
            }
            // The threshold is the larger of the recorded boss count and TotalBosses. With 3 ids
            // recorded and TotalBosses 2, kills 1 and 2 post progress and the third completes the
            // mission.
            completed = false;
            // The mission completes only once at least TotalBosses recorded bosses are dead.
            if (totalDead < Math.Max(bossIds.Length, totalBosses))
            {
                if (totalBosses == 1)
                {
                    // Single-boss missions always post progress 0, in line with the 0 total given
                    // to the HUD.
                    messageUpdateMission.SetData(0, id, 0);
                }
                else
                {
                    messageUpdateMission.SetData(0, id, (uint)totalDead);
                }
                EG_MessagesController<EG_MessageUpdateMission>.Post((int)GameEnums.MessageTypes.MissionUpdateUI, messageUpdateMission);
            }
            else
            {
                // The observer is detached first, so later removals neither recount nor repost;
                // completed then stays true until Destroy or OnRestart.
                EG_MessagesController<EG_MessageRemoveEnemy>.RemoveObserver((int)GameEnums.MessageTypes.RemoveEnemy, OnRemoveEnemyBossDestroyedClbck);
                completed = true;
                messageCompletedMission.SetData(0, id, credits);
                EG_MessagesController<EG_MessageCompletedMission>.Post((int)GameEnums.MessageTypes.MissionCompletedUI, messageCompletedMission);
            }
        }
        #endregion
    }
}
