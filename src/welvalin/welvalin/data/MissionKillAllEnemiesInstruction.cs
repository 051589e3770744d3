/*
 * Runs a mission that completes when the number of counted enemy removals equals the level's enemy
 * total. The total is summed from every TotalEnemies message, and each RemoveEnemy message with
 * CountThisEnemy set adds one kill; the equality is checked after every removal message. Execution
 * adds the mission to the HUD with count 0 and finishes through a 0.06-second timer, while
 * CheckInstruction reports the completed flag. Init must run before ExecuteInstruction.
 */
namespace welvalin.welvalin.data
{
    using System;
    using System.Collections.Generic;
    using UnityEngine;
    using global::welvalin.welvalin.core;
    using global::welvalin.welvalin.util;

    
    [Serializable]
    public class MissionKillAllEnemiesInstruction : Instruction
    {
        private GameplayController gameplayController;
        private GameHudScreen hudScreen;
        private string message;
        private uint totalEnemiesKilled;
        /// <summary>
        /// Summed across all TotalEnemies messages and not reset by OnRestart. Example: messages of
        /// 5 and 3 give 8, and the eighth counted removal completes the mission.
        /// </summary>
        private uint totalEnemiesInLevel;
        private readonly uint id;
        private readonly uint credits;
        private bool completed;

        private EG_MessageCompletedMission messageCompletedMission = new EG_MessageCompletedMission();

        public MissionKillAllEnemiesInstruction()
        { }

        /// <summary>
        /// Both handlers are registered at construction, so enemy totals posted before execution
        /// are still added.
        /// </summary>
        public MissionKillAllEnemiesInstruction(List<string> parameters) : base(parameters)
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
            hudScreen.AddMission(EG_Singleton<EG_Core>.GetInstance().GetString(this.message), this.id, 0);

            EG_Singleton<EG_Core>.GetInstance().StartTimer(0.06f, this, (cacheAction) =>
            {
                (cacheAction.Context as MissionKillAllEnemiesInstruction).ExecuteStoredResults();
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
        /// Only the kill count and the flag reset; the level total keeps its accumulated value.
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

        private void OnRemoveEnemyClbck(EG_MessageRemoveEnemy message)
        {
            if (completed)
            {
                return;
            }

            // Removals without CountThisEnemy add nothing but still run the check below.
            if (message.CountThisEnemy)
            {
                totalEnemiesKilled++;
            }

            // The test is equality: with a total of 0 and no kills, the first removal message
            // completes the mission, and once a kill count passes the total without matching it,
            // it cannot match again.
            if (this.totalEnemiesInLevel == this.totalEnemiesKilled)
            {
                messageCompletedMission.SetData(0, id, credits);
                EG_MessagesController<EG_MessageCompletedMission>.Post((uint)GameEnums.MessageTypes.MissionCompletedUI, messageCompletedMission);

                completed = true;
            }
        }

        private void OnTotalEnemiesInLevel(EG_MessageNumberOfEnemiesInLevel message)
        {
            totalEnemiesInLevel += message.TotalEnemies;
        }
    }
}
