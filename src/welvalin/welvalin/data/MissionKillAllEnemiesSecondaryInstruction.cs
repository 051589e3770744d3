/*
 * Runs a secondary mission that completes when counted enemy removals reach the level's enemy
 * total, summed from TotalEnemies messages. It is added to the HUD's secondary list rather than
 * the main one, and completion is posted as a secondary completed-mission message with the
 * credits. ExecuteInstruction finishes through a 0.06-second timer, and CheckInstruction reports
 * the completed flag. Init must run first so that the HUD screen is cached.
 */
namespace welvalin.welvalin.data
{
    using System;
    using System.Collections.Generic;
    using UnityEngine;
    using global::welvalin.welvalin.core;
    using global::welvalin.welvalin.util;

    
    [Serializable]
    public class MissionKillAllEnemiesSecondaryInstruction : Instruction
    {
        private GameplayController gameplayController;
        private GameHudScreen hudScreen;
        private string message;
        private uint totalEnemiesKilled;
        /// <summary>
        /// Accumulated over all TotalEnemies messages and kept through OnRestart; for example, two
        /// messages of 4 and 6 give 10.
        /// </summary>
        private uint totalEnemiesInLevel;
        private readonly uint id;
        private readonly uint credits;
        private bool completed;

        private EG_MessageCompletedMission messageCompletedMission = new EG_MessageCompletedMission();

        public MissionKillAllEnemiesSecondaryInstruction()
        { }

        /// <summary>
        /// Handlers are registered before parsing; uint.Parse throws if the id or credits parameter
        /// is not an unsigned number.
        /// </summary>
        public MissionKillAllEnemiesSecondaryInstruction(List<string> parameters) : base(parameters)
        {
            EG_MessagesController<EG_MessageNumberOfEnemiesInLevel>.AddObserver((uint)GameEnums.MessageTypes.TotalEnemies, this.OnTotalEnemiesInLevel);
            EG_MessagesController<EG_MessageRemoveEnemy>.AddObserver((uint)GameEnums.MessageTypes.RemoveEnemy, this.OnRemoveEnemyClbck);
            id = uint.Parse(this.parameters[Constants.ParametersToParse.Id].ToString());
            credits = uint.Parse(this.parameters[Constants.ParametersToParse.Credits].ToString());
            message = this.parameters[Constants.ParametersToParse.Mission].ToString();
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

        public override bool CheckInstruction()
        {
            return completed;
        }

        public override bool ExecuteInstruction()
        {
            hudScreen.AddSecondaryMission(EG_Singleton<EG_Core>.GetInstance().GetString(this.message), this.id, 0);

            EG_Singleton<EG_Core>.GetInstance().StartTimer(0.06f, this, (cacheAction) =>
            {
                (cacheAction.Context as MissionKillAllEnemiesSecondaryInstruction).ExecuteStoredResults();
            });

            return true;
        }

        public override void Destroy()
        {
            EG_MessagesController<EG_MessageNumberOfEnemiesInLevel>.RemoveObserver((uint)GameEnums.MessageTypes.TotalEnemies, this.OnTotalEnemiesInLevel);
            EG_MessagesController<EG_MessageRemoveEnemy>.RemoveObserver((uint)GameEnums.MessageTypes.RemoveEnemy, this.OnRemoveEnemyClbck);
            base.Destroy();
        }

        /// <summary>
        /// Resets the kills and the flag, but keeps the enemy total.
        /// </summary>
        public override void OnRestart()
        {
            base.OnRestart();
            totalEnemiesKilled = 0;
            completed = false;
        }

        public override void ExecuteStoredResults()
        {
            if (this.onCompleteInstruction != null)
            {
                this.onCompleteInstruction(this);
                this.onCompleteInstruction = null;
            }
        }

        /// <summary>
        /// Returns early after completion, so the secondary completion message is posted only once
        /// per run.
        /// </summary>
        private void OnRemoveEnemyClbck(EG_MessageRemoveEnemy message)
        {
            if (completed)
            {
                return;
            }

            // Only removals flagged CountThisEnemy raise the kill count.
            if (message.CountThisEnemy)
            {
                totalEnemiesKilled++;
            }

            // Checked on every removal message: with total and kills both 0 the first message
            // completes, and once kills pass a nonzero total without matching it, they cannot
            // match again.
            if (this.totalEnemiesInLevel == this.totalEnemiesKilled)
            {
                messageCompletedMission.SetData(0, id, credits);
                EG_MessagesController<EG_MessageCompletedMission>.Post((uint)GameEnums.MessageTypes.MissionSecondaryCompletedUI, messageCompletedMission);

                completed = true;
            }
        }

        /// <summary>
        /// Adds rather than assigns, so several messages build one level total.
        /// </summary>
        private void OnTotalEnemiesInLevel(EG_MessageNumberOfEnemiesInLevel message)
        {
            totalEnemiesInLevel += message.TotalEnemies;
        }
    }
}
