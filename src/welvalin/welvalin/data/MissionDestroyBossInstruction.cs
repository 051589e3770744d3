/*
 * Runs a mission to defeat the level's bosses: execution records the ids of all boss-type enemies,
 * adds the mission to the HUD and finishes through a short timer. Completion comes from
 * RemoveEnemy messages whose enemy id is a recorded boss. Partial progress posts mission updates.
 * The last boss posts the completed mission and blocks pausing, then after 2.5 seconds the game is
 * paused and the boss-killed HUD is shown, whose callback undoes the pause and the control lock. A
 * BossDead message removes all enemies while the mission is open, and Init must run before
 * ExecuteInstruction, which uses both cached references.
 */
namespace welvalin.welvalin.data
{
    using System;
    using System.Collections.Generic;
    using UnityEngine;
    using global::welvalin.welvalin.core;
    using global::welvalin.welvalin.util;

    [Serializable]
    public class MissionDestroyBossInstruction : Instruction
    {
        private GameplayController gameplayController;
        private bool completed;
        private readonly uint id;
        private readonly uint credits;
        /// <summary>
        /// Ids of boss-type enemies found by the lookup; null until ExecuteInstruction first runs,
        /// and removal messages are ignored while it is null.
        /// </summary>
        private uint[] bossIds;
        private int totalDead;
        /// <summary>
        /// Set once at least totalBosses bosses were found; until then each ExecuteInstruction call
        /// repeats the query and rebuilds bossIds.
        /// </summary>
        private bool lookupFinished;
        private readonly int totalBosses;
        private GameHudScreen hudScreen;
        private readonly string message;
        private EG_MessageCompletedMission messageCompletedMission = new EG_MessageCompletedMission();
        private EG_MessageUpdateMission messageUpdateMission = new EG_MessageUpdateMission();

        public MissionDestroyBossInstruction()
        { }

        /// <summary>
        /// uint.Parse and int.Parse throw if these parameters are not numbers.
        /// </summary>
        public MissionDestroyBossInstruction(List<string> parameters) : base(parameters)
        {
            EG_MessagesController<EG_MessageBossDead>.AddObserver((uint)GameEnums.MessageTypes.BossDead, this.OnBossDead);
            EG_MessagesController<EG_MessageRemoveEnemy>.AddObserver((uint)GameEnums.MessageTypes.RemoveEnemy, this.OnRemoveEnemyBossDestroyedClbck);
            id = uint.Parse(this.parameters[Constants.ParametersToParse.Id].ToString());
            credits = uint.Parse(this.parameters[Constants.ParametersToParse.Credits].ToString());

            totalBosses = int.Parse(this.parameters[Constants.ParametersToParse.TotalBosses].ToString());
            message = this.parameters[Constants.ParametersToParse.Mission].ToString();
        }

        public override bool CheckInstruction()
        {
            return completed;
        }

        public override bool ExecuteInstruction()
        {
            if (!lookupFinished)
            {
                List<EntityController> lookup = gameplayController.GetEnemiesController.GetAllEnemyByType(GameEnums.GroupTypes.Boss);
                bossIds = new uint[lookup.Count];
                for (int i = 0; i < lookup.Count; ++i)
                {
                    bossIds[i] = lookup[i].IGetId;
                }

                // Example: totalBosses 2 with one boss spawned leaves the flag false, so a later
                // call queries again.
                if (bossIds.Length >= totalBosses)
                {
                    lookupFinished = true;
                }
            }

            // A single boss is shown with count 0, while two bosses pass 2.
            int tmpTotalItems = totalBosses == 1 ? 0 : totalBosses;
            hudScreen.AddMission(EG_Singleton<EG_Core>.GetInstance().GetString(this.message), this.id, (uint)tmpTotalItems);

            EG_Singleton<EG_Core>.GetInstance().StartTimer(0.06f, this, (cacheAction) =>
            {
                (cacheAction.Context as MissionDestroyBossInstruction).ExecuteStoredResults();
            });

            return true;
        }

        public override void ExecuteStoredResults()
        {
            if (this.onCompleteInstruction != null)
            {
                this.onCompleteInstruction(this);
                this.onCompleteInstruction = null;
            }
        }

        public override void Destroy()
        {
            completed = false;
            EG_MessagesController<EG_MessageBossDead>.RemoveObserver((uint)GameEnums.MessageTypes.BossDead, this.OnBossDead);
            EG_MessagesController<EG_MessageRemoveEnemy>.RemoveObserver((uint)GameEnums.MessageTypes.RemoveEnemy, this.OnRemoveEnemyBossDestroyedClbck);
            base.Destroy();
        }

        public override void OnRestart()
        {
            base.OnRestart();
            // The removal handler unsubscribes itself on completion, so it is registered again
            // only in that case; otherwise it is still registered from the constructor.
            if (completed)
            {
                EG_MessagesController<EG_MessageRemoveEnemy>.AddObserver((uint)GameEnums.MessageTypes.RemoveEnemy, this.OnRemoveEnemyBossDestroyedClbck);
            }
            completed = false;
            totalDead = 0;
            // Clearing lookupFinished makes the next ExecuteInstruction query the bosses again.
            lookupFinished = false;
        }

        public override void Init()
        {
            if (!gameplayController)
            {
                GameplayScene gameplayScene = EG_Core.GetInstance().CurrentScene as GameplayScene;
                if (gameplayScene != null)
                {
                    gameplayController = gameplayScene.GameplayController;
                }
                else
                {
                    gameplayController = UnityEngine.Object.FindObjectOfType<GameplayController>();
                }
            }

            if (!hudScreen)
            {
                hudScreen = EG_Core.GetInstance().GetScreen<GameHudScreen>();
            }
        }

        private void OnBossDead(EG_MessageBossDead message)
        {
            if (completed)
                return;

            // Runs on every BossDead message until the mission is completed.
            gameplayController.GetEnemiesController.RemoveAllEnemies();
        }

        /// <summary>
        /// Each removal whose id matches a boss adds to totalDead; the count is reset on
        /// restart.
        /// </summary>
        private void OnRemoveEnemyBossDestroyedClbck(EG_MessageRemoveEnemy message)
        {            
            if (bossIds == null)
                return;

            // Counts matches within this one message; an id listed twice in bossIds adds two.
            int tmpHits = 0;
            for (int i = 0; i < bossIds.Length; ++i)
            {
                if (message.EnemyId == bossIds[i])
                {
                    totalDead++;
                    tmpHits++;
                }
            }

            completed = false;
            if (tmpHits == 0)
                return;

            // Example: with two boss ids, the first matching removal sets totalDead to 1 and posts
            // an update of 1 (or 0 when totalBosses is 1); the second reaches the array length and
            // completes.
            if (totalDead < bossIds.Length)
            {
                if (totalBosses == 1)
                {
                    messageUpdateMission.SetData(0, id, 0);
                }
                else
                {
                    messageUpdateMission.SetData(0, id, (uint)totalDead);
                }

                EG_MessagesController<EG_MessageUpdateMission>.Post((uint)GameEnums.MessageTypes.MissionUpdateUI, messageUpdateMission);
                return;
            }

            EG_MessagesController<EG_MessageUpdateMission>.Post((uint)GameEnums.MessageTypes.MissionUpdateUI, messageUpdateMission);

            // Unsubscribing here stops further removals from counting; OnRestart registers the
            // handler again.
            EG_MessagesController<EG_MessageRemoveEnemy>.RemoveObserver((uint)GameEnums.MessageTypes.RemoveEnemy, this.OnRemoveEnemyBossDestroyedClbck);

            completed = true;

            messageCompletedMission.SetData(0, id, credits);
            EG_MessagesController<EG_MessageCompletedMission>.Post((uint)GameEnums.MessageTypes.MissionCompletedUI, messageCompletedMission);

            // Pausing stays blocked from completion until OnBossKilledCompletedHud, covering the
            // 2.5-second wait and the boss-killed screen.
            gameplayController.SetGameCannotBePaused(true);
            EG_Singleton<EG_Core>.GetInstance().StartTimer(2.5f, this, (cacheAction) =>
            {
                (cacheAction.Context as MissionDestroyBossInstruction).BossKilledDelayedActions();
            });
        }

        /// <summary>
        /// Pauses the game and disables controls while the boss-killed HUD plays; the HUD calls
        /// OnBossKilledCompletedHud when it is done.
        /// </summary>
        private void BossKilledDelayedActions()
        {
            EG_Singleton<EG_Core>.GetInstance().GamePaused = true;
            gameplayController.DisableControls();

            hudScreen.ShowBossKilled(OnBossKilledCompletedHud);
        }

        /// <summary>
        /// Lifts the pause block and reverses both steps of BossKilledDelayedActions.
        /// </summary>
        private void OnBossKilledCompletedHud()
        {
            gameplayController.SetGameCannotBePaused(false);
            EG_Singleton<EG_Core>.GetInstance().GamePaused = false;
            gameplayController.EnableControls();
        }
    }
}
