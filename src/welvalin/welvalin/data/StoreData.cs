/*
 * Stores each weapon's saved state and the player's ammo packs for serialization. The weapon-array
 * constructor creates one state per weapon, leaving the first unlocked and the rest locked, each
 * with three upgrade levels copied from its current stats. Equip, Purchase and UpdateWeapon then
 * find entries by name. Both lists are exposed only as read-only views.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using welvalin.welvalin.game;
using UnityEngine;

namespace welvalin.welvalin.data
{
    //FF ************************************************************************ NAME SPACE
    //FF ************************************************************************ CLASS

    [Serializable]
    public class StoreData
    {
        //FF ************************************************************************ VARIABLES
        //DD INSPECTOR ***********************

        //private variables in inspector
        [SerializeField] private List<WeaponStateStorage> weaponsState = new List<WeaponStateStorage>(4);
        [SerializeField] private List<AmmoStorage> ammoPacks = new List<AmmoStorage>();

        //DD CLASS ***********************
        public ReadOnlyCollection<WeaponStateStorage> GetWeaponsState
        {
            // AsReadOnly wraps the list without copying it, so later changes to the list show
            // through the returned view.
            get { return weaponsState.AsReadOnly(); }
        }

        public ReadOnlyCollection<AmmoStorage> GetAmmoPacks
        {
            get { return ammoPacks.AsReadOnly(); }
        }

	    public StoreData()
	    {
        }

	    public StoreData(BaseWeapon[] weapons)
		{
			this.weaponsState = new List<WeaponStateStorage>(4);

			for (int i = 0; i < weapons.Length; i++)
			{
				// Locked is false only for index 0, so the first weapon starts unlocked.
				WeaponStateStorage state = new WeaponStateStorage(weapons[i].WeaponName, i==0?false:true);

				// The first three entries of CurrentStatsUpdates are stored in order, matching
				// stat numbers 0, 1 and 2 in WeaponStateStorage; a weapon with fewer entries
				// throws here.
				UpdateLevelStorage damage = new UpdateLevelStorage(weapons[i].WeaponStats.CurrentStatsUpdates[0]);
				state.AddStatToUpdate(damage);
				UpdateLevelStorage reload = new UpdateLevelStorage(weapons[i].WeaponStats.CurrentStatsUpdates[1]);
				state.AddStatToUpdate(reload);
				UpdateLevelStorage clip = new UpdateLevelStorage(weapons[i].WeaponStats.CurrentStatsUpdates[2]);
				state.AddStatToUpdate(clip);

				weaponsState.Add(state);
            }
		}

	    /// <summary>
	    /// Sets the named weapon's equipped flag to state and every other weapon except index 0 to
	    /// the opposite; index 0 changes only when it is the named one. Example: Equip("B", true)
	    /// on A, B, C leaves A as it was, sets B true and C false.
	    /// </summary>
	    public void Equip(string name, bool state)
	    {
            for (int i = 0; i < weaponsState.Count; i++)
            {
                if (weaponsState[i].Name.Equals(name))
                {
                    weaponsState[i].Equip(state);
                }
                else
                {
                    //keep the first one active
                    if (i == 0)
                        continue;

                    weaponsState[i].Equip(!state);
                }
            }
        }

        /// <summary>
        /// Unlocks every entry with a matching name; an unknown name changes nothing.
        /// </summary>
        public void Purchase(string name)
        {
            for (int i = 0; i < weaponsState.Count; i++)
            {
                if (weaponsState[i].Name.Equals(name))
                {
                    weaponsState[i].Unlock();
                }
            }
        }

        /// <summary>
        /// Each weapon state compares the name itself in UpdateStat, so only matching entries
        /// change.
        /// </summary>
        public void UpdateWeapon(string name, int statNumber, int currentUpdate)
        {
            for (int i = 0; i < weaponsState.Count; i++)
			{
                weaponsState[i].UpdateStat(name, statNumber, currentUpdate);
            }
        }

        public void ClearAmmo()
        {
            ammoPacks.Clear();
        }

        /// <summary>
        /// Appends without checking the slot, so repeated calls with the same slot store several
        /// packs for it.
        /// </summary>
        public void AddAmmo(AmmoPack pack, int slot)
        {
            AmmoStorage _pack = new AmmoStorage(slot, pack);
            ammoPacks.Add(_pack);
        }
    }
}
