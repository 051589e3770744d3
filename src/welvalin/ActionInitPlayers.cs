/*
 * Boot step that builds the player character for a gameplay scene and hands it to the gameplay
 * controller. It reads the current user's level, character, store weapons, ammo packs and slot
 * count from the DataDDBB singleton. It spawns the character prefab at the controller's spawn
 * point and gathers cloned primary and secondary weapons. Each primary weapon gets its unlocked
 * ammo slots and the stored ammo packs, and the animation sets matching the character are
 * collected. It needs CurrentScene to be a GameplayScene with its GameplayController already set,
 * and a PoolGameController in the scene.
 */
namespace welvalin {
	using System.Collections.Generic;
	using welvalin.core;
	using welvalin.data;
	using welvalin.game;
	using welvalin.parsedata;
	using welvalin.util;
	using UnityEngine;

    public class ActionInitPlayers : EG_BootAction {
        /// <summary>
        /// Source of the character prefabs; it is also passed on to the character's Init.
        /// </summary>
        private PoolGameController poolGameController;

        protected override void DoStart() {
            poolGameController = Object.FindObjectOfType<PoolGameController>();

            GameplayScene gameplayScene = EG_Core.GetInstance().CurrentScene as GameplayScene;

            List<EntityController> newChars = new List<EntityController>();
            int levelprogress = EG_Singleton<DataDDBB>.GetInstance().GetCurrentUserData.GetUser.GetLevel.GetLevelNumber;
            EntityData character = EG_Singleton<DataDDBB>.GetInstance().GetCharacterData(EG_Singleton<DataDDBB>.GetInstance().GetCurrentUserData.GetUser.GetCharacterId).Clone();

            // The spawned object copies the spawn point's position, rotation and scale, with
            // rotation applied as local rotation.
            GameObject charObject = GameObject.Instantiate(poolGameController.GetPrefabCharacter(character.GetPrefabName));
            charObject.transform.position = gameplayScene.GameplayController.GetSpawnPointGO.transform.position;
            charObject.transform.localRotation = gameplayScene.GameplayController.GetSpawnPointGO.transform.rotation;
            charObject.transform.localScale = gameplayScene.GameplayController.GetSpawnPointGO.transform.localScale;

            EntityController charController = charObject.GetComponent<EntityController>();

            List<BaseWeapon> charWeapons = new List<BaseWeapon>();
            List<BaseWeapon> charSecondaryWeapons = new List<BaseWeapon>();

            // Null or empty weapon names are skipped; each other name is looked up in the data
            // store and cloned.
            for (int i = 0; i < character.Weapons.Length; i++) {
                if (!string.IsNullOrEmpty(character.Weapons[i])) {
                    BaseWeapon newWeapon = EG_Singleton<DataDDBB>.GetInstance().GetWeaponData(character.Weapons[i]).Clone();

                    charWeapons.Add(newWeapon);
                }
            }

            // Store weapons flagged WasEquipped are appended after the character's own weapons. A
            // character with 2 built-in weapons and 1 equipped store weapon ends up with 3 primary
            // weapons, in that order.
            for (int i = 0; i < EG_Singleton<DataDDBB>.GetInstance().GetCurrentUserData.GetUser.GetStoreData.GetWeaponsState.Count; i++) {
                if (EG_Singleton<DataDDBB>.GetInstance().GetCurrentUserData.GetUser.GetStoreData.GetWeaponsState[i].WasEquipped) {
                    BaseWeapon newWeapon = EG_Singleton<DataDDBB>.GetInstance().GetWeaponData(EG_Singleton<DataDDBB>.GetInstance().GetCurrentUserData.GetUser.GetStoreData.GetWeaponsState[i].Name).Clone();

                    charWeapons.Add(newWeapon);
                }
            }

            // The name is tested through the SecondaryWeapons array but looked up through
            // GetSecondaryWeapon(i). Secondary weapons get no ammo slots or packs below.
            for (int i = 0; i < character.SecondaryWeapons.Length; i++) {
                if (!string.IsNullOrEmpty(character.SecondaryWeapons[i])) {
                    BaseWeapon newWeapon = EG_Singleton<DataDDBB>.GetInstance().GetWeaponData(character.GetSecondaryWeapon(i)).Clone();
                    charSecondaryWeapons.Add(newWeapon);
                }
            }

            // Slots are unlocked before packs are added, for each primary weapon in turn.
            for (int i = 0; i < charWeapons.Count; i++) {                
                // UnlockAmmoSlot runs GetTotalSlots times per weapon, so 3 total slots give 3
                // calls for each weapon.
                for (int j = 0; j < EG_Singleton<DataDDBB>.GetInstance().GetCurrentUserData.GetUser.GetTotalSlots; j++) {
                    charWeapons[i].UnlockAmmoSlot();
                }

                // Every stored ammo pack goes to every primary weapon at its saved slot id, so 2
                // weapons and 4 packs make 8 AddAmmoPack calls.
                for (int j = 0; j < EG_Singleton<DataDDBB>.GetInstance().GetCurrentUserData.GetUser.GetStoreData.GetAmmoPacks.Count; j++) {
                    AmmoStorage ammo = EG_Singleton<DataDDBB>.GetInstance().GetCurrentUserData.GetUser.GetStoreData.GetAmmoPacks[j];

                    AmmoPack ap = EG_Singleton<DataDDBB>.GetInstance().GetPackData(ammo.GetPackId);
                    charWeapons[i].AddAmmoPack(ap, ammo.GetSlotId);
                }
            }

            List<ControllersAnimationParseJsonData> animations = new List<ControllersAnimationParseJsonData>();
            // Each animation entry whose Name equals the character's NameId is copied into a new
            // object; more than one match gives more than one entry.
            for (int i = 0; i < EG_Singleton<DataDDBB>.GetInstance().GetPlayerCharacterAnimations.Count; i++) {
                if (character.GetNameId.Equals(EG_Singleton<DataDDBB>.GetInstance().GetPlayerCharacterAnimations[i].Name)) {
                    ControllersAnimationParseJsonData anim = new ControllersAnimationParseJsonData() {
                        Name = EG_Singleton<DataDDBB>.GetInstance().GetPlayerCharacterAnimations[i].Name,
                        AnimationList = EG_Singleton<DataDDBB>.GetInstance().GetPlayerCharacterAnimations[i].AnimationList
                    };

                    animations.Add(anim);
                }
            }

            charController.Init(levelprogress, poolGameController, gameplayScene.GameplayController.GetGameplayCamera.GetCameraReadOnly, character, animations, charWeapons, charSecondaryWeapons);
            newChars.Add(charController);
            // The character is left inactive after Init; nothing here activates it.
            charController.gameObject.SetActive(false);

            // The list handed over always holds exactly one character.
            gameplayScene.GameplayController.SetCharacters(newChars);

            Complete();
        }
    }
}
