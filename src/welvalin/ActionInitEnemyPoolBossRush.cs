/*
 * Boot step that sizes the enemy pools for the boss rush level from the spawners present in the
 * scene. DoStart collects the three spawner kinds, and CreatePool sends each non-empty list to its
 * builder. Each builder merges spawner entries by enemy type string into ParsedEnemiesType totals
 * and scales the totals. It then clones the matching EntityData and hands it to the
 * PoolGameController found in the scene. The controller is kept in a field because DoStart finds
 * it once and all three builders use it. Complete runs afterwards from a 0.5 timer callback.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using welvalin.welvalin.core;
using welvalin.welvalin.data;
using welvalin.welvalin.game;
using welvalin.welvalin.parsedata;
using welvalin.welvalin.util;
using UnityEngine;

namespace welvalin
{
    [System.Serializable]
    public class ActionInitEnemyPoolBossRush : EG_BootAction
    {
        /// <summary>
        /// One message instance is reused for every post, and SetData overwrites its data before
        /// each post.
        /// </summary>
        private EG_MessageNumberOfEnemiesInLevel messageTotalEnemies = new EG_MessageNumberOfEnemiesInLevel();
        /// <summary>
        /// Passed unchanged as the first argument of every InitPool call made by the three
        /// builders.
        /// </summary>
        private readonly int levelNumber = 5;
        
        /// <summary>
        /// Assigned in DoStart before CreatePool runs. The builders use it without a null check.
        /// </summary>
        PoolGameController poolGameController ;
        
        protected override void DoStart()
        {
            poolGameController = UnityEngine.Object.FindObjectOfType<PoolGameController>();

            // These are copies of the found arrays. An empty list means the scene has no spawner
            // of that kind, and its pool is skipped.
            List<SpawnerEnemies> spawners = new List<SpawnerEnemies>();
            List<SpawnerEnemiesTrap> spawnersTrap = new List<SpawnerEnemiesTrap>();
            List<DestructableSpawner> spawnersDestructable = new List<DestructableSpawner>();

            SpawnerEnemies[] objOfType = UnityEngine.Object.FindObjectsOfType<SpawnerEnemies>();

            for (int i = 0; i < objOfType.Length; i++)
            {
                spawners.Add(objOfType[i]);
            }

            SpawnerEnemiesTrap[] objOfTypeTrap = UnityEngine.Object.FindObjectsOfType<SpawnerEnemiesTrap>();

            for (int i = 0; i < objOfTypeTrap.Length; i++)
            {
                spawnersTrap.Add(objOfTypeTrap[i]);
            }

            DestructableSpawner[] objOfTypeDestructable = UnityEngine.Object.FindObjectsOfType<DestructableSpawner>();

            for (int i = 0; i < objOfTypeDestructable.Length; i++)
            {
                spawnersDestructable.Add(objOfTypeDestructable[i]);
            }

            // Character data and enemy animations come from the DataDDBB singleton, and all three
            // builders share them.
            CreatePool(spawners, spawnersTrap, spawnersDestructable, 
                EG_Singleton<DataDDBB>.GetInstance().GetCharactersData,
                EG_Singleton<DataDDBB>.GetInstance().GetEnemyCharacterAnimations);
            
            
            // Complete is deferred to a 0.5 timer. The action passes itself as the timer context,
            // and the callback casts it back to reach the private Wait.
            EG_Singleton<EG_Core>.GetInstance().StartTimer(0.5f, this, cacheAction =>
            {
                (cacheAction.Context as ActionInitEnemyPoolBossRush).Wait();
            });
        }

        private void Wait()
        {
            Complete();
        }


        private void CreatePool(List<SpawnerEnemies> spawners, List<SpawnerEnemiesTrap> spawnersTrap, List<DestructableSpawner> spawnersDestructable, 
            ReadOnlyCollection<EntityData> enemiesDataBase,
            ReadOnlyCollection<ControllersAnimationParseJsonData> animations)
        {
            // Each builder reads element 0 unconditionally, so these Count checks keep an empty
            // list from throwing ArgumentOutOfRangeException. Pools are built in the order
            // enemies, destructables, traps.
            if (spawners.Count != 0)
            {
                CreateEnemiesPool(spawners, enemiesDataBase, animations);
            }

            if (spawnersDestructable.Count != 0)
            {
                CreateDestructablePool(spawnersDestructable, enemiesDataBase, animations);
            }

            if (spawnersTrap.Count != 0)
            {
                CreateTrapPool(spawnersTrap, enemiesDataBase, animations);
            }
        }
        
        private void CreateEnemiesPool( List<SpawnerEnemies> spawners, ReadOnlyCollection<EntityData> enemiesDataBase,
            ReadOnlyCollection<ControllersAnimationParseJsonData> animations)
        {
            // Holds one entry per distinct type with summed counts. Example: spawners Orc 3, Orc 2
            // and Bat 4 merge to Orc 5 and Bat 4.
            List<ParsedEnemiesType> enemyTypes = new List<ParsedEnemiesType>();

            // The first spawner seeds the list, so the merge loop below starts at index 1.
            SpawnerEnemies spTmp =  spawners[0];
            AddEnemyToPool(spTmp, ref enemyTypes);

            for (int i = 1; i < spawners.Count; i++)
            {
                SpawnerEnemies sp = spawners[i];

                bool found = false;
                for (int j = 0; j < enemyTypes.Count; j++)
                {
                    // Types are matched by exact string equality, so names that differ only in
                    // case stay separate entries.
                    if (enemyTypes[j].EnemyType.Equals(sp.GetEnemyType()))
                    {
                        enemyTypes[j].TotalToAppear += sp.GetTotalEnemies();
                        found = true;
                        break;
                    }
                }

                if (!found)
                {
                    AddEnemyToPool(sp, ref enemyTypes);
                }
            }

            for (int i = 0; i < enemyTypes.Count; i++)
            {
                
                // The total-enemies message carries the merged count before any doubling, and one
                // message is posted per distinct type. Example: Orc 5 is posted as 5 and then
                // pooled as 10.
                messageTotalEnemies.SetData(0, (uint)enemyTypes[i].TotalToAppear);
                EG_MessagesController<EG_MessageNumberOfEnemiesInLevel>.Post((int) GameEnums.MessageTypes.TotalEnemies, messageTotalEnemies);

                // Contains is case-sensitive, so only type names that hold "Boss" in that exact
                // casing keep their count. Every other type gets twice as many pooled instances as
                // the spawners report.
                if (!enemyTypes[i].EnemyType.Contains("Boss"))
                {
                    enemyTypes[i].TotalToAppear *= 2;
                }
                
                // Only the first EntityData whose class name matches is cloned, so this list holds
                // zero or one entry. When nothing matches, InitPool receives an empty list.
                List<EntityData> entity = new List<EntityData>(100);
                ParsedEnemiesType type = enemyTypes[i];
                
                for (int j = 0; j < enemiesDataBase.Count; j++)
                {
                    if (enemiesDataBase[j].GetClassName.Equals(type.EnemyType))
                    {
                        entity.Add(enemiesDataBase[j].Clone());
                        break;
                    }
                }
                
                // The user's completed-levels value is read from DataDDBB again on every InitPool
                // call.
                poolGameController.InitPool(levelNumber, type.TotalToAppear,
                    EG_Singleton<DataDDBB>.GetInstance().GetCurrentUserData.GetUser.GetLevel.GetAllLevelsCompleted,
                    entity, animations);
            }
        }

        private void CreateDestructablePool(List<DestructableSpawner> destructables, ReadOnlyCollection<EntityData> enemiesDataBase,
            ReadOnlyCollection<ControllersAnimationParseJsonData> animations)
        {
            List<ParsedEnemiesType> enemyTypes = new List<ParsedEnemiesType>();

            // The first destructable spawner adds each of its groups as its own entry without
            // merging. Two groups of the same type on that spawner therefore become two entries.
            DestructableSpawner spTmp =  destructables[0];
            AddEnemyToPool(spTmp, ref enemyTypes);
            
            for (int i = 1; i < destructables.Count; i++)
            {
                DestructableSpawner sp = destructables[i];

                // A destructable spawner has GetTotalGroups groups, each with its own type and
                // count, so merging is done per group rather than per spawner.
                for (int j = 0; j < sp.GetTotalGroups; j++)
                {
                    bool found = false;
                    for (int k = 0; k < enemyTypes.Count; k++)
                    {

                        // There is no break here, so the count is added to every entry with this
                        // type. This matters when the first spawner left duplicate entries.
                        if (enemyTypes[k].EnemyType.Equals(sp.GetEnemyType(j)))
                        {
                            enemyTypes[k].TotalToAppear += sp.GetTotalEnemies(j);
                            found = true;
                        }
                    }

                    if (!found)
                    {
                        AddEnemyToPool(sp, j, ref enemyTypes);
                    }
                   
                }
            }

            for (int i = 0; i < enemyTypes.Count; i++)
            {
                // Destructable totals are quadrupled, and no enemy-count message is posted for
                // them. Example: groups of 2 and 3 of one type merge to 5 and pool 20.
                enemyTypes[i].TotalToAppear *= 4;
                
                List<EntityData> entity = new List<EntityData>(100);
                ParsedEnemiesType type = enemyTypes[i];
                
                for (int j = 0; j < enemiesDataBase.Count; j++)
                {
                    if (enemiesDataBase[j].GetClassName.Equals(type.EnemyType))
                    {
                        entity.Add(enemiesDataBase[j].Clone());
                        break;
                    }
                }
                
                poolGameController.InitPool(levelNumber, type.TotalToAppear,
                    EG_Singleton<DataDDBB>.GetInstance().GetCurrentUserData.GetUser.GetLevel.GetAllLevelsCompleted,
                    entity, animations);
            }
        }
        
        private void CreateTrapPool(List<SpawnerEnemiesTrap> spawnersTrap, 
            ReadOnlyCollection<EntityData> enemiesDataBase,
            ReadOnlyCollection<ControllersAnimationParseJsonData> animations)
        {
            List<ParsedEnemiesType> enemyTypes = new List<ParsedEnemiesType>();

            SpawnerEnemiesTrap spTmp =  spawnersTrap[0];
            AddEnemyToPool(spTmp, ref enemyTypes);

            for (int i = 1; i < spawnersTrap.Count; i++)
            {
                SpawnerEnemiesTrap sp = spawnersTrap[i];

                bool found = false;
                for (int j = 0; j < enemyTypes.Count; j++)
                {
                    if (enemyTypes[j].EnemyType.Equals(sp.GetEnemyType()))
                    {
                        enemyTypes[j].TotalToAppear += sp.GetTotalEnemies();
                        found = true;
                        break;
                    }
                }

                if (!found)
                {
                    AddEnemyToPool(sp, ref enemyTypes);
                }
            }

            for (int i = 0; i < enemyTypes.Count; i++)
            {
                // Trap totals are doubled for every type, including names containing "Boss", and
                // no count message is posted.
                enemyTypes[i].TotalToAppear *= 2;
                
                List<EntityData> entity = new List<EntityData>(100);
                ParsedEnemiesType type = enemyTypes[i];
                
                for (int j = 0; j < enemiesDataBase.Count; j++)
                {
                    if (enemiesDataBase[j].GetClassName.Equals(type.EnemyType))
                    {
                        entity.Add(enemiesDataBase[j].Clone());
                        break;
                    }
                }


                poolGameController.InitPool(levelNumber, type.TotalToAppear,
                    EG_Singleton<DataDDBB>.GetInstance().GetCurrentUserData.GetUser.GetLevel.GetAllLevelsCompleted,
                    entity, animations);
            }
        }

        /// <summary>
        /// Appends a new entry with this spawner's type and count. It is called for the seeding
        /// spawner and whenever a later spawner's type has no entry yet.
        /// </summary>
        private void AddEnemyToPool(SpawnerEnemies sp, ref  List<ParsedEnemiesType> enemiesFound)
        {
            ParsedEnemiesType newEnemy = new ParsedEnemiesType();
            newEnemy.EnemyType = sp.GetEnemyType();
            newEnemy.TotalToAppear = sp.GetTotalEnemies();
            enemiesFound.Add(newEnemy);
        }
        
        private void AddEnemyToPool(SpawnerEnemiesTrap sp, ref  List<ParsedEnemiesType> enemiesFound)
        {
            ParsedEnemiesType newEnemy = new ParsedEnemiesType();
            newEnemy.EnemyType = sp.GetEnemyType();
            newEnemy.TotalToAppear = sp.GetTotalEnemies();
            enemiesFound.Add(newEnemy);
        }
        
        /// <summary>
        /// Appends one entry per group without checking for types already in the list.
        /// </summary>
        private void AddEnemyToPool(DestructableSpawner sp, ref  List<ParsedEnemiesType> enemiesFound)
        {
            for (int i = 0; i < sp.GetTotalGroups; i++)
            {
               ParsedEnemiesType newEnemy = new ParsedEnemiesType();
              newEnemy.EnemyType = sp.GetEnemyType(i);
              newEnemy.TotalToAppear = sp.GetTotalEnemies(i);
              enemiesFound.Add(newEnemy);
            }
        }
        /// <summary>
        /// Appends only the group at the given position of the spawner.
        /// </summary>
        private void AddEnemyToPool(DestructableSpawner sp, int position, ref  List<ParsedEnemiesType> enemiesFound)
        {
            ParsedEnemiesType newEnemy = new ParsedEnemiesType();
            newEnemy.EnemyType = sp.GetEnemyType(position);
            newEnemy.TotalToAppear = sp.GetTotalEnemies(position);
            enemiesFound.Add(newEnemy);
        }
        
        /// <summary>
        /// This must stay a class. The builders change TotalToAppear through the list indexer,
        /// which works only because the indexer returns a reference; with a struct, those += lines
        /// would not compile.
        /// </summary>
        class ParsedEnemiesType
        {
            public int TotalToAppear;
            public string EnemyType = String.Empty;
        }
    }
}
