using System.Collections.Generic;
using System.Linq;
using Host;
using UnityEngine;
using welvalin;
using welvalin.AI;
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
            EG_MessagesController<EG_MessageBossActivate>.ClearMessageTable();
            EG_MessagesController<EG_MessageChangeAiState>.ClearMessageTable();
            DataDDBB data = DataDDBB.GetInstance();
            TextAsset[] aiFiles = (TextAsset[])Inspector.Get(data, "aiDataText");
            Inspector.Set(data, "aiDataText", aiFiles.Append(new TextAsset(UnknownNamesAi)).ToArray());
            data.BaseInit();

            GameObject spawnPoint = Scenes.NewObject("PoolSpawnPoint");
            spawnPoint.SetActive(true);
            GameObject poolObject = Scenes.NewObject("PoolGameController", typeof(PoolGameController));
            pool = Placeholders.Fill(poolObject.GetComponent<PoolGameController>(), 0);
            Inspector.Set(pool, "poolSpawnPoint", spawnPoint.transform);
            Inspector.Set(pool, "characterPrefabs", new[] { Character("HeavyBot"), Character("MeleeBoss") });
            Inspector.Set(pool, "prefabWeapons", new[] { Weapon("HeavyBotWeapon"), Weapon("MeleeBossWeapon") });
            poolObject.SetActive(true);
            enemies.InitGame(null);
        }

        // An enemy prefab: the EntityController with its animator and body, and the attached
        // character holding the visuals, the weapon pivot and the obstacle.
        private static PoolGameController.PrefabCharacters Character(string name)
        {
            GameObject prefab = Scenes.NewObject(name, typeof(EntityController), typeof(Animator), typeof(Rigidbody));
            prefab.GetComponent<Animator>().runtimeAnimatorController = new RuntimeAnimatorController();
            GameObject attached = Scenes.NewChild(prefab, "Character", typeof(CharacterVisualsGameobject), typeof(CombatVisualConfigurations), typeof(ObstacleAI_Sphere));
            Placeholders.Fill(attached.GetComponent<CharacterVisualsGameobject>(), 0);
            CombatVisualConfigurations pivots = Placeholders.Fill(attached.GetComponent<CombatVisualConfigurations>(), 0);
            Inspector.Set(pivots, "weaponPivot", new[] { Scenes.NewChild(attached, "WeaponPivot").transform });
            Inspector.Set(prefab.GetComponent<EntityController>(), "characterAttachedGO", attached);
            return new PoolGameController.PrefabCharacters { NameType = name, prefab = prefab };
        }

        private static GameObject Weapon(string name)
        {
            GameObject weapon = Scenes.NewObject(name, typeof(WeaponGameobject));
            WeaponGameobject weaponObject = Placeholders.Fill(weapon.GetComponent<WeaponGameobject>(), 0);
            Inspector.Set(weaponObject, "attackPointTR", new[] { Scenes.NewChild(weapon, "AttackPoint").transform });
            return weapon;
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
        public void ShootActionFiresItsBurstAndPostsShootDone()
        {
            EntityController enemy = Spawn("HeavyBotNormal", GameEnums.BehaviourAITypes.PatrolCloseDistance);
            Frames(12);
            List<uint> done = new List<uint>();
            EG_MessagesController<EG_MessageShootDone>.AddObserver((int)GameEnums.MessageTypes.ShootDone, message => done.Add(message.EntityId));

            EG_MessageChangeAiState change = new EG_MessageChangeAiState();
            change.SetData(enemy.IGetId, Constants.AiStates.LogicAfterShooting);
            EG_MessagesController<EG_MessageChangeAiState>.Post((int)GameEnums.MessageTypes.ChangeAiState, change);
            Frames(15);

            Assert.Equal(new[] { enemy.IGetId }, done);
        }

        [Fact]
        public void MeleeBossAwakeDecisionPostsBossReadyAndOpensItsBossUi()
        {
            EntityController boss = Spawn("MeleeBossNormal", GameEnums.BehaviourAITypes.MeleeBoss);
            int ready = 0;
            List<EG_MessageOpenCloseBossUI> bossUi = new List<EG_MessageOpenCloseBossUI>();
            EG_MessagesController<EG_MessageBossReady>.AddObserver((int)GameEnums.MessageTypes.BossReady, message => ready++);
            EG_MessagesController<EG_MessageOpenCloseBossUI>.AddObserver((int)GameEnums.MessageTypes.OpenCloseBossUI, message => bossUi.Add(message));
            Frames(60);
            Assert.Equal(0, ready);

            EG_MessagesController<EG_MessageBossActivate>.Post((int)GameEnums.MessageTypes.BossActivate, new EG_MessageBossActivate());
            Frames(60);

            Assert.Equal(1, ready);
            EG_MessageOpenCloseBossUI open = Assert.Single(bossUi);
            Assert.Equal(boss.IGetId, open.SenderId);
            Assert.True(open.IsActive);
            Assert.Equal("BossPortrait1", open.BossImg);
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
