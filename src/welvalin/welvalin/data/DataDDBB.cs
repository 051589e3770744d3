/*
 * Loads the game's static content from JSON text assets into in-memory lists and dictionaries,
 * then loads and saves the player's preferences and user profile. BaseInit must run first. It
 * builds a pool of 2000 modifiers, registers component class names with the component factory, and
 * parses levels, bosses, AI, animations, ammo packs, weapons, characters and flows, in an order
 * that lets weapons find their ammo packs. Lookup methods then search these lists linearly, and
 * the AI factory methods build decision and action objects by reflection. Loading a user is a
 * chain of callbacks: wait for DataManager, load and apply preferences, load the user save, and
 * create a new user when none exists.
 */
using welvalin.welvalin.parsedata;
using welvalin.welvalin.util;
using welvalin.welvalin.factory;
using ValriRix;
using Pixeye.Unity;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace welvalin.welvalin.data
{
    /// <summary>
    /// Single shared instance through EG_Singleton; the serialized TextAsset fields are assigned in
    /// the Unity inspector and read by BaseInit and its parse methods.
    /// </summary>
    public class DataDDBB : EG_Singleton<DataDDBB>
    {
        [Foldout("Animations", true)]
        [SerializeField] TextAsset characterAnimations;
        [SerializeField] TextAsset enemyAnimations;
        [Foldout("Components", true)]
        [SerializeField] TextAsset components;
        [SerializeField] TextAsset gameLevels;
        [SerializeField] TextAsset gameLevelsDemo;
        [SerializeField] TextAsset bossesData;
        [Foldout("Characters", false)]
        [SerializeField] TextAsset[] charactersTextList;
        [Foldout("Weapons", true)]
        [SerializeField] TextAsset[] weapons;
        [SerializeField] TextAsset[] ammo;
        [Foldout("AI data", false)]
        [SerializeField] TextAsset[] aiDataText;
        [Foldout("Flow data", false)]
        [SerializeField] TextAsset[] gameFlowsData;
        /// <summary>
        /// Save slot id passed to both the preferences load and the user save load;
        /// WaitForDataManager sets it before either load starts.
        /// </summary>
        int userId = 0;
        /// <summary>
        /// Class names found in the data namespace. CreateAIDecissions and CreateAIActions only
        /// instantiate names present here, so both return empty lists until BaseInit fills it.
        /// </summary>
        List<string> allDataClasses = new List<string>();
        /// <summary>
        /// BaseInit fills this with 2000 modifiers; the initial capacity of 1000 only sizes the
        /// first allocation, and the list grows past it.
        /// </summary>
        List<Modifier> modifiersPool = new List<Modifier>(1000);
        /// <summary>
        /// Flow steps keyed by LevelFlow Id; each list keeps the order in which files and entries
        /// were parsed.
        /// </summary>
        Dictionary<int, List<GameFlowActionsData>> allGameFlowPool = new Dictionary<int, List<GameFlowActionsData>>();

        List<EntityData> charactersData = new List<EntityData>();
        List<ControllersAnimationParseJsonData> playerCharacterAnimations = new List<ControllersAnimationParseJsonData>();
        List<ControllersAnimationParseJsonData> enemyCharacterAnimations = new List<ControllersAnimationParseJsonData>();

        List<global::welvalin.welvalin.game.BaseWeapon> weaponsData = new List<global::welvalin.welvalin.game.BaseWeapon>();
        List<global::welvalin.welvalin.game.AmmoPack> ammoPacksData = new List<global::welvalin.welvalin.game.AmmoPack>();
        List<AiStatesJsonData> aiData = new List<AiStatesJsonData>();
        /// <summary>
        /// One-shot callbacks: each is stored before an async load and cleared after it is invoked,
        /// so a later report from the same loader does not run it again.
        /// </summary>
        Action oncompleteLoadData;
        Action<bool> onLoadedUsers;
        Action onPreferencesLoaded;
        /// <summary>
        /// Replaced with a fresh default instance when loading preferences fails, and set to null
        /// in OnDestroy.
        /// </summary>
        GameDataOptions data = new GameDataOptions();
        UserDataStorage userDataOptions = new UserDataStorage();
        List<global::welvalin.welvalin.parsedata.LevelStructureJsonData> levelsStructureData = new List<LevelStructureJsonData>();
        List<global::welvalin.welvalin.parsedata.BossStructureJsonData> bossStructureData = new List<BossStructureJsonData>();
        /// <summary>
        /// Every save method sets this to true when DataManager is initialized; nothing in this
        /// class sets it back to false.
        /// </summary>
        public bool saveQueued = false;

        #region DYNAMIC DATA

        /// <summary>
        /// These return read-only wrappers over the live lists, so callers see later additions but
        /// cannot add or remove entries themselves.
        /// </summary>
        public System.Collections.ObjectModel.ReadOnlyCollection<string> GetAllDataClasses { get { return allDataClasses.AsReadOnly(); } }
        public System.Collections.ObjectModel.ReadOnlyCollection<global::welvalin.welvalin.game.AmmoPack> GetPacksData { get { return ammoPacksData.AsReadOnly(); } }
        public System.Collections.ObjectModel.ReadOnlyCollection<global::welvalin.welvalin.game.BaseWeapon> GetWeaponsData { get { return weaponsData.AsReadOnly(); } }
        public System.Collections.ObjectModel.ReadOnlyCollection<EntityData> GetCharactersData { get { return charactersData.AsReadOnly(); } }
        public System.Collections.ObjectModel.ReadOnlyCollection<ControllersAnimationParseJsonData> GetPlayerCharacterAnimations { get { return playerCharacterAnimations.AsReadOnly(); } }
        public System.Collections.ObjectModel.ReadOnlyCollection<ControllersAnimationParseJsonData> GetEnemyCharacterAnimations { get { return enemyCharacterAnimations.AsReadOnly(); } }
        public GameDataOptions GetDataOptions { get { return this.data; } }
        public UserDataStorage GetCurrentUserData { get { return userDataOptions; } }
        #endregion

        /// <summary>
        /// Returns the first pooled modifier whose IsModifierEnded reports true, scanning from
        /// index 0. Returns null when every modifier is still active, or when BaseInit has not
        /// filled the pool. The modifier stays in the pool, so the caller reuses that instance
        /// rather than getting a new one.
        /// </summary>
        public Modifier GetEmptyModifier()
        {
            for (int i = 0; i < modifiersPool.Count; i++)
            {
                Modifier modifier = modifiersPool[i];
                if (modifier.IsModifierEnded())
                {
                    return modifier;
                }
            }
            return null;
        }

        /// <summary>
        /// Always passes true to the base, whatever value the caller gives.
        /// </summary>
        protected override void Initialize(bool dontdestroy = false)
        {
            base.Initialize(true);
        }

        /// <summary>
        /// After this runs, GetDataOptions and GetCurrentUserData return null, because both backing
        /// fields are set to null rather than emptied.
        /// </summary>
        public override void OnDestroy()
        {
            base.OnDestroy();
            allDataClasses.Clear();
            modifiersPool.Clear();
            charactersData.Clear();
            playerCharacterAnimations.Clear();
            enemyCharacterAnimations.Clear();
            weaponsData.Clear();
            ammoPacksData.Clear();
            aiData.Clear();
            data = null;
            userDataOptions = null;
            allGameFlowPool.Clear();
            levelsStructureData.Clear();
            bossStructureData.Clear();
        }

        /// <summary>
        /// Must run before any lookup or load method. Calling it again appends a second copy of
        /// levels, bosses, AI, animations, ammo, weapons and flows, and adds another 2000
        /// modifiers; only the character list and class names are replaced.
        /// </summary>
        public void BaseInit()
        {
            allDataClasses = Helpers.GetClasses("welvalin.welvalin.data");
            uint characterIdUId;

            //Create pool of modifiers
            for (int i = 0; i < 2000; i++)
            {
                Modifier modifier = new Modifier();
                modifiersPool.Add(modifier);
            }

            // Character ids start at 1 and are shared across all character files; with two files
            // holding 3 and 2 characters, the ids become 1 to 5.
            characterIdUId = 1;

            charactersData = new List<EntityData>();
            
            // Components are parsed first so the component factory knows its class names before
            // anything else is parsed.
            ParseComponents(components.text);
            ParseLevels(gameLevels.text);
            ParseBosses(bossesData.text);
            ParseAIData(aiDataText);
            ParseCharacterAnimations(characterAnimations.text, playerCharacterAnimations);
            ParseCharacterAnimations(enemyAnimations.text, enemyCharacterAnimations);

            // Ammo packs must be parsed before weapons, because ParseWeaponsData looks up each
            // weapon's AmmoPackName in ammoPacksData.
            ParseAmmoPacks();
            ParseWeaponsData();

            ParseCharactersData(charactersTextList, ref characterIdUId);

            ParseFlowsData();
        }
        /// <summary>
        /// Entry point for loading a user. The chain runs through LoadPreferences,
        /// OnLoadedPreferencesCallback, OnPreferencesLoadedCallback, LoadUsersAsync, OnUserLoaded
        /// and OnUsersLoaded, and oncomplete is invoked at the end, after CreateUser has run if no
        /// save existed.
        /// </summary>
        public void LoadSavedPreferences(int id, System.Action oncomplete)
        {
            StartCoroutine(WaitForDataManager(id, oncomplete));
        }

        IEnumerator WaitForDataManager(int id, System.Action oncomplete)
        {
            // Polls DataManager once a second plus one extra frame per pass. If it is already
            // initialized, the loads start at once inside StartCoroutine.
            while (!DataManager.Instance.IsInitialized())
            {
                yield return new WaitForSeconds(1);
                yield return null;
            }

            // Stored here rather than passed along, because OnUserLoaded invokes it after the user
            // load reports back.
            oncompleteLoadData = oncomplete;
            userId=id;
            this.LoadPreferences(userId, OnPreferencesLoadedCallback);
        }
        /// <summary>
        /// Chains the user load after preferences, so audio and language settings are applied
        /// before user data is read.
        /// </summary>
        void OnPreferencesLoadedCallback()
        {
            LoadUsersAsync(OnUsersLoaded);
        }
        /// <summary>
        /// true means a saved user was loaded and nothing more is done. On false a new user is
        /// created from the first Players-group character.
        /// </summary>
        void OnUsersLoaded(bool value)
        {
            if (value)
            {
                return;
            }

            // Collects at most one character: the loop stops at the first entry in parse order
            // whose group type is Players.
            List<EntityData> characters = new List<EntityData>();
            for (int i = 0; i < GetCharactersData.Count; i++)
            {
                if (GetCharactersData[i].GetGroupType == GameEnums.GroupTypes.Players)
                {
                    characters.Add(EG_Singleton<DataDDBB>.GetInstance().GetCharactersData[i]);
                    break;
                }
            }
            // This throws if no character has the Players group type, since the list is then empty.
            CreateUser(characters[0]);
        }
        

        /// <summary>
        /// Appends each file's AI list to aiData in file order. A parse exception logs the file
        /// index and breaks the loop, so later files are not read while entries from earlier files
        /// stay.
        /// </summary>
        void ParseAIData(TextAsset[] files)
        {
            for (int j = 0; j < files.Length; j++)
            {
                TextAsset file = files[j];
                PARSERootAIData tempData = null;
                try
                {
                    tempData = JsonUtility.FromJson<PARSERootAIData>(file.text);
                }
                catch (Exception e)
                {
                    Debug.LogError("error parsing AI json number= " + j);
                    break;
                }

                for (int i = 0; i < tempData.AI.Count; i++)
                {
                    aiData.Add(tempData.AI[i]);
                }
            }

        }
        /// <summary>
        /// Sends the components' ClassName values, in file order, to FactoryComponents.Init. On a
        /// parse exception it logs and returns without initializing the factory here.
        /// </summary>
        void ParseComponents(string jsonfile)
        {
            PARSERootComponentsJsonData tempData = null;
            try
            {
                tempData = JsonUtility.FromJson<PARSERootComponentsJsonData>(jsonfile);
            }
            catch (Exception e)
            {
                Debug.LogError("error parsing components json");
                return;
            }

            int max = tempData.Components.Count;
            List<string> names = new List<string>();
            for (int i = 0; i < tempData.Components.Count; i++)
            {
                names.Add(tempData.Components[i].ClassName);
            }
            SetFactoryData(names);
        }
        /// <summary>
        /// Appends every level from the levels file. CreateUser and CreateEmptyUser pass this list
        /// to InitLevelProgression, so it must be filled before a user is created.
        /// </summary>
        void ParseLevels(string jsonfile)
        {
            PARSELevelStructureJsonData tempData = null;
            try
            {
                tempData = JsonUtility.FromJson<PARSELevelStructureJsonData>(jsonfile);
            }
            catch (Exception e)
            {
                Debug.LogError("error parsing levels json");
                return;
            }
            for (int j = 0; j < tempData.Levels.Count; j++)
            {
                levelsStructureData.Add(tempData.Levels[j]);
            }

        }
        /// <summary>
        /// Same pattern as ParseLevels, for bosses; the result also feeds InitLevelProgression.
        /// </summary>
        void ParseBosses(string jsonfile)
        {
            PARSEBossStructureJsonData tempData = null;
            try
            {
                tempData = JsonUtility.FromJson<PARSEBossStructureJsonData>(jsonfile);
            }
            catch (Exception e)
            {
                Debug.LogError("error parsing bosses json");
                return;
            }
            for (int j = 0; j < tempData.Bosses.Count; j++)
            {
                bossStructureData.Add(tempData.Bosses[j]);
            }

        }
        /// <summary>
        /// Builds one EntityData per character entry across all files. The shared id counter
        /// advances once per character, so ids keep counting across files.
        /// </summary>
        void ParseCharactersData(TextAsset[] files, ref uint characterIdCounter)
        {
            for (int j = 0; j < files.Length; j++)
            {
                TextAsset file = files[j];
                PARSERootCharactersJsonData tempData = null;
                try
                {
                    tempData = JsonUtility.FromJson<PARSERootCharactersJsonData>(file.text);
                }
                catch (Exception e)
                {
                    Debug.LogError("error parsing characters json number in list= " + file.name);
                    break;
                }
                for (int i = 0; i < tempData.Characters.Count; i++)
                {
                    EntityData initData = new EntityData();
                    // Each call gives every attribute a fresh id from IdGenerator, so two
                    // characters built from the same JSON still get distinct attribute ids.
                    List<BaseAttribute> attributes = ParseAttributes(tempData.Characters[i].Attributes);
                    List<string> componentsName = new List<string>();
                    GameEnums.GroupTypes groupType;
                    for (int k = 0; k < tempData.Characters[i].Components.Count; k++)
                    {
                        componentsName.Add(tempData.Characters[i].Components[k].ClassName);
                    }
                    // Enum.Parse sits outside the try, so a GroupType that is not a member name
                    // throws out of BaseInit.
                    groupType = (GameEnums.GroupTypes)Enum.Parse(typeof(GameEnums.GroupTypes), tempData.Characters[i].GroupType);
                    
                    // Split keeps spaces: "MachineGun,Plasma" gives two names, while "MachineGun,
                    // Plasma" gives " Plasma" with a leading space. A value with no comma yields a
                    // one-element array holding the whole string.
                    var weaponsSplit = tempData.Characters[i].Weapon.Split(','); //we divide weapons because we could have arrays of weapons
                    string[] primaryWeapons = new string[weaponsSplit.Length];
                    if (weaponsSplit != null)
                    {
                        for (int l = 0; l < weaponsSplit.Length; l++)
                        {
                            primaryWeapons[l] = weaponsSplit[l];
                        }
                    }
                    else
                    {
                        primaryWeapons[0] = tempData.Characters[i].Weapon;
                    }
                    // Secondary weapons are split the same way; names stay strings and are not
                    // matched against weaponsData here.
                    var secondaryWeaponSplit = tempData.Characters[i].SecondaryWeapon.Split(','); //we divide weapons because we could have arrays of weapons
                    string[] secondaryWeapons = new string[secondaryWeaponSplit.Length];
                    if (secondaryWeaponSplit != null)
                    {
                        for (int l = 0; l < secondaryWeaponSplit.Length; l++)
                        {
                            secondaryWeapons[l] = secondaryWeaponSplit[l];
                        }                        
                    }
                    
                    // characterIdCounter is passed before the increment, so this character gets
                    // the current value and the next one gets that value plus one.
                    initData.Init(groupType, tempData.Characters[i].Behaviour, tempData.Characters[i].ClassName, tempData.Characters[i].PrefabName, tempData.Characters[i].NameId, tempData.Characters[i].PortraitName, tempData.Characters[i].DetectionComponentName, characterIdCounter, primaryWeapons, secondaryWeapons, attributes, componentsName);
                    charactersData.Add(initData);
                    characterIdCounter++;
                }
            }
        }
        /// <summary>
        /// Shared by player and enemy animations; data is the list to append to. On failure it logs
        /// the whole JSON text and returns, leaving data unchanged.
        /// </summary>
        void ParseCharacterAnimations(string jsonfile, List<ControllersAnimationParseJsonData> data)
        {
            PARSERootAnimationControllersJsonData tempData = null;
            try
            {
                tempData = JsonUtility.FromJson<PARSERootAnimationControllersJsonData>(jsonfile);
            }
            catch (Exception e)
            {
                Debug.LogError("error parsing animations data json " + jsonfile);
                return;
            }

            int max = tempData.CharacterAnimations.Count;
            for (int i = 0; i < max; i++)
            {
                data.Add(tempData.CharacterAnimations[i]);
            }
        }
        /// <summary>
        /// Each weapon is created by reflection from "welvalin.welvalin.game." plus its ClassName,
        /// then given its core data and an ammo pack. A parse exception logs the file name and
        /// stops reading the remaining files.
        /// </summary>
        void ParseWeaponsData()
        {
            for (int j = 0; j < weapons.Length; j++)
            {
                TextAsset file = weapons[j];
                PARSERootJsonWeaponsData tempData = null;
                try
                {
                    tempData = JsonUtility.FromJson<PARSERootJsonWeaponsData>(file.text);
                }
                catch (Exception e)
                {
                    Debug.LogError("error parsing weapons data json " + file.name);
                    break;
                }
                for (int i = 0; i < tempData.Weapons.Count; i++)
                {
                    // Default pack, used when no parsed pack has a NameId equal to AmmoPackName;
                    // string.Equals makes the match case-sensitive.
                    global::welvalin.welvalin.game.AmmoPack ammoFound = new global::welvalin.welvalin.game.AmmoPack();
                    for (int j1 = 0; j1 < ammoPacksData.Count; j1++)
                    {
                        if (tempData.Weapons[i].AmmoPackName.Equals(ammoPacksData[j1].NameId))
                        {
                            // The first pack with a matching NameId wins, and the weapon receives
                            // its Clone result rather than the list entry itself.
                            ammoFound = ammoPacksData[j1].Clone();
                            break;
                        }
                    }

                    global::welvalin.welvalin.game.BaseWeapon initData = Helpers.CreateInstance<global::welvalin.welvalin.game.BaseWeapon>("welvalin.welvalin.game.", tempData.Weapons[i].ClassName);
                    initData.InitCoreData(tempData.Weapons[i], ammoFound);

                    weaponsData.Add(initData);
                }
            }
        }
        /// <summary>
        /// Turns each ammo pack entry into an AmmoData and an AmmoPack. Layer names, bullet
        /// movement type, bullet name type and the optional modifier are resolved from strings
        /// first. The Enum.Parse calls sit outside the try, so an unknown name throws out of
        /// BaseInit.
        /// </summary>
        void ParseAmmoPacks()
        {
            for (int j = 0; j < ammo.Length; j++)
            {
                TextAsset file = ammo[j];
                PARSERootJsonAmmoPack tempData = null;
                try
                {
                    tempData = JsonUtility.FromJson<PARSERootJsonAmmoPack>(file.text);
                }
                catch (Exception e)
                {
                    Debug.LogError("error parsing ammo pack data json " + file.name);
                    break;
                }

                for (int i = 0; i < tempData.AmmoPacks.Count; i++)
                {
                    // LayersCollision is a comma-separated list of layer names resolved through
                    // InspectorStorage; names whose mask comes back as 0 are dropped.
                    string[] layerStrings = tempData.AmmoPacks[i].AmmoData.LayersCollision.Split(',');
                    List<LayerMask> layerMasks = new List<LayerMask>();
                    for (int ll = 0; ll < layerStrings.Length; ll++)
                    {
                        LayerMask layer = EG_Singleton<InspectorStorage>.GetInstance().GetLayer(layerStrings[ll]);
                        if (layer != 0)
                        {
                            layerMasks.Add(layer);
                        }
                    }

                    // The first mask is assigned and later ones are OR-ed in, so masks 256 and
                    // 1024 give 1280. If no name resolved, LayerMaskValue keeps whatever value the
                    // JSON set.
                    for (int j1 = 0; j1 < layerMasks.Count; j1++)
                    {
                        if (j1 == 0)
                        {
                            tempData.AmmoPacks[i].AmmoData.LayerMaskValue = layerMasks[j1];
                        }
                        else
                        {
                            tempData.AmmoPacks[i].AmmoData.LayerMaskValue |= layerMasks[j1];
                        }
                    }

                    GameEnums.TypeMovementBullet type = (GameEnums.TypeMovementBullet)Enum.Parse(typeof(GameEnums.TypeMovementBullet), tempData.AmmoPacks[i].AmmoData.TypeBullet);
                    tempData.AmmoPacks[i].AmmoData.TypeMovementBullet = type;

                    GameEnums.BulletNameType nametype = (GameEnums.BulletNameType)Enum.Parse(typeof(GameEnums.BulletNameType), tempData.AmmoPacks[i].AmmoData.AmmoTypeName);
                    tempData.AmmoPacks[i].AmmoData.NameTypeId = nametype;
                    Modifier modifier = null;
                    // A modifier is created only when FormulaParsed is non-empty; otherwise null
                    // goes to AmmoData.Init. Its effect class is created by reflection from the
                    // "welvalin.welvalin.data." namespace.
                    if (!string.IsNullOrEmpty(tempData.AmmoPacks[i].AmmoData.ModifierData.FormulaParsed))
                    {
                        GameEnums.AttributeFormulas mformula = (GameEnums.AttributeFormulas)Enum.Parse(typeof(GameEnums.AttributeFormulas), tempData.AmmoPacks[i].AmmoData.ModifierData.FormulaParsed);
                        GameEnums.AttributeType mtypeAtt = (GameEnums.AttributeType)Enum.Parse(typeof(GameEnums.AttributeType), tempData.AmmoPacks[i].AmmoData.ModifierData.AttributeParsed);
                        BaseModifierEffect effect = Helpers.CreateInstance<BaseModifierEffect>("welvalin.welvalin.data.", tempData.AmmoPacks[i].AmmoData.ModifierData.EffectNameParsed);
                        modifier = AttributesAndModifiersController.CreateModifier(tempData.AmmoPacks[i].AmmoData.ModifierData.Id, 0, tempData.AmmoPacks[i].AmmoData.ModifierData.TimeActive, mformula, tempData.AmmoPacks[i].AmmoData.ModifierData.Value, mtypeAtt, tempData.AmmoPacks[i].AmmoData.ModifierData.Overwrite, effect);
                    }
                    AmmoData initData = new AmmoData();
                    AtlasData atlasData = null;
                    // Atlas is passed only when its Size is above zero, and Physical only when
                    // PrefabName is not "None"; otherwise each is passed as null.
                    if (tempData.AmmoPacks[i].AmmoData.Atlas.Size > 0)
                    {
                        atlasData = tempData.AmmoPacks[i].AmmoData.Atlas;
                    }
                    PhysicalData physicalData=null;
                    if (!tempData.AmmoPacks[i].AmmoData.Physical.PrefabName.Equals("None"))
                    {
                        physicalData = tempData.AmmoPacks[i].AmmoData.Physical;
                    }

                    initData.Init(atlasData,physicalData, modifier, tempData.AmmoPacks[i].AmmoData.NameTypeId, tempData.AmmoPacks[i].AmmoData.Speed, tempData.AmmoPacks[i].AmmoData.Damage, tempData.AmmoPacks[i].AmmoData.LifeTime, tempData.AmmoPacks[i].AmmoData.RadiusCollision, tempData.AmmoPacks[i].AmmoData.ImpactForce, tempData.AmmoPacks[i].AmmoData.EffectSpeed, tempData.AmmoPacks[i].AmmoData.DirectionEffectSpeed, tempData.AmmoPacks[i].AmmoData.Gravity, tempData.AmmoPacks[i].AmmoData.Thickness, tempData.AmmoPacks[i].AmmoData.TypeMovementBullet, tempData.AmmoPacks[i].AmmoData.LayerMaskValue);
                    global::welvalin.welvalin.game.AmmoPack pack = new global::welvalin.welvalin.game.AmmoPack();
                    // Packs are looked up later by two different keys: ParseWeaponsData matches
                    // NameId, while GetPackData matches ClassName.
                    pack.Init(initData, tempData.AmmoPacks[i].Cost, tempData.AmmoPacks[i].InfiniteAmmo, tempData.AmmoPacks[i].ClassName, tempData.AmmoPacks[i].NameId, tempData.AmmoPacks[i].NumStartingBullets, 1, tempData.AmmoPacks[i].TotalMaxAmmo);
                    ammoPacksData.Add(pack);
                }
            }
        }

        /// <summary>
        /// Merges flow steps from all files into allGameFlowPool by LevelFlow Id. Two files with Id
        /// 3 holding 2 and 1 steps give one list of 3 steps in file order. A file whose Flow is
        /// empty adds no key, so GetFlowData returns null for that Id.
        /// </summary>
        void ParseFlowsData()
        {
            for (int j = 0; j < gameFlowsData.Length; j++)
            {
                TextAsset file = gameFlowsData[j];
                PARSERootGameFlowData tempData = null;
                try
                {
                    tempData = JsonUtility.FromJson<PARSERootGameFlowData>(file.text);
                }
                catch (Exception e)
                {
                    Debug.LogError("error parsing gameFlowData json " + file.name);
                    break;
                }
                for (int i = 0; i < tempData.LevelFlow.Flow.Count; i++)
                {
                    if (!allGameFlowPool.ContainsKey(tempData.LevelFlow.Id))
                    {
                        allGameFlowPool.Add(tempData.LevelFlow.Id, new List<GameFlowActionsData>());
                    }

                    ReadFlowData(tempData.LevelFlow.Id, tempData.LevelFlow.Flow[i]);
                }
            }
        }
        /// <summary>
        /// Requires the key to exist. ParseFlowsData adds it just before calling, since the indexer
        /// would otherwise throw KeyNotFoundException.
        /// </summary>
        void ReadFlowData(int id, GameFlowActionsData data)
        {
            allGameFlowPool[id].Add(data);
        }

        void SetFactoryData(List<string> names)
        {
            EG_Singleton<FactoryComponents>.GetInstance().Init(names);
        }
        /// <summary>
        /// Converts JSON attributes to BaseAttribute, parsing the formula and attribute type names
        /// with Enum.Parse, which throws on an unknown name. An empty input list gives an empty
        /// result.
        /// </summary>
        List<BaseAttribute> ParseAttributes(List<AttributesJsonData> attributes)
        {
            List<BaseAttribute> datOut = new List<BaseAttribute>();
            for (int i = 0; i < attributes.Count; i++)
            {
                GameEnums.AttributeFormulas formula = (GameEnums.AttributeFormulas)Enum.Parse(typeof(GameEnums.AttributeFormulas), attributes[i].FormulaType);
                GameEnums.AttributeType type = (GameEnums.AttributeType)Enum.Parse(typeof(GameEnums.AttributeType), attributes[i].AttributeName);
                UInt32 uniqueID = IdGenerator.GetNewUId();
                // Sets capacity only; the list holds as many entries as UpdateLevels has.
                List<LevelsAttribute> levels = new List<LevelsAttribute>(15);
                for (int j = 0; j < attributes[i].UpdateLevels.Count; j++)
                {
                    levels.Add(new LevelsAttribute(attributes[i].UpdateLevels[j].IncreaseStep, attributes[i].UpdateLevels[j].Value));
                }
                BaseAttribute att = new BaseAttribute(uniqueID, attributes[i].Value, attributes[i].MinValue, attributes[i].MaxValue, attributes[i].Cost, levels,formula, type);
                datOut.Add(att);
            }
            return datOut;
        }

        /// <summary>
        /// Gets the character data by name.
        /// </summary>
        /// <returns>The character data.</returns>
        /// <param name="name">Name.</param>
        public EntityData GetCharacterData(string name)
        {
            // Linear search on GetClassName with an exact, case-sensitive match; returns the first
            // match or null.
            for (int i = 0; i < GetCharactersData.Count; i++)
            {
                if (GetCharactersData[i].GetClassName.Equals(name))
                {
                    return GetCharactersData[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Same search keyed on GetClassId; returns the first match or null.
        /// </summary>
        public EntityData GetCharacterData(UInt32 characterId)
        {
            for (int i = 0; i < GetCharactersData.Count; i++)
            {
                if (GetCharactersData[i].GetClassId==characterId)
                {
                    return GetCharactersData[i];
                }
            }
            return null;
        }
        /// <summary>
        /// Gets the weapon data by name.
        /// </summary>
        /// <returns>The weapon data.</returns>
        /// <param name="id">Identifier.</param>
        public global::welvalin.welvalin.game.BaseWeapon GetWeaponData(string id)
        {
            // Returns the stored instance from weaponsData itself, so changes the caller makes are
            // seen by later lookups. Returns null for an unknown name.
            for (int i = 0; i < weaponsData.Count; i++)
            {
                if (weaponsData[i].WeaponName.Equals(id))
                {
                    return weaponsData[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Matches ClassName, not the NameId used when weapons resolve their packs; returns the
        /// stored pack itself or null.
        /// </summary>
        public global::welvalin.welvalin.game.AmmoPack GetPackData(string id)
        {
            for (int j1 = 0; j1 < ammoPacksData.Count; j1++)
            {
                if (ammoPacksData[j1].ClassName.Equals(id))
                {
                    return ammoPacksData[j1];
                }
            }
            return null;
        }

        public List<GameFlowActionsData> GetFlowData(int id)
        {
            // TryGetValue overwrites datOut and sets it to null for an unknown id, so callers get
            // null rather than an empty list.
            List<GameFlowActionsData> datOut = new List<GameFlowActionsData>();
            allGameFlowPool.TryGetValue(id, out datOut);
            return datOut;
        }

        /// <summary>
        /// Gets the AI behaviour by name.
        /// </summary>
        /// <returns>The AI behaviour.</returns>
        /// <param name="name">Name.</param>
        public AiStatesJsonData GetAIBehaviour(string name)
        {
            for (int i = 0; i < aiData.Count; i++)
            {
                if (aiData[i].Id.Equals(name))
                {
                    return aiData[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Builds one decision for each entry whose ClassName passes Helpers.CheckClassName against
        /// allDataClasses; entries that fail are skipped, so the result can be shorter than states.
        /// ParametersToParse is passed as the only element of the argument array given to
        /// CreateInstance.
        /// </summary>
        public List<AiBaseDecision> CreateAIDecissions(List<AiDecisionsJsonData> states)
        {
            List<AiBaseDecision> datOut = new List<AiBaseDecision>();
            for (int i = 0; i < states.Count; i++)
            {
                if (Helpers.CheckClassName(ref allDataClasses, states[i].ClassName))
                {
                    object[] p = new object[1];
                    p[0] = states[i].ParametersToParse;
                    AiBaseDecision decissionInstance = Helpers.CreateInstance<AiBaseDecision>("welvalin.welvalin.data.", states[i].ClassName, p);
                    datOut.Add(decissionInstance);
                }
            }
            return datOut;
        }

        /// <summary>
        /// Same filtering and construction as CreateAIDecissions, for actions.
        /// </summary>
        public List<AiBaseAction> CreateAIActions(List<AiActionsJsonData> states)
        {
            List<AiBaseAction> datOut = new List<AiBaseAction>();
            for (int i = 0; i < states.Count; i++)
            {
                if (Helpers.CheckClassName(ref allDataClasses, states[i].ClassName))
                {
                    object[] p = new object[1];
                    p[0] = states[i].ParametersToParse;
                    AiBaseAction actionInstance = Helpers.CreateInstance<AiBaseAction>("welvalin.welvalin.data.", states[i].ClassName, p);
                    datOut.Add(actionInstance);
                }
            }

            return datOut;
        }
        /// <summary>
        /// Saves only the preferences object; user data is not written here.
        /// </summary>
        public void SavePreferences()
        {
            this.data.Save();

            if (DataManager.Instance.IsInitialized())
            {
                saveQueued = true;
            }
        }
        /// <summary>
        /// Does nothing when logic is null. Otherwise it passes the user data and logic to
        /// SaveToMemory under the file name the other saves use, and leaves saveQueued unchanged.
        /// </summary>
        public void SaveToMemory(GameLogic logic)
        {
            if (logic != null)
            {
                userDataOptions.SaveToMemory(Constants.SaveGameNameData + Constants.SaveExtension, logic);
            }
        }
        /// <summary>
        /// Saves preferences, and user data only when logic is given. saveQueued is set either way
        /// if DataManager is initialized.
        /// </summary>
        public void SaveAllData(GameLogic logic)
        {
            this.data.Save();
            if (logic != null)
            {
                userDataOptions.Save(Constants.SaveGameNameData + Constants.SaveExtension, logic);
            }

            if (DataManager.Instance.IsInitialized())
            {
                saveQueued = true;
            }
        }
        /// <summary>
        /// Unlike SaveAllData, this saves user data even when logic is null.
        /// </summary>
        public void SaveData(GameLogic logic = null)
        {
            userDataOptions.Save(Constants.SaveGameNameData + Constants.SaveExtension, logic);

            if (DataManager.Instance.IsInitialized())
            {
                saveQueued = true;
            }
        }
        /// <summary>
        /// Writes user data with no game logic; CreateEmptyUser uses it.
        /// </summary>
        void SaveEmptyUserData()
        {
            userDataOptions.Save(Constants.SaveGameNameData + Constants.SaveExtension, null);

            if (DataManager.Instance.IsInitialized())
            {
                saveQueued = true;
            }
        }
        /// <summary>
        /// Stores the callback for OnLoadedPreferencesCallback, which runs it and clears it once
        /// the load reports back.
        /// </summary>
        private void LoadPreferences(int userid, Action onPreferencesLoaded)
        {
            this.onPreferencesLoaded = onPreferencesLoaded;
            data.Load(OnLoadedPreferencesCallback, userid);
        }
        /// <summary>
        /// A false value means no saved preferences: a new default object replaces data and takes
        /// its language from EG_Core's first-run check. A true value applies the saved
        /// GlobalLanguage. In both cases the volumes and the music and sound switches are pushed to
        /// EG_Core before the callback runs.
        /// </summary>
        void OnLoadedPreferencesCallback(bool value)
        {
            if (!value)
            {
                data = new GameDataOptions();
                data.Reset();
                data.SetDataLoaded();
                EG_Singleton<EG_Core>.GetInstance().CheckLanguageFirstRun();
                data.LanguageId = EG_Singleton<EG_Core>.GetInstance().GetLanguageId();
            }
            else
            {
                data.SetDataLoaded();
                EG_Singleton<EG_Core>.GetInstance().SetNewLanguage(data.GlobalLanguage);
            }
            EG_Singleton<EG_Core>.GetInstance().ChangeMasterMusicVolume(data.VolumeMusic);
            EG_Singleton<EG_Core>.GetInstance().ChangeMasterSoundVolume(data.Volume);

            if (data.MusicEnabled)
            {
                EG_Singleton<EG_Core>.GetInstance().EnableMusic();
            }
            else
            {
                EG_Singleton<EG_Core>.GetInstance().DisableMusic();
            }

            if (data.SoundEnabled)
            {
                EG_Singleton<EG_Core>.GetInstance().EnableSounds();
            }
            else
            {
                EG_Singleton<EG_Core>.GetInstance().DisableSounds();
            }

            if (this.onPreferencesLoaded != null)
            {
                this.onPreferencesLoaded();
                this.onPreferencesLoaded = null;
            }

        }
        /// <summary>
        /// Loads the user save for userId from the file name the save methods write; OnUserLoaded
        /// completes the load.
        /// </summary>
        private void LoadUsersAsync(Action<bool> onLoadedUsers)
        {
            this.onLoadedUsers = onLoadedUsers;
            userDataOptions.Load(OnUserLoaded, Constants.SaveGameNameData + Constants.SaveExtension, userId);
        }

        /// <summary>
        /// In both branches, onLoadedUsers runs before oncompleteLoadData, so a new user is created
        /// before the caller's completion callback. Only a successful load marks the user data as
        /// loaded here.
        /// </summary>
        private void OnUserLoaded(bool value)
        {
            if (!value)
            {
                if (onLoadedUsers != null)
                {
                    onLoadedUsers(false);
                    onLoadedUsers = null;
                }

                if (oncompleteLoadData != null)
                {
                    oncompleteLoadData();
                    oncompleteLoadData = null;
                }

                return;
            }
            userDataOptions.SetDataLoaded();
            if (onLoadedUsers != null)
            {
                onLoadedUsers(true);
                onLoadedUsers = null;
            }

            if (oncompleteLoadData != null)
            {
                oncompleteLoadData();
                oncompleteLoadData = null;
            }

        }
        
        /// <summary>
        /// Like CreateUser, but without a profile or a GameLogic; it saves the new user data with
        /// null logic.
        /// </summary>
        private void CreateEmptyUser()
        {
            userDataOptions = new UserDataStorage();
            userDataOptions.SetDataLoaded();
            // Four slots are filled by fixed weapon names; a name not found in weaponsData leaves
            // its slot null.
            global::welvalin.welvalin.game.BaseWeapon[] dat = new global::welvalin.welvalin.game.BaseWeapon[4];
            global::welvalin.welvalin.game.BaseWeapon temp1 = EG_Singleton<DataDDBB>.GetInstance().GetWeaponData("MachineGun");
            if (temp1 != null)
            {
                dat[0] = temp1;
            }
            global::welvalin.welvalin.game.BaseWeapon temp2 = EG_Singleton<DataDDBB>.GetInstance().GetWeaponData("Plasma");
            if (temp2 != null)
            {
                dat[1] = temp2;
            }
            global::welvalin.welvalin.game.BaseWeapon temp3 = EG_Singleton<DataDDBB>.GetInstance().GetWeaponData("Shotgun");
            if (temp3 != null)
            {
                dat[2] = temp3;
            }
            global::welvalin.welvalin.game.BaseWeapon temp4 = EG_Singleton<DataDDBB>.GetInstance().GetWeaponData("HeavyPlasma");
            if (temp4 != null)
            {
                dat[3] = temp4;
            }

            userDataOptions.SetNewData(dat);
            userDataOptions.GetUser.InitLevelProgression(levelsStructureData, bossStructureData);
            SaveEmptyUserData();
        }
        /// <summary>
        /// Replaces the current user data with a new one holding this character's profile and the
        /// four default weapons. It then sets up level progression from the parsed levels and
        /// bosses, and saves with a GameLogic initialized at the user's current level.
        /// </summary>
        public void CreateUser(EntityData data)
        {
            
            userDataOptions = new UserDataStorage();
            userDataOptions.GetUser.AddProfile(data);
            userDataOptions.SetDataLoaded();
            global::welvalin.welvalin.game.BaseWeapon[] dat = new global::welvalin.welvalin.game.BaseWeapon[4];
            global::welvalin.welvalin.game.BaseWeapon temp1 = EG_Singleton<DataDDBB>.GetInstance().GetWeaponData("MachineGun");
            if (temp1 != null)
            {
                dat[0] = temp1;
            }
            global::welvalin.welvalin.game.BaseWeapon temp2 = EG_Singleton<DataDDBB>.GetInstance().GetWeaponData("Plasma");
            if (temp2 != null)
            {
                dat[1] = temp2;
            }
            global::welvalin.welvalin.game.BaseWeapon temp3 = EG_Singleton<DataDDBB>.GetInstance().GetWeaponData("Shotgun");
            if (temp3 != null)
            {
                dat[2] = temp3;
            }
            global::welvalin.welvalin.game.BaseWeapon temp4 = EG_Singleton<DataDDBB>.GetInstance().GetWeaponData("HeavyPlasma");
            if (temp4 != null)
            {
                dat[3] = temp4;
            }

            userDataOptions.SetNewData(dat);
            userDataOptions.GetUser.InitLevelProgression(levelsStructureData, bossStructureData);
            GameLogic tempLogic = new GameLogic(0);
            tempLogic.Init(userDataOptions.GetUser.GetLevel.GetCurrentLevel);
            SaveData(tempLogic);
        }

        /// <summary>
        /// ContextMenu entries run from the component's menu in the Unity editor, not during
        /// BaseInit.
        /// </summary>
        [UnityEngine.ContextMenu("Fill characters")]
        public void LoadAllCharacters()
        {
            DirectoryInfo d = new DirectoryInfo(UnityEngine.Application.dataPath + "/DataContentAssets/Data/Characters/");
            FileInfo[] Files = d.GetFiles("*.json");
            charactersTextList = new TextAsset[Files.Length];
            for (int i = 0; i < Files.Length; i++)
            {
            }
        }

        [UnityEngine.ContextMenu("Fill weapons")]
        public void LoadAllWeapons()
        {
            DirectoryInfo d = new DirectoryInfo(UnityEngine.Application.dataPath + "/DataContentAssets/Data/Weapons/");
            FileInfo[] Files = d.GetFiles("*.json");
            weapons = new TextAsset[Files.Length];
            for (int i = 0; i < Files.Length; i++)
            {
            }
        }

        [UnityEngine.ContextMenu("Fill ammo")]
        public void LoadAllAmmo()
        {
            DirectoryInfo d = new DirectoryInfo(UnityEngine.Application.dataPath + "/DataContentAssets/Data/Ammo/");
            FileInfo[] Files = d.GetFiles("*.json");
            ammo = new TextAsset[Files.Length];
            for (int i = 0; i < Files.Length; i++)
            {
            }
        }

        [UnityEngine.ContextMenu("Fill AI")]
        public void LoadAllAI()
        {
            DirectoryInfo d = new DirectoryInfo(UnityEngine.Application.dataPath + "/DataContentAssets/Data/AI/");
            FileInfo[] Files = d.GetFiles("*.json");
            aiDataText = new TextAsset[Files.Length];
            for (int i = 0; i < Files.Length; i++)
            {
            }
        }
    }
}
