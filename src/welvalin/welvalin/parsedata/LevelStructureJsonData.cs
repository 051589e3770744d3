/*
 * Serializable level record in which -1 numbers and empty names mean unset, and the completion
 * flag starts false.
 */
namespace welvalin.welvalin.parsedata
{
	using System;
	
	[Serializable]
	public class LevelStructureJsonData
	{
		public bool IsCompleted = false;
		public int Number = -1;
		public int NextLevelNumber = -1;
		public string LevelName = string.Empty;
		public string NextLevelName = string.Empty;
	}
}
