/*
 * Stores one level's number, next level number, names and completed flag as serialized private
 * fields, exposed only through read-only getters, so an instance cannot change after it is built.
 * The parameterless form leaves both numbers at -1 and both names empty.
 */
using UnityEngine;

namespace welvalin.welvalin.data
{
	//FF ************************************************************************ NAME SPACE

	//FF ************************************************************************ CLASS

	[System.Serializable]
	public class LevelData
	{
		//FF ************************************************************************ VARIABLES

		//DD INSPECTOR ***********************
#pragma warning disable 0649
		//inspector variables with set values

		//private variables in inspector
		[SerializeField]
		private bool isCompleted = false;
		[SerializeField]
		private int number = -1;
		[SerializeField]
		private int nextLevelNumber = -1;
		[SerializeField]
		private string levelName = string.Empty;
		[SerializeField]
		private string nextLevelName = string.Empty;
#pragma warning restore 0649

		//DD CLASS ***********************

		public LevelData()
		{
		}

		/// <summary>
		/// Copies all five fields; LevelDataProgression uses it to swap in new instances instead of
		/// changing existing ones.
		/// </summary>
		public LevelData(LevelData data)
		{ 
			this.number = data.number;
			this.nextLevelNumber = data.nextLevelNumber;
			this.levelName = data.levelName;
			this.nextLevelName = data.nextLevelName;
			this.isCompleted = data.isCompleted;
		}

		/// <summary>
		/// Arguments are taken as number, next number, name, next name, completed; every caller
		/// passes them by position, so this order matters.
		/// </summary>
		public LevelData(int level, int nextLevel, string name, string nameNext, bool iscompleted)
		{
			this.number = level;
			this.nextLevelNumber = nextLevel;
			this.levelName = name;
			this.nextLevelName = nameNext;
			this.isCompleted = iscompleted;
		}

		public int GetLevelNumber 
		{
			get { return number; }
		}

		public string GetLevelName
		{
			get { return levelName; }
		}

		public int GetNextLevelNumber
		{
			get { return nextLevelNumber; }
		}

		public string GetNextLevelName
		{
			get { return nextLevelName; }
		}

		public bool GetIsCompleted
		{
			get { return isCompleted; }
		}
	}
}
