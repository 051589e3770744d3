/*
 * Holds one user's saved state: data version, character id, last save time, coins, slots, level
 * and boss progression and store data. The constructor creates empty progression and store
 * objects, and InitLevelProgression replaces both progressions with ones built from parsed level
 * and boss data. Save copies coins and the current level from a GameLogic, clearing the current
 * level first and then either unlocking the completed level or setting it as current.
 */
using welvalin.welvalin.parsedata;
using System;
using System.Collections.Generic;
using welvalin.welvalin.game;
using UnityEngine;

namespace welvalin.welvalin.data
{
	//FF ************************************************************************ NAME SPACE

	//FF ************************************************************************ CLASS

	[System.Serializable]
	public class UserProfile
	{
		//FF ************************************************************************ VARIABLES

		//DD INSPECTOR ***********************

		//private variables in inspector
		[SerializeField] private int versionId;
		[SerializeField] private string characterId = string.Empty;
		[SerializeField] private string dateTimeStr = string.Empty;
		[SerializeField] private int gameCurrency;
		[SerializeField] private int totalSlots = 1;
		[SerializeField] LevelDataProgression levelProgression;
        [SerializeField] StoreData storeData;
        [SerializeField] private BossDataProgression bossProgressionDataProgression;

		//DD CLASS ***********************

		public BossDataProgression GetBossProgression
		{
			get { return bossProgressionDataProgression; }
        }
        
        public LevelDataProgression GetLevel
		{
			get { return levelProgression; }
		}

		public int GetCoins
		{
			get { return gameCurrency; }
		}

		public int GetTotalSlots
		{
			get { return totalSlots; }
		}

		public string GetDateTime
		{
			get { return dateTimeStr; }
		}

		public string GetCharacterId
		{
			get { return characterId; }
		}

		public int GetVersionId
		{
			get { return versionId; }
		}

		public void SetVersionId(int version)
		{
			this.versionId = version;
		}

		public void UnlockSlot()
		{
			// Adds one slot, capped at 3; from 3 it becomes 4 and is set back to 3.
			this.totalSlots++;

			if (this.totalSlots > 3)
				this.totalSlots = 3;
		}

        public StoreData GetStoreData
        {
            get { return storeData; }
        }

        public UserProfile()
		{
			levelProgression = new LevelDataProgression();
            bossProgressionDataProgression = new BossDataProgression();
            storeData = new StoreData();
            versionId = Constants.DataVersionId;
			totalSlots = 1;
			gameCurrency = 0;
		}

		public void Destroy()
		{
			levelProgression = null;
		}

		public void InitLevelProgression(IReadOnlyList<LevelStructureJsonData> levels, IReadOnlyList<BossStructureJsonData> bosses)
		{
            levelProgression = new LevelDataProgression(levels);
            bossProgressionDataProgression = new BossDataProgression(bosses);
        }

		/// <summary>
		/// Clears the store, slots, coins and date and resets only the current level; boss
		/// progression, character id and the completed flags in the level list stay as they are.
		/// </summary>
		public void Reset()
		{
			versionId = Constants.DataVersionId;
			dateTimeStr = string.Empty;
			storeData = new StoreData();
			totalSlots = 1;
			gameCurrency = 0;

			levelProgression.Reset();
        }

		public void AddProfile(EntityData data)
		{
			characterId = data.GetClassName;
		}

        public void SetDataLoaded()
		{
		}

        public void SetNewData(BaseWeapon[] weapons)
        {
            storeData = new StoreData(weapons);
        }

        /// <summary>
        /// With no logic, slots return to 1, coins to 0 and the current level is cleared. Otherwise
        /// coins come from the logic and a completed level is unlocked, making its next level
        /// current, while an unfinished one becomes current.
        /// </summary>
        public void Save(GameLogic logic = null)
		{
			// The timestamp uses the current culture's format, so the stored text differs between
			// locales.
			dateTimeStr = DateTime.Now.ToString(System.Globalization.DateTimeFormatInfo.CurrentInfo);

			if (logic == null)
			{
                totalSlots = 1;
				gameCurrency = 0;

				levelProgression.Reset();
				return;
			}

			gameCurrency = logic.GetCoins;

			// Because the current level is cleared first, it stays null if UnlockLevel finds no
			// entry for the next level.
			levelProgression.Reset();

			if (logic.GetLevelProgression.GetIsCompleted)
				levelProgression.UnlockLevel(logic.GetLevelProgression);
			else
				levelProgression.SetLevel(logic.GetLevelProgression);

        }

		public void SaveDate()
		{
			dateTimeStr = DateTime.Now.ToString(System.Globalization.DateTimeFormatInfo.CurrentInfo);
		}
	}
}
