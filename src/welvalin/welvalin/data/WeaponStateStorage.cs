/*
 * Stores one weapon's saved name, lock and equipped flags and its list of stat upgrade levels.
 * StoreData fills the list with three entries through AddStatToUpdate, and UpdateStat and
 * GetCurrentUpdateNumber then address them by index.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace welvalin.welvalin.data
{
	//FF ************************************************************************ NAME SPACE

	//FF ************************************************************************ CLASS

	[System.Serializable]
	public class WeaponStateStorage
	{

		//FF ************************************************************************ VARIABLES

		//DD INSPECTOR ***********************

		//private variables in inspector
		[SerializeField] private bool wasEquipped = false;
		[SerializeField] private string name = string.Empty;
		[SerializeField] private bool locked = true;
		[SerializeField] private List<UpdateLevelStorage> updates = new List<UpdateLevelStorage>(3);

		public readonly int GetTotalStatsUpdates = 3;

		//DD CLASS ***********************

		public WeaponStateStorage()
		{
		}

		public WeaponStateStorage(string name, bool locked)
		{
			this.name = name;
			this.locked = locked;
			this.wasEquipped = false;
		}

		public string Name
		{
			get { return this.name; }
		}

		public bool Locked
		{
			get { return this.locked; }
		}

		public bool WasEquipped
		{
			get { return this.wasEquipped; }
		}

		//returns the current update in the PowerUP shop
		public int GetCurrentUpdateNumber(int position)
		{
			// Position must be an index already in the list, normally 0 to 2; otherwise the list
			// indexer throws.
			return updates[position].CurrentUpdate;
		}

		public void Unlock()
		{
			this.locked = false;
		}

		public void Equip(bool state)
		{
			this.wasEquipped = state;
		}

		public void AddStatToUpdate(UpdateLevelStorage update)
		{
			updates.Add(update);
		}

		/// <summary>
		/// Returns early for another weapon's name, which lets StoreData send each update to every
		/// weapon. The stat is replaced by a new instance, and statNumber must already exist in the
		/// list, since the indexer setter does not grow it.
		/// </summary>
		public void UpdateStat(string name, int statNumber, int currentUpdate)
		{
			if (!this.name.Equals(name))
				return;

			UpdateLevelStorage upd = new UpdateLevelStorage(currentUpdate);
			updates[statNumber] = upd;
		}
	}
}
