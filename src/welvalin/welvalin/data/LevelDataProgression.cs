/*
 * Tracks level progress with a list of every level plus a separate copy for the current level. The
 * list constructor builds and sorts the levels from parsed data and picks level 1 as current.
 * SetLevel and UnlockLevel replace list entries and move the current level, and UnlockLevel also
 * marks a level completed and advances to its next one. Entries are never changed in place; each
 * change swaps in a new LevelData. Whether all levels are completed is counted on demand and
 * cached once true.
 */
using welvalin.welvalin.parsedata;
using System.Collections.Generic;
using UnityEngine;

namespace welvalin.welvalin.data
{
	//FF ************************************************************************ NAME SPACE
	//FF ************************************************************************ CLASS


	[System.Serializable]
	public class LevelDataProgression
	{
		//FF ************************************************************************ VARIABLES
		//DD INSPECTOR ***********************

		//private variables in inspector
		[SerializeField]
		private List<LevelData> levels = new List<LevelData>();
		[SerializeField]
		private LevelData currentLevel = new LevelData();
		[SerializeField]
		private bool allLevelsCompleted;

		//DD CLASS ***********************

		public LevelData GetCurrentLevel
		{
			get { return currentLevel; }
		}

		public int GetLevelNumber
		{
			// Each current-level getter falls back to -1, an empty string or false when
			// currentLevel is null, as it is after Reset.
			get { return currentLevel != null ? currentLevel.GetLevelNumber : -1; }
		}

		public int GetNextLevelNumber
		{
			get { return currentLevel != null ? currentLevel.GetNextLevelNumber : -1; }
		}

		public string GetLevelName
		{
			get { return currentLevel != null ? currentLevel.GetLevelName : ""; }
		}

		public string GetNextLevelName
		{
			get { return currentLevel != null ? currentLevel.GetNextLevelName : ""; }
		}

		public bool GetIsCompleted
		{
			get { return currentLevel != null ? currentLevel.GetIsCompleted : false; }
		}

		public bool GetAllLevelsCompleted
		{
			// Goes through CheckAllLevelsCompleted, which can set the cached flag as a side
			// effect.
			get { return CheckAllLevelsCompleted(); }
		}


		public LevelDataProgression()
		{
        }

		public LevelDataProgression(IReadOnlyList<LevelStructureJsonData> levels)
		{
			//save the whole structure
			this.levels = new List<LevelData>();

			for (int i = 0; i < levels.Count; i++)
			{
				LevelData newLevel = new LevelData(levels[i].Number, levels[i].NextLevelNumber, levels[i].LevelName, levels[i].NextLevelName, levels[i].IsCompleted);

				this.levels.Add(newLevel);
			}

			// The list is sorted before the search for level 1; if no entry has number 1,
			// currentLevel keeps its initializer, a blank LevelData with number -1.
			Helpers.Sort<LevelData>(this.levels);

			//first set the initial level
			for (int i = 0; i < this.levels.Count; i++)
			{
				if (this.levels[i].GetLevelNumber == 1)
				{
					currentLevel = new LevelData(this.levels[i].GetLevelNumber, this.levels[i].GetNextLevelNumber, this.levels[i].GetLevelName, this.levels[i].GetNextLevelName, this.levels[i].GetIsCompleted);

					break;
                }
			}
		}

		/// <summary>
		/// Copies only the current level; the level list keeps its initializer, an empty list.
		/// </summary>
		public LevelDataProgression(LevelDataProgression data)
		{
			currentLevel = new LevelData(data.GetLevelNumber, data.GetNextLevelNumber, data.GetLevelName, data.GetNextLevelName, data.GetIsCompleted);
		}

		public void Reset()
		{
			// Clears only the current level; the list and the cached completion flag are kept.
			currentLevel = null;
		}

		/// <summary>
		/// Sets every level back to not completed by rebuilding each entry, and clears the current
		/// level; the cached allLevelsCompleted flag is left as it is.
		/// </summary>
		public void ResetToBeginning()
		{
			currentLevel = null;

			for (int i = 0; i < levels.Count; i++)
			{
				LevelData reset = new LevelData(levels[i].GetLevelNumber, levels[i].GetNextLevelNumber, levels[i].GetLevelName, levels[i].GetNextLevelName, false);
				levels[i] = new LevelData(reset);
            }
		}

		/// <summary>
		/// Makes a copy of data current and replaces the list entry with the same level number with
		/// another copy; if no entry matches, only the current level changes.
		/// </summary>
		public void SetLevel(LevelData data)
		{
			currentLevel = new LevelData(data.GetLevelNumber, data.GetNextLevelNumber, data.GetLevelName, data.GetNextLevelName, data.GetIsCompleted);
			
			for(int i=0; i < levels.Count; i++)
            {
				if(levels[i].GetLevelNumber == data.GetLevelNumber)
                {
					levels[i] = new LevelData(data);
					break;
                }
            }
		}

		/// <summary>
		/// Marks the entry matching data's number as completed and makes a not-completed copy of
		/// the entry numbered data's next level current. For example, unlocking level 2 with next 3
		/// completes entry 2 and sets level 3 current. The loop does not stop early, and if no
		/// entry has the next number, currentLevel is left unchanged.
		/// </summary>
		public void UnlockLevel(LevelData data)
		{
			for(int i=0; i < levels.Count; i++)
            {
				if(levels[i].GetLevelNumber == data.GetLevelNumber)
                {
					LevelData newData1 = new LevelData(data.GetLevelNumber, data.GetNextLevelNumber, data.GetLevelName, data.GetNextLevelName, true);
					levels[i] = new LevelData(newData1);
                }
				if(levels[i].GetLevelNumber == data.GetNextLevelNumber)
                {
					currentLevel = new LevelData(levels[i].GetLevelNumber, levels[i].GetNextLevelNumber, levels[i].GetLevelName, levels[i].GetNextLevelName, false);
				}
            }
		}

		/// <summary>
		/// Sets currentLevel to a copy of level 1 and returns it; without a level 1 the existing
		/// current level is returned, which may be null after Reset.
		/// </summary>
		public LevelData GetFirstLevel()
		{
			for (int i = 0; i < levels.Count; i++)
			{
				if (levels[i].GetLevelNumber == 1)
				{
					currentLevel = new LevelData(levels[i].GetLevelNumber, levels[i].GetNextLevelNumber, levels[i].GetLevelName, levels[i].GetNextLevelName, levels[i].GetIsCompleted);

					break;
				}
			}

			return currentLevel;
        }




        /// <summary>
        /// Counts completed entries; once all are completed the result is cached and later calls
        /// return true without counting. An empty list counts as all completed, since 0 &gt;= 0.
        /// </summary>
        private bool CheckAllLevelsCompleted()
		{
			if (allLevelsCompleted)
				return true;

			int totalCompleted = 0;

			for(int i=0; i<levels.Count; i++)
            {
				if (levels[i].GetIsCompleted)
					totalCompleted++;
            }

			if (totalCompleted >= levels.Count)
				allLevelsCompleted = true;
			else
				return false;

			return true;
		}
	}
}
