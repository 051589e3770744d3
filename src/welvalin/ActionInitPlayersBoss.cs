/*
 * Boot step for the boss rush scene that creates the player character from the current user's
 * data. It gives the player to the scene's GameplayController as the only character. It
 * instantiates the character's prefab at the spawn point and gathers primary and secondary
 * weapons. The user's ammo slots and packs are applied to the primary weapons, and the matching
 * animations are picked for Init on the EntityController. The player is left inactive, and the
 * step completes in the same call.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using welvalin.welvalin.core;
using welvalin.welvalin.game;
using welvalin.welvalin.data;
using welvalin.welvalin.parsedata;
using welvalin.welvalin.util;

namespace welvalin
{
	//################################################################
	public class ActionInitPlayersBoss : EG_BootAction
	{
		PoolGameController poolGameController;
	
		//----------------------------------------------------------
		protected override void DoStart()
		{
        poolGameController = UnityEngine.Object.FindObjectOfType<PoolGameController>();
        BossRushScene gm = EG_Core.GetInstance().CurrentScene as BossRushScene;

        List<EntityController> list = new List<EntityController>();
        int levelNumber = DataDDBB.GetInstance().GetCurrentUserData.GetUser.GetLevel.GetLevelNumber;

        // The user's character id selects the character entry, and its clone is what is set up and
        // passed to Init.
        EntityData data = DataDDBB.GetInstance().GetCharacterData(DataDDBB.GetInstance().GetCurrentUserData.GetUser.GetCharacterId).Clone();

        GameObject go = UnityEngine.Object.Instantiate(poolGameController.GetPrefabCharacter(data.GetPrefabName));

        // Position, rotation and scale come from the spawn point; its world rotation is written to
        // localRotation.
        go.transform.position = gm.GameplayController.GetSpawnPointGO.transform.position;
        go.transform.localRotation = gm.GameplayController.GetSpawnPointGO.transform.rotation;
        go.transform.localScale = gm.GameplayController.GetSpawnPointGO.transform.localScale;


        EntityController player = go.GetComponent<EntityController>();

        List<BaseWeapon> playerWeapons = new List<BaseWeapon>();
        List<BaseWeapon> secondaryWeapons = new List<BaseWeapon>();

        // Primary weapons are the character's own non-empty weapon names, then every store weapon
        // marked WasEquipped, each as a clone of the weapon data.
        for (int i = 0; i < data.Weapons.Length; i++)
        {
            if (!string.IsNullOrEmpty(data.Weapons[i]))
            {
                BaseWeapon w = DataDDBB.GetInstance().GetWeaponData(data.Weapons[i]).Clone();
                playerWeapons.Add(w);
            }

        }
      
        for(int i=0;i< DataDDBB.GetInstance().GetCurrentUserData.GetUser.GetStoreData.GetWeaponsState.Count; i++)
        {
            if (DataDDBB.GetInstance().GetCurrentUserData.GetUser.GetStoreData.GetWeaponsState[i].WasEquipped)
            {
                BaseWeapon w = DataDDBB.GetInstance().GetWeaponData(DataDDBB.GetInstance().GetCurrentUserData.GetUser.GetStoreData.GetWeaponsState[i].Name).Clone();
                playerWeapons.Add(w);

            }
        }
        

        // Secondary weapons come only from the character's list and receive no ammo slots or packs
        // below.
        for (int i = 0; i < data.SecondaryWeapons.Length; i++)
        {
            if (!string.IsNullOrEmpty(data.SecondaryWeapons[i]))
            {
                BaseWeapon w = DataDDBB.GetInstance().GetWeaponData(data.GetSecondaryWeapon(i)).Clone();
                secondaryWeapons.Add(w);
            }
        }

        object[] weaponsarr2 = playerWeapons.ToArray();


        // For each primary weapon, UnlockAmmoSlot is called GetTotalSlots times, so 3 slots means
        // 3 calls. Then every stored ammo pack is added at its slot id.
        for (int i = 0; i < weaponsarr2.Length; i++)
        {
            for (int a = 0; a < DataDDBB.GetInstance().GetCurrentUserData.GetUser.GetTotalSlots; a++)
            {
                ((BaseWeapon)weaponsarr2[i]).UnlockAmmoSlot();
            }

            for (int a = 0; a < DataDDBB.GetInstance().GetCurrentUserData.GetUser.GetStoreData.GetAmmoPacks.Count; a++)
            {
                AmmoStorage ammoSt = DataDDBB.GetInstance().GetCurrentUserData.GetUser.GetStoreData.GetAmmoPacks[a];
                AmmoPack pp = DataDDBB.GetInstance().GetPackData(ammoSt.GetPackId);
                ((BaseWeapon)weaponsarr2[i]).AddAmmoPack(pp, ammoSt.GetSlotId);
            }
        }


        List<ControllersAnimationParseJsonData> cad = new List<ControllersAnimationParseJsonData>();
        // Adds a new entry for each player animation set whose Name equals the character's name
        // id, reusing that set's AnimationList.
        for (int i = 0; i < DataDDBB.GetInstance().GetPlayerCharacterAnimations.Count; i++)
        {
            if (data.GetNameId.Equals(DataDDBB.GetInstance().GetPlayerCharacterAnimations[i].Name))
            {
                ControllersAnimationParseJsonData cd = new ControllersAnimationParseJsonData()
                {
                    Name = DataDDBB.GetInstance().GetPlayerCharacterAnimations[i].Name,
                    AnimationList = DataDDBB.GetInstance().GetPlayerCharacterAnimations[i].AnimationList,
                };
                cad.Add(cd);
            }
        }


        player.Init(levelNumber, poolGameController, gm.GameplayController.GetGameplayCamera.GetCameraReadOnly, data, cad, playerWeapons, secondaryWeapons);
        list.Add(player);
        // Deactivated after Init, so the player stays hidden until other code turns it on.
        player.gameObject.SetActive(false);

        gm.GameplayController.SetCharacters(list);

        Complete();
    }
    }



}
