/*
 * Holds the player's settings and per-difficulty scores as public serializable fields. InitDefault
 * overwrites every field with a default value and stamps the current data version.
 */
using welvalin.welvalin.parsedata;
using System;
using UnityEngine;

namespace welvalin.welvalin.data
{
	//FF ************************************************************************ NAME SPACE

	//FF ************************************************************************ CLASS

	[System.Serializable]
	public class GameDataPreferences
	{
		//FF ************************************************************************ VARIABLES

		//DD INSPECTOR ***********************
#pragma warning disable 0649
		//inspector variables with set values

		//private variables in inspector
		public int versionId;
		public LanguageType globalLanguage;
		public int languageId;
		public bool musicEnabled;
		public bool soundEnabled;
		/// <summary>
		/// These initializers give volume 0.8, music volume 0.5 and showDamage true even if
		/// InitDefault is never called; the other fields keep their type defaults until it runs.
		/// </summary>
		public float volume = 0.8f;
		public float volumeMusic = 0.5f;
		public GameEnums.Difficulty difficultyMode;
		public string gamerUUID;
		public string gamerUserName;
		public int scoreEasy;
		public int scoreNormal;
		public int scoreHard;
		public bool fullscreen;
		public bool disableTutorial;
		public bool showDamage = true;

#pragma warning restore 0649

		//DD CLASS ***********************

		public GameDataPreferences()
		{
		}

		public void InitDefault()
		{
			//set a version id
			this.versionId = Constants.DataVersionId;
			// English is set together with languageId 0, so both language fields are reset at
			// once.
			this.globalLanguage = LanguageType.ENGLISH;
			this.languageId = 0;
			this.musicEnabled = true;
			this.soundEnabled = true;
			this.volume = 0.8f;
			this.volumeMusic = 0.5f;
			this.difficultyMode = GameEnums.Difficulty.Easy;
			// The UUID is left empty and the name set to Player until other values are assigned.
			this.gamerUUID = "";
			this.gamerUserName = "Player";
			this.scoreEasy = 0;
			this.scoreNormal = 0;
			this.scoreHard = 0;
			this.fullscreen = true;
			this.disableTutorial = false;
			this.showDamage = true;
		}
	}
}
