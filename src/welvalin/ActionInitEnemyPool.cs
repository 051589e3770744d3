/*
 * Boot step that builds the enemy pools for the current level from the spawners placed in the
 * scene. DoStart collects every SpawnerEnemies, SpawnerEnemiesTrap and DestructableSpawner, and
 * CreatePool passes each non-empty kind to its own builder. Each builder tallies spawn counts per
 * enemy type and scales the tally. It then clones the matching EntityData entry and asks
 * PoolGameController to init a pool of that size. The step completes 0.5 seconds after the pools
 * are requested.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;
using welvalin.welvalin.core;
using welvalin.welvalin.data;
using welvalin.welvalin.game;
using welvalin.welvalin.parsedata;
using welvalin.welvalin.util;

namespace welvalin
{
	//#####-----------------------------------------------------------
	[Serializable]
	public class ActionInitEnemyPool : EG_BootAction
	{
		/// <summary>
		/// Looked up once in DoStart and used by all three pool builders.
		/// </summary>
		PoolGameController poolGameController;

		//----------------------------------------------------------
		EG_MessageNumberOfEnemiesInLevel messageTotalEnemies = new EG_MessageNumberOfEnemiesInLevel();

		//----------------------------------------------------------
		int levelNumber;

		//----------------------------------------------------------
		protected override void DoStart()
		{
			poolGameController = UnityEngine.Object.FindObjectOfType<PoolGameController>();

			levelNumber = DataDDBB.GetInstance().GetCurrentUserData.GetUser.GetLevel.GetLevelNumber;

			// The found arrays are copied into lists; an empty list makes CreatePool skip that
			// kind of spawner.
			List<SpawnerEnemies> spawners = new List<SpawnerEnemies>();
			List<SpawnerEnemiesTrap> spawnersTrap = new List<SpawnerEnemiesTrap>();
			List<DestructableSpawner> spawnersDestructable = new List<DestructableSpawner>();
		
			SpawnerEnemies[] spEnemies = UnityEngine.Object.FindObjectsOfType<SpawnerEnemies>();

			for(int a=0; a<spEnemies.Length; a++)
			{				
				spawners.Add(spEnemies[a]);
			}

			SpawnerEnemiesTrap[] spEnemiesTrap = UnityEngine.Object.FindObjectsOfType<SpawnerEnemiesTrap>();
			for(int a=0; a<spEnemiesTrap.Length; a++)
			{
				spawnersTrap.Add(spEnemiesTrap[a]);
			}

			DestructableSpawner[] spEnemiesDestructable = UnityEngine.Object.FindObjectsOfType<DestructableSpawner>();
			for(int a=0; a<spEnemiesDestructable.Length; a++)
			{
				spawnersDestructable.Add(spEnemiesDestructable[a]);
			}

			this.CreatePool(spawners, spawnersTrap, spawnersDestructable, DataDDBB.GetInstance().GetCharactersData, DataDDBB.GetInstance().GetEnemyCharacterAnimations);

			EG_Singleton<EG_Core>.GetInstance().StartTimer(0.5F, this, delegate(EG_Timer cacheAction){
				(cacheAction.Context as ActionInitEnemyPool).Wait();
			});

		}

		//----------------------------------------------------------

		private void Wait()
		{
			this.Complete();
		}
		//----------------------------------------------------------

		private void CreatePool(List<SpawnerEnemies> spawners, List<SpawnerEnemiesTrap> spawnersTrap, List<DestructableSpawner> spawnersDestructable, ReadOnlyCollection<EntityData> enemiesDataBase, ReadOnlyCollection<ControllersAnimationParseJsonData> animations)
		{

			// Each builder reads index 0 without a check, so these Count tests keep an empty kind
			// away from its builder. Pools are requested in the order regular, destructable, trap.
			if(spawners.Count!=0)
			{
				this.CreateEnemiesPool(spawners, enemiesDataBase, animations);
			}

			if(spawnersDestructable.Count!=0)
			{
				this.CreateDestructablePool(spawnersDestructable, enemiesDataBase, animations);
			}

			if(spawnersTrap.Count!=0)
			{
				this.CreateTrapPool(spawnersTrap, enemiesDataBase, animations);
			}



		}

		//----------------------------------------------------------

		private void CreateEnemiesPool(List<SpawnerEnemies> spawners, ReadOnlyCollection<EntityData> enemiesDataBase, ReadOnlyCollection<ControllersAnimationParseJsonData> animations)
		{
			// Builds one record per distinct enemy type. For example, spawners A with 3, B with 2
			// and A with 4 give records A 7 and B 2.
			List<ParsedEnemiesType> enemiesFound = new List<ParsedEnemiesType>();

			// The first spawner seeds the list, so the merge loop starts from index 1.
			SpawnerEnemies primer = spawners[0];
			this.AddEnemyToPool(primer, ref enemiesFound);

			for(int a=1 ;a<spawners.Count; a++)
			{
				SpawnerEnemies sp = spawners[a];

				bool canBreak = false;
				for(int b=0; b<enemiesFound.Count; b++)
				{
					// Types match by exact string equality. On a match the count is added and the
					// search stops; otherwise a new record is appended.
					if(enemiesFound[b].EnemyType.Equals(sp.GetEnemyType()))
					{
						enemiesFound[b].TotalToAppear += sp.GetTotalEnemies();
						canBreak = true;
						break;
					}
				}

				if(!canBreak)
				{
					this.AddEnemyToPool(sp, ref enemiesFound);
				}
			}

			for(int a=0; a<enemiesFound.Count; a++)
			{
				// The total is posted before scaling, so listeners get the unscaled count, with 0
				// as the first SetData argument each time.
				messageTotalEnemies.SetData(0, (uint)enemiesFound[a].TotalToAppear);
				EG_MessagesController<EG_MessageNumberOfEnemiesInLevel>.Post((int)GameEnums.MessageTypes.TotalEnemies, messageTotalEnemies);

				// Types whose name contains Boss keep their count; all others are doubled, so A 7
				// becomes a pool of 14.
				if(!enemiesFound[a].EnemyType.Contains("Boss"))
				{
					enemiesFound[a].TotalToAppear *= 2;
				}

				// Only the first database entry whose class name equals the type is cloned, so
				// this list holds one entry, or none when no name matches.
				List<EntityData> cloneEnemiesDataBase = new List<EntityData>(100);
				ParsedEnemiesType k = enemiesFound[a];
				for(int b=0; b<enemiesDataBase.Count; b++)
				{
					if(enemiesDataBase[b].GetClassName.Equals(k.EnemyType))
					{
						cloneEnemiesDataBase.Add(enemiesDataBase[b].Clone());
						break;
					}
				}

				// One InitPool call per enemy type, also passing the user's GetAllLevelsCompleted
				// value.
				this.poolGameController.InitPool(this.levelNumber, k.TotalToAppear, DataDDBB.GetInstance().GetCurrentUserData.GetUser.GetLevel.GetAllLevelsCompleted, cloneEnemiesDataBase, animations);
			}
		}
		//----------------------------------------------------------

		private void CreateDestructablePool(List<DestructableSpawner> destructables, ReadOnlyCollection<EntityData> enemiesDataBase, ReadOnlyCollection<ControllersAnimationParseJsonData> animations)
		{
			// Each DestructableSpawner holds several groups, each with its own type and count, so
			// the tally runs over spawners and then over their groups.
			List<ParsedEnemiesType> enemiesFound = new List<ParsedEnemiesType>();

			DestructableSpawner primer = destructables[0];
			// Every group of the first spawner is appended as its own record, with no merging
			// among them.
			this.AddEnemyToPool(primer, ref enemiesFound);

			for(int a=1 ;a<destructables.Count; a++)
			{
				DestructableSpawner sp = destructables[a];

				for(int n=0; n<sp.GetTotalGroups; n++)
				{

					bool canBreak = false;

					for(int b=0; b<enemiesFound.Count; b++)
					{
						// This search does not stop at the first match, so the count is added to
						// every record of that type.
						if(enemiesFound[b].EnemyType.Equals(sp.GetEnemyType(n)))
						{
							enemiesFound[b].TotalToAppear += sp.GetTotalEnemies(n);
							canBreak = true;
						}
					}
					

					if(!canBreak)
					{
						this.AddEnemyToPool(sp, n, ref enemiesFound);
					}
				}
			}

			for(int a=0; a<enemiesFound.Count; a++)
			{

				// Destructable counts are multiplied by four for every type, Boss or not, so 5
				// becomes 20. No total-enemies message is posted here.
				enemiesFound[a].TotalToAppear *= 4;
				List<EntityData> cloneEnemiesDataBase = new List<EntityData>(100);
				ParsedEnemiesType k = enemiesFound[a];
				for(int b=0; b<enemiesDataBase.Count; b++)
				{
					
					if(enemiesDataBase[b].GetClassName.Equals(k.EnemyType))
					{
						cloneEnemiesDataBase.Add(enemiesDataBase[b].Clone());
						break;
					}
				}

				this.poolGameController.InitPool(this.levelNumber, k.TotalToAppear, DataDDBB.GetInstance().GetCurrentUserData.GetUser.GetLevel.GetAllLevelsCompleted, cloneEnemiesDataBase, animations);
			}
		}

		//----------------------------------------------------------

		private void CreateTrapPool(List<SpawnerEnemiesTrap> spawnersTrap, ReadOnlyCollection<EntityData> enemiesDataBase, ReadOnlyCollection<ControllersAnimationParseJsonData> animations)
		{
			List<ParsedEnemiesType> enemiesFound = new List<ParsedEnemiesType>();

			SpawnerEnemiesTrap primer = spawnersTrap[0];
			this.AddEnemyToPool(primer, ref enemiesFound);

			for(int a=1 ;a<spawnersTrap.Count; a++)
			{
				SpawnerEnemiesTrap sp = spawnersTrap[a];

				bool canBreak = false;
				for(int b=0; b<enemiesFound.Count; b++)
				{
					if(enemiesFound[b].EnemyType.Equals(sp.GetEnemyType()))
					{
						enemiesFound[b].TotalToAppear += sp.GetTotalEnemies();
						canBreak = true;
						break;
					}
				}

				if(!canBreak)
				{
					this.AddEnemyToPool(sp, ref enemiesFound);
				}
			}

			for(int a=0; a<enemiesFound.Count; a++)
			{

				// Trap counts are doubled for every type, with no Boss exception and no message
				// posted.
				enemiesFound[a].TotalToAppear *= 2 ;
				List<EntityData> cloneEnemiesDataBase = new List<EntityData>(100);
				ParsedEnemiesType k = enemiesFound[a];
				for(int b=0; b<enemiesDataBase.Count; b++)
				{
					
					if(enemiesDataBase[b].GetClassName.Equals(k.EnemyType))
					{
						cloneEnemiesDataBase.Add(enemiesDataBase[b].Clone());
						break;
					}
				}

				this.poolGameController.InitPool(this.levelNumber, k.TotalToAppear, DataDDBB.GetInstance().GetCurrentUserData.GetUser.GetLevel.GetAllLevelsCompleted, cloneEnemiesDataBase, animations);
			}
		}

		//----------------------------------------------------------

		private class ParsedEnemiesType
		{
			/// <summary>
			/// Summed spawn count for one type, scaled in place later and then used as the pool
			/// size.
			/// </summary>
			public int TotalToAppear;
			/// <summary>
			/// Compared by exact string match with spawner types and with EntityData class names.
			/// </summary>
			public string EnemyType = string.Empty;
		}

		//----------------------------------------------------------

		private void AddEnemyToPool(SpawnerEnemies sp, ref List<ParsedEnemiesType> enemiesFound)
		{
			// Each overload appends a new record and never merges it with an existing one.
			ParsedEnemiesType p = new ParsedEnemiesType();
			p.EnemyType = sp.GetEnemyType();
			p.TotalToAppear = sp.GetTotalEnemies();
			enemiesFound.Add(p);
		}

		//----------------------------------------------------------

		private void AddEnemyToPool(SpawnerEnemiesTrap sp, ref List<ParsedEnemiesType> enemiesFound)
		{
			ParsedEnemiesType p = new ParsedEnemiesType();
			p.EnemyType = sp.GetEnemyType();
			p.TotalToAppear = sp.GetTotalEnemies();
			enemiesFound.Add(p);
		}

		//----------------------------------------------------------

		private void AddEnemyToPool(DestructableSpawner sp, ref List<ParsedEnemiesType> enemiesFound)
		{
			// Appends one record per group, from index 0 up to GetTotalGroups.
			for(int a=0; a<sp.GetTotalGroups; a++)
			{
				ParsedEnemiesType p = new ParsedEnemiesType();
				p.EnemyType = sp.GetEnemyType(a);
				p.TotalToAppear = sp.GetTotalEnemies(a);
				enemiesFound.Add(p);
			}
		}

		//----------------------------------------------------------

		private void AddEnemyToPool(DestructableSpawner sp, int position, ref List<ParsedEnemiesType> enemiesFound)
		{
				// Appends a record for the single group at position; it is called when that
				// group's type was not found yet.
				ParsedEnemiesType p = new ParsedEnemiesType();
				p.EnemyType = sp.GetEnemyType(position);
				p.TotalToAppear = sp.GetTotalEnemies(position);
				enemiesFound.Add(p);
		}

		//----------------------------------------------------------

	}
}
