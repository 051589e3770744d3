using System.Collections.Generic;
using System.Linq;
using Host;
using UnityEngine;
using welvalin.welvalin.data;
using welvalin.welvalin.game;
using Xunit;

namespace Game.Tests
{
    public class AiTests
    {
        // An AI file as the game data could hold it, naming a decision and an action that the game
        // does not have next to ones it has.
        private const string UnknownNamesAi = @"{ ""AI"": [ { ""Id"": ""Wait"", ""States"": [
            { ""Id"": ""Activation"", ""Number"": 0,
              ""Decisions"": [ { ""ClassName"": ""AiDecisionNotInTheGame"", ""ParametersToParse"": [ ""TotalDecisions, 1"", ""ChangeToState0, Dead"" ] },
                               { ""ClassName"": ""AiDecisionAwake"", ""ParametersToParse"": [ ""TotalDecisions, 2"", ""ChangeToState0, Empty"", ""ChangeToState1, Waiting"" ] } ],
              ""Actions"": [ { ""ClassName"": ""AiActionNotInTheGame"" }, { ""ClassName"": ""AiActionStop"" } ] },
            { ""Id"": ""Waiting"", ""Number"": 1, ""Actions"": [ { ""ClassName"": ""AiActionStop"" } ] } ] } ] }";

        private readonly EnemiesController enemies = new EnemiesController();
        private readonly PoolGameController pool;

        // The core scene with the game data (plus the file above), and a level's PoolGameController
        // holding the enemy and weapon prefabs, as ActionInitData and ActionInitEnemyPool find them.
        public AiTests()
        {
            StandInEngine.Reset();
            TestCore.Build();
            DataDDBB data = DataDDBB.GetInstance();
            TextAsset[] aiFiles = (TextAsset[])Inspector.Get(data, "aiDataText");
            Inspector.Set(data, "aiDataText", aiFiles.Append(new TextAsset(UnknownNamesAi)).ToArray());
            data.BaseInit();

            GameObject spawnPoint = Scenes.NewObject("PoolSpawnPoint");
            spawnPoint.SetActive(true);
            GameObject poolObject = Scenes.NewObject("PoolGameController", typeof(PoolGameController));
            pool = Placeholders.Fill(poolObject.GetComponent<PoolGameController>(), 0);
            Inspector.Set(pool, "poolSpawnPoint", spawnPoint.transform);
            Inspector.Set(pool, "characterPrefabs", new[] { new PoolGameController.PrefabCharacters { NameType = "HeavyBot", prefab = LevelScene.NewCharacterPrefab("HeavyBot", GameEnums.GroupTypes.Enemies) } });
            Inspector.Set(pool, "prefabWeapons", new[] { LevelScene.NewWeaponPrefab("HeavyBotWeapon") });
            poolObject.SetActive(true);
            enemies.InitGame(null);
        }

        // As ActionInitEnemyPool fills a pool and GameplayController.OnSpawnEnemy starts an enemy from
        // it; the other pooled body stands in for the player that the enemy gets as its target.
        private EntityController Spawn(string className, GameEnums.BehaviourAITypes behaviour)
        {
            List<EntityData> data = DataDDBB.GetInstance().GetCharactersData.Where(entity => entity.GetClassName == className).Select(entity => entity.Clone()).ToList();
            pool.InitPool(1, 2, false, data, DataDDBB.GetInstance().GetEnemyCharacterAnimations);
            EntityController enemy = pool.GetControllerFromPool(className);
            enemies.Add(enemy);
            enemy.IOnRestart();
            enemy.IOnGamePaused(false);
            enemy.ISetStartingPoint(Vector3.zero, Vector3.forward);
            EntityController target = pool.GetControllerFromPool(className);
            target.transform.position = new Vector3(0f, 0f, 5f);
            enemy.IStart(-1, behaviour, 0.1f, true, true, target);
            return enemy;
        }

        // A frame of the level: the engine, then GameplayController's update of the enemies.
        private void Frames(int count)
        {
            for (int i = 0; i < count; i++)
            {
                StandInEngine.RunFrame(0.05f);
                enemies.IOnUpdate();
            }
        }

        [Fact]
        public void AwakeDecisionMovesToTheStateItsParametersName()
        {
            EntityController enemy = Spawn("HeavyBotNormal", GameEnums.BehaviourAITypes.PatrolCloseDistance);
            Frames(6);
            Assert.Equal("Activation", enemy.GetBehaviour.CurrentState.StateName);
            Frames(6);
            Assert.Equal("TakeAction", enemy.GetBehaviour.CurrentState.StateName);
        }

        [Fact]
        public void UnknownDecisionAndActionNamesAreSkippedAndTheStateStillRuns()
        {
            EntityController enemy = Spawn("HeavyBotNormal", GameEnums.BehaviourAITypes.Wait);
            Frames(12);
            Assert.Equal("Waiting", enemy.GetBehaviour.CurrentState.StateName);
        }
    }
}
