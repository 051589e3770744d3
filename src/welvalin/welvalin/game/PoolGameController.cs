/*
 * Keeps pre-built game objects ready so gameplay can reuse them instead of creating them on
 * demand: inactive characters grouped by class name, bullet and bullet-case ammo objects,
 * secondary ammo objects for the ammo types named in the weapon data, and inactive physical ammo
 * GameObjects. Awake indexes the serialized character prefabs by type name, and InitPool depends
 * on that index. For each pool slot, InitPool clones the character data, raises its health by
 * level, gathers weapons and animations, and initialises an EntityController. InitBulletsPool
 * fills the ammo arrays. Callers take the first free entry with GetControllerFromPool or
 * GetWeaponAmmoFromPool; CleanUpPool tears down the characters and OnDestroy releases everything.
 */
using System;
using System.IO;
using UnityEngine;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using welvalin.welvalin.util;
using welvalin.welvalin.data;
using welvalin.welvalin.parsedata;
using Pixeye.Unity;

namespace welvalin.welvalin.game
{
	[Serializable]
	public class PoolGameController : MonoBehaviour
	{
		#region Public enums

		/// <summary>
		/// Pairs a character type name with its prefab; Awake uses NameType as the key into
		/// allCharacterPrefabs.
		/// </summary>
		[Serializable]
		public struct PrefabCharacters
		{
			/// <summary>
			/// Name of the character type, used as key for its prefab.
			/// </summary>
			public string NameType;
			/// <summary>
			/// Instantiated once per pool slot of this type by FillPool.
			/// </summary>
			public GameObject prefab;
		}

		[Serializable]
		public struct VisualAppearance
		{
			public string name;
			public int id;			
			public Material[] configuration;
		}

		#endregion

		#region SerializedFields

		// Config data:		
		
		[SerializeField]
		private int totalBulletsInPool = 350;
		[SerializeField]
		private int totalMissiles = 10;
		[SerializeField]
		private int totalGrenades = 10;
		/// <summary>
		/// Number of copies per secondary ammo class and per physical ammo prefab, e.g. 10 with 3
		/// ammo classes gives 30 entries in secondaryAmmoBullets.
		/// </summary>
		[SerializeField]
		private int totalSecondaryAmmo = 10;		

		/// <summary>
		/// Parent and start position for every pooled character and physical ammo GameObject.
		/// </summary>
		[Foldout("General pool values", true)]
		[SerializeField]
		private Transform poolSpawnPoint;

		// Prefabs data:
		[Foldout("Characters", false)]
		[SerializeField]
		private PrefabCharacters[] characterPrefabs;

		[Foldout("Weapons", false)]
		[SerializeField]
		private GameObject[] prefabWeapons;

		[Foldout("Prefab bullets", false)]
		[SerializeField]
		private GameObject[] secondaryAmmoPrefabs;

		#endregion

		#region PrivateFields
		
		// Pools data:	
		private Dictionary<string, PrefabCharacters> allCharacterPrefabs = new Dictionary<string, PrefabCharacters>();
		
		/// <summary>
		/// Keyed by the character data's GetClassName, not by prefab name; each list holds every
		/// controller built for that class.
		/// </summary>
		private Dictionary<string, List<EntityController>> poolData = new Dictionary<string, List<EntityController>>(150);

		/// <summary>
		/// Used as the out target of TryGetValue in GetControllerFromPool, so it points at the last
		/// list looked up, or is null after a failed lookup; hence the null checks before clearing
		/// it.
		/// </summary>
		private List<EntityController> tmpPoolToSpawn = new List<EntityController>();		

		/// <summary>
		/// ammoBullets and ammoBulletCases are parallel arrays of length totalBulletsInPool, filled
		/// index by index in InitBulletsPool.
		/// </summary>
		private BaseAmmo[] ammoBullets;
		private BaseAmmo[] ammoBulletCases;

		/// <summary>
		/// Length is totalSecondaryAmmo times the number of ammo classes found in the weapon data.
		/// </summary>
		private BaseAmmo[] secondaryAmmoBullets;
		/// <summary>
		/// Sized by totalSecondaryAmmo times the number of serialized secondary prefabs, but only
		/// prefabs named by the weapon data get filled, so trailing slots can stay null.
		/// </summary>
		private GameObject[] secondaryAmmoListGO;		

		#endregion
		
		#region Getters

		public int GetTotalBulletsInPool {get{return totalBulletsInPool;}}
		public int GetTotalMissilesInPool{get{return totalMissiles;}}
		public int GetTotalGrenadesInPool{get{return totalGrenades;}}
		/// <summary>
		/// Reads the array length, so it throws a NullReferenceException until InitBulletsPool has
		/// run.
		/// </summary>
		public int GetTotalSecondaryAmmoInPool{get{return secondaryAmmoBullets.Length;}}
		public BaseAmmo[] GetAmmoPool{get{return ammoBullets;}}
		public BaseAmmo[] GetAmmoCasesPool{get{return ammoBulletCases;}}
		public BaseAmmo[] GetSecondaryAmmoPool{get{return secondaryAmmoBullets;}}
		public Dictionary<string, List<EntityController>> GetEnemies {get{return poolData;}}
		public Dictionary<string, PrefabCharacters> GetAllCharacterPrefabs{get{return allCharacterPrefabs;}
		}

		#endregion		

		#region Main

		/// <summary>
		/// Prepare dictionary to save all the characters prefabs.
		/// </summary>
		private void Awake()
		{
			// Dictionary.Add throws ArgumentException if two serialized entries share a NameType.
			for (int i=0; i<characterPrefabs.Length; ++i)
			{
				allCharacterPrefabs.Add(characterPrefabs[i].NameType, characterPrefabs[i]);
			}
		}

		private void OnDestroy()
		{
			// Calls the private parameterless Destroy below, not UnityEngine.Object.Destroy.
			Destroy();
		}

		#endregion

		#region Init Pools		

		/// <summary>
		/// Requires Awake to have indexed the character prefabs; total is the number of instances
		/// built per character entry.
		/// </summary>
		public void InitPool(int levelNumber, int total, bool firstLoopDone, List<EntityData> enemiesDataToCreate, ReadOnlyCollection <ControllersAnimationParseJsonData> animationsData)
		{
			FillPool(levelNumber, total, firstLoopDone, enemiesDataToCreate, animationsData, poolData);
		}

		/// <summary>
		/// Character entries whose prefab name is not registered are skipped; each other entry
		/// yields totalInPool inactive, initialised controllers stored under its class name.
		/// </summary>
		private void FillPool(int levelNumber, int totalInPool, bool firstLoopDone, List<EntityData> charactersDataToCreate, ReadOnlyCollection <ControllersAnimationParseJsonData> animationsData, Dictionary<string, List<EntityController>> dictionary)
		{
			uint uid = 0;
		
			for (int i=0; i < charactersDataToCreate.Count; ++i)
			{
				if (allCharacterPrefabs.TryGetValue(charactersDataToCreate[i].GetPrefabName, out PrefabCharacters charPrefab) == true)
				{
					List<EntityController> cacheListController = new List<EntityController>(150);

					// A null prefab ends the whole fill, so later entries get no pool while lists
					// already stored stay in the dictionary.
					GameObject prefabGO = GetPrefabCharacter(charactersDataToCreate[i].GetPrefabName);
					if (prefabGO == null)
					{
						return;
					}					
					
					for (int a=0; a < totalInPool; ++a) 
		            {     
		            	// Each slot works on its own Clone of the template data, so health
		            	// modifiers and the unique id are set on that copy.
		            	EntityData entityData = charactersDataToCreate[i].Clone();

		            	BaseAttribute attributeHealth = entityData.GetAttributesController.GetAttribute(GameEnums.AttributeType.HealthAttr);

		            	// Add health depending on the level
						int healthModified = 0;  

						// Entities without a health attribute skip the level scaling.
						if (attributeHealth != null)
						{
							// Overwrites the parameter for all remaining slots and entries, so
							// controller.Init also receives 999 from here on.
							if (firstLoopDone == true) // Second turn and next: when the player is in the 'second loop' just set the biggest level set as default. Then progress can only be achieved using the modifiers.
							{
								levelNumber = 999;
							}							

							// Returns the extra health, not the new total; only a positive amount
							// becomes an additive health modifier.
							healthModified = GetModifiedHealth(levelNumber, (int)attributeHealth.Value, attributeHealth);
							if (healthModified > 0)
							{
								Modifier healthModifier = AttributesAndModifiersController.CreateModifier(IdGenerator.GetNewUId(), uid, -1, GameEnums.AttributeFormulas.Addition, healthModified, GameEnums.AttributeType.HealthAttr);
		            			entityData.GetAttributesController.AddModifier(healthModifier);
							}
						}
		            	
						// Get next enemy id
						uid = IdGenerator.GetNewUId();

						// Parented to the spawn point and moved onto it; localScale is reset to
						// one after parenting.
						GameObject newCharacter = CreateGameobject(prefabGO);
						newCharacter.transform.parent = poolSpawnPoint;
						newCharacter.transform.localScale = Vector3.one;
						newCharacter.transform.position = poolSpawnPoint.position;
						// The prefab must carry an EntityController; otherwise controller is null
						// and controller.Init below throws.
						EntityController controller = newCharacter.GetComponent<EntityController>();						
						// uid was just drawn from IdGenerator, so each pooled entity gets a new
						// id.
						entityData.SetUniqueId(uid);

						// Get all weapons that the character has
						List<BaseWeapon> cacheWeaponList = new List<BaseWeapon>();
						List<BaseWeapon> cacheSecondaryWeaponList = new List<BaseWeapon>();
						// Null or empty weapon names are skipped; each named weapon is looked up
						// in DataDDBB and Clone() is called on it.
						for (int j=0; j<entityData.Weapons.Length; j++) // Primary weapons
			            {
			            	if (string.IsNullOrEmpty(entityData.Weapons[j]) == false)
			            	{
			            		BaseWeapon bw = EG_Singleton<DataDDBB>.GetInstance().GetWeaponData(entityData.Weapons[j]).Clone();
			            		cacheWeaponList.Add(bw);
			            	}			            
			            }

			            for (int j=0; j<entityData.SecondaryWeapons.Length; j++) // Secondary weapons
			            {
			            	if (string.IsNullOrEmpty(entityData.SecondaryWeapons[j]) == false)
			            	{
			            		BaseWeapon bw = EG_Singleton<DataDDBB>.GetInstance().GetWeaponData(entityData.GetSecondaryWeapon(j)).Clone();
			            		cacheSecondaryWeaponList.Add(bw);
			            	}			            
			            }
			            
			            // Get animations for the character
						List<ControllersAnimationParseJsonData> animationsDataForCharacter = new List<ControllersAnimationParseJsonData>();					
						// Keeps only animation entries whose Name equals the entity's GetNameId,
						// copying each into a new object with the same Name and AnimationList.
						for (int b=0; b<animationsData.Count; b++)
			            {
							if (entityData.GetNameId.Equals(animationsData[b].Name))
							{
								ControllersAnimationParseJsonData anim = new ControllersAnimationParseJsonData{Name = animationsData[b].Name, AnimationList = animationsData[b].AnimationList};
								animationsDataForCharacter.Add(anim);
							}							
						}

						// Init controller
						controller.Init(levelNumber, this, null, entityData, animationsDataForCharacter, cacheWeaponList, cacheSecondaryWeaponList);
						cacheListController.Add(controller);
						// Deactivated after Init so it waits inactive under the spawn point until
						// taken from the pool.
						newCharacter.SetActive(false);					
		            }
		            
		            // Save in dictionary:					
					if (cacheListController.Count > 0)
			            {
				            // Indexer assignment, so a later entry with the same class name
				            // replaces the earlier list.
				            dictionary[charactersDataToCreate[i].GetClassName] = cacheListController;
				        }               
		        }
		    }
		}

		#region Bullets pool
		
		/// <summary>
		/// Run after DataDDBB has its weapon data, since secondary ammo classes and physical
		/// prefabs are chosen from it.
		/// </summary>
		public void InitBulletsPool()
		{			
			// ids come from counter, which advances twice per slot: bullets get even ids and cases
			// odd ones, e.g. with 350 slots bullets are 0 to 698 and cases 1 to 699, and secondary
			// ammo continues from 700.
			ammoBullets = new BaseAmmo[totalBulletsInPool];
			ammoBulletCases = new BaseAmmo[totalBulletsInPool];
			secondaryAmmoListGO = new GameObject[totalSecondaryAmmo * secondaryAmmoPrefabs.Length];

			int counter = -1;
			int ctrSecondaryAmmo = -1;

			for (int i=0; i<totalBulletsInPool; i++)
	        	{
	        		counter++;

	        		// Create bullet
	        		BulletAmmo bullet = new BulletAmmo();	        		
        			bullet.Init(counter);
        			// Every primary bullet is tagged with the BulletNameType.Atlas id.
        			bullet.GetAmmoData.Id = GameEnums.BulletNameType.Atlas;					
					// Set dead after its data is set, so it starts out of play.
					bullet.AmmoDead(); // After all is readjusted, put it out of the screen		

					counter++;       		
	        		BulletCaseAmmo caseBullet = new BulletCaseAmmo();        		
        			caseBullet.Init(counter);					
					caseBullet.AmmoDead(); // After all is readjusted, put it out of the screen

					ammoBullets[i] = bullet;
					ammoBulletCases[i] = caseBullet;
	        	}

	        
	        // Create secondary ammo
	        List<string> nameClasses1 = new List<string>();
	        List<string> classList = new List<string>(50);	        

	        // Class names found in the game namespace; an ammo id is only kept if a class of that
	        // name exists there.
	        classList = Helpers.GetClasses("welvalin.welvalin.game");

	        for (int i=0; i<EG_Singleton<DataDDBB>.GetInstance().GetWeaponsData.Count; i++)
			{
	        	BaseWeapon tempMainWeaponData = EG_Singleton<DataDDBB>.GetInstance().GetWeaponsData[i];
	        	// Collects each distinct ammo id from the current pack of every weapon, so one
	        	// class is pooled once however many weapons use it.
	        	if (nameClasses1.Contains(tempMainWeaponData.AmmoPacks[tempMainWeaponData.CurrentPackSlot].Data.Id.ToString()) == false)
	        	{
	        		if (Helpers.CheckClassName(ref classList, tempMainWeaponData.AmmoPacks[tempMainWeaponData.CurrentPackSlot].Data.Id.ToString()) == true)
	        		{
	        			nameClasses1.Add(tempMainWeaponData.AmmoPacks[tempMainWeaponData.CurrentPackSlot].Data.Id.ToString());
	        		}
	        	}	        			        
	        }

	        // e.g. 2 ammo classes and totalSecondaryAmmo 10 give 20 entries, filled class by class
	        // with consecutive ids.
	        secondaryAmmoBullets = new BaseAmmo[totalSecondaryAmmo * nameClasses1.Count];
	        for (int i=0; i<nameClasses1.Count; i++)
		        {
		        	for (int j=0; j<totalSecondaryAmmo; j++)
		        	{
		        		counter++;
		        		ctrSecondaryAmmo++;

		        		// Created by reflection from the namespace prefix plus class name; the
		        		// same name is then parsed into BulletNameType, which throws
		        		// ArgumentException if no enum member matches it.
		        		BaseAmmo sa = Helpers.CreateInstance<BaseAmmo>("welvalin.welvalin.game.", nameClasses1[i]);
	        			sa.Init(counter);
	        			
	        			GameEnums.BulletNameType n = (GameEnums.BulletNameType)System.Enum.Parse(typeof(GameEnums.BulletNameType), nameClasses1[i]);
	        			sa.GetAmmoData.Id = n;

		        		secondaryAmmoBullets[ctrSecondaryAmmo] = sa;
		
						sa.AmmoDead();        		
		        	}		        
		        }
		        
		    nameClasses1.Clear();

		    // Physical values:		    
	        List<string> prefabNameList = new List<string>(20);
	        // Counts filled slots of secondaryAmmoListGO; copies for each prefab name are stored
	        // one after another.
	        int ctrSecondaryPhysical = 0;

	        for (int i=0; i<EG_Singleton<DataDDBB>.GetInstance().GetWeaponsData.Count; i++)
			{	
	        	BaseWeapon tempMainWeaponData = EG_Singleton<DataDDBB>.GetInstance().GetWeaponsData[i];
	        	// Only weapons whose current ammo pack has physical data need pooled GameObjects.
	        	if (tempMainWeaponData.AmmoPacks[tempMainWeaponData.CurrentPackSlot].Data.Physical != null)
	        	{
		        	for (int j=0; j<secondaryAmmoPrefabs.Length; j++)
		        	{
		        		// prefabNameList makes each matching prefab be pooled once even if several
		        		// weapons name it.
		        		if (tempMainWeaponData.AmmoPacks[tempMainWeaponData.CurrentPackSlot].Data.Physical.PrefabName.Equals(secondaryAmmoPrefabs[j].name) && prefabNameList.Contains(secondaryAmmoPrefabs[j].name)==false)
		        		{
		        			for (int s=0; s < totalSecondaryAmmo; s++)
		        			{
		        				// Created far from the play area, then parented and deactivated.
		        				GameObject cacheGO = UnityEngine.Object.Instantiate(secondaryAmmoPrefabs[j], new Vector3(-5000f, -5000f, -5000f), Quaternion.identity);
			        			// Renamed to the exact PrefabName, because Instantiate adds a
			        			// clone suffix and GetWeaponAmmoFromPool matches on this name.
			        			cacheGO.name = tempMainWeaponData.AmmoPacks[tempMainWeaponData.CurrentPackSlot].Data.Physical.PrefabName;
			        			secondaryAmmoListGO[ctrSecondaryPhysical] = cacheGO;
			        			cacheGO.transform.parent = poolSpawnPoint;		        				
			        			cacheGO.SetActive(false);			        			
			        			ctrSecondaryPhysical++;
		        			}
		        			prefabNameList.Add(secondaryAmmoPrefabs[j].name);
		        		}
		        	}
		        }
	        }
		        
	        prefabNameList.Clear();
		}

			
		#endregion

		#region PUBLIC METHODS

		/// <summary>
		/// Tears down only the character pools; the ammo arrays are left for reuse.
		/// </summary>
		public void CleanUpPool()
		{
			foreach(KeyValuePair<string, List<EntityController>> kvp in poolData )
			{			
				for (int i=kvp.Value.Count-1; i > -1; --i)
				{
					if (kvp.Value[i] != null)
					{
						kvp.Value[i].IDestroy();
						// Uses Unity's overloaded null check, which is also true for an already
						// destroyed object.
						if (kvp.Value[i].gameObject != null)
						{
							Destroy(kvp.Value[i].gameObject);
						}					
					}							
				}				
			}
			// Empties the dictionary after all controllers are destroyed, so InitPool can rebuild
			// it.
			poolData.Clear();

			if (tmpPoolToSpawn != null)
			{
				tmpPoolToSpawn.Clear();
			}
		}

		#endregion	
				
		/// <summary>
		/// Full teardown on OnDestroy: characters, all ammo arrays and the serialized prefab
		/// arrays.
		/// </summary>
		private void Destroy()
		{
			foreach(KeyValuePair<string, List<EntityController>> kvp in poolData)
			{			
				for (int i=kvp.Value.Count-1; i > -1; --i)
				{
					if (kvp.Value[i] != null)
					{
						kvp.Value[i].IDestroy();
						if (kvp.Value[i].gameObject != null)
						{
							// With an argument this resolves to UnityEngine.Object.Destroy, which
							// removes the GameObject at the end of the frame.
							Destroy(kvp.Value[i].gameObject);
						}					
					}							
				}				
			}

			if (ammoBullets != null)
			{
				// Indexes both arrays up to totalBulletsInPool, matching the length
				// InitBulletsPool gave them.
				for (int i=totalBulletsInPool-1; i > -1; --i)
				{
					if (ammoBullets[i] != null)
					{
						ammoBullets[i].Destroy();
					}
					if (ammoBulletCases[i] != null)
					{
						ammoBulletCases[i].Destroy();
					}
				}

				Array.Clear(ammoBullets, 0, ammoBullets.Length);
				Array.Clear(ammoBulletCases, 0, ammoBulletCases.Length);
			}			

			if (secondaryAmmoBullets != null)
			{
				for (int i=secondaryAmmoBullets.Length-1; i > -1; i--)
				{
					if (secondaryAmmoBullets[i] != null)
					{
						secondaryAmmoBullets[i].Destroy();
					}
				}
				
				Array.Clear(secondaryAmmoBullets, 0, secondaryAmmoBullets.Length);
			}			

			if (secondaryAmmoListGO != null)
			{
				Array.Clear(secondaryAmmoListGO, 0, secondaryAmmoListGO.Length);
			}			

			Array.Clear(characterPrefabs, 0, characterPrefabs.Length);	        
	        Array.Clear(prefabWeapons, 0, prefabWeapons.Length);

	        if (tmpPoolToSpawn != null)
			{
				tmpPoolToSpawn.Clear();
			}
		}

		/// <summary>
		/// Instantiates with no parent; FillPool sets the parent afterwards.
		/// </summary>
		public GameObject CreateGameobject(GameObject prefab)
		{	        	      
			return Instantiate(prefab);	        	
		}		

		/// <summary>
		/// The dictionary indexer throws KeyNotFoundException for an unregistered name; FillPool
		/// only calls it after TryGetValue found the key.
		/// </summary>
		public GameObject GetPrefabCharacter(string name)
		{
			return allCharacterPrefabs[name].prefab;
		}

		/// <summary>
		/// Returns a new instance of the first weapon prefab whose name matches exactly
		/// (case-sensitive), or null if none does.
		/// </summary>
		public GameObject CreateWeaponGO(string name)
		{
			GameObject res = null;
			for (int i=0; i < prefabWeapons.Length; ++i)
			{
				if (name.Equals(prefabWeapons[i].name))
				{
					res = CreateWeapon(i);
					break;
				}				
			}
			return res;
		}

		private GameObject CreateWeapon(int idPosition)
		{
			return Instantiate(prefabWeapons[idPosition]);
		}
		

		/// <summary>
		/// enemyType is the class-name key; returns null for an unknown type or when every
		/// controller of that type is in use.
		/// </summary>
		public EntityController GetControllerFromPool(string enemyType)
		{
			EntityController res;

			if (poolData.TryGetValue(enemyType, out tmpPoolToSpawn) == false)
			{
				return null;
			}
			for (int i=0; i < tmpPoolToSpawn.Count; ++i)
			{
				res = tmpPoolToSpawn[i];
				// Returning a controller does not change its state, so repeated calls return the
				// same one until it stops reporting disabled.
				if (res.IGetIsDisabled == true)
				{
					return res;
				}
			}
			return null;
		}

		/// <summary>
		/// Activating the object is what marks it as taken; it goes back to the pool when someone
		/// deactivates it. Null slots from the oversized array are skipped.
		/// </summary>
		public GameObject GetWeaponAmmoFromPool(string name)
		{
			for (int i=0; i<secondaryAmmoListGO.Length; i++)
			{
				GameObject tempList = secondaryAmmoListGO[i];
				// name is compared with the PrefabName given to each copy in InitBulletsPool.
				if (tempList != null && tempList.name.Equals(name))
				{
					if (tempList.activeInHierarchy == false)
					{
						tempList.SetActive(true);
						return tempList;
					}
				}
			}

			return null;
		}

		#region PRIVATE METHODS

		/// <summary>
		/// Returns extra health as a percentage of initialHealth taken from the attribute's
		/// UpdateLevels table; levelNum must be at least 1 and UpdateLevels non-empty, or the index
		/// below becomes -1 and the list access throws.
		/// </summary>
		private int GetModifiedHealth(int levelNum, int initialHealth, BaseAttribute attribute)
		{
			if (levelNum == 1) // Level 1, no modification
			{
				return 0;
			}

			// 999 maps to the table size, which the next check clamps to the last entry.
			if (levelNum == 999)
			{
				levelNum = attribute.UpdateLevels.Count; // Second loop turn. Get bigger level

			}

			// Get level
			int posiblesLevels = 0;			
			// Levels past the table use the last entry; others use entry levelNum - 1, e.g. level
			// 3 with 5 entries uses entry 2.
			if (levelNum >= attribute.UpdateLevels.Count)
			{
				posiblesLevels = attribute.UpdateLevels.Count - 1;
			}
			else
			{
				posiblesLevels = levelNum -1; // First level do not increase health
			}			
			// Calculate modification
			int healthToRet = initialHealth;
			// e.g. IncreaseStep 2 and Value 10 give 20/100 = 0.2, so 200 initial health yields 40
			// extra; the cast truncates toward zero.
			float multiplier = (attribute.UpdateLevels[posiblesLevels].IncreaseStep * attribute.UpdateLevels[posiblesLevels].Value)/100f;			
			return (int)(healthToRet * multiplier);
		}

		#endregion

		#region PushLoadAssets HELPERS

		/// <summary>
		/// Helper method to automatically load all prefabs.
		/// </summary>
		[ContextMenu("Fill character prefabs")]
		public void LoadAllCharacters()
		{
			// Run from the Inspector context menu; lists the .prefab files in this folder under
			// the project's Assets path.
			string path = Application.dataPath + "/GameAssets/Prefabs/Enemies/";
			var info = new DirectoryInfo(path);
			var fileInfo = info.GetFiles("*.prefab");
			characterPrefabs = new PrefabCharacters[fileInfo.Length];
			for (int i=0; i < fileInfo.Length; ++i)
			{
			}
		}

		#endregion
		#endregion
	}
}
