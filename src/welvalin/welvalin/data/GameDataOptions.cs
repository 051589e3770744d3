/*
 * Wraps the player's preferences. A GameDataPreferences object is parsed from a JSON string kept
 * in the save-data component, exposed through pass-through properties, and written back as JSON by
 * Save. Load sets the saving user id on the core singleton, parses the stored JSON, and reports
 * the result once through the callback, which is then cleared. If the stored version id differs
 * from Constants.DataVersionId, the data is replaced by defaults and still counts as success. Save
 * only stores the JSON string and sets isDirty; it writes no file itself.
 */
using System;
using System.Text;
using welvalin.welvalin.data;
using welvalin.welvalin.util;
using UnityEngine;

namespace welvalin.welvalin.data
{
    [Serializable]
    public class GameDataOptions
    {
        /// <summary>
        /// Starts as a default instance so the properties work before Load, though its values are
        /// those of the parameterless constructor, not of InitDefault.
        /// </summary>
        GameDataPreferences gameData = new GameDataPreferences();
        Action<bool> onLoaded;

        /// <summary>
        /// The callback is kept in a field so the synchronous path and OnLoadedAsyncCallback report
        /// through the same place. Each path invokes it at most once and then nulls it.
        /// </summary>
        public void Load(Action<bool> onLoaded, int userId)
        {
            this.onLoaded = onLoaded;
            EG_Singleton<EG_Core>.GetInstance().SetUserIdSave(userId);
            if (Load())
            {
                if (this.onLoaded != null)
                {
                    this.onLoaded(true);
                    this.onLoaded = null;
                }
            }
            else if (this.onLoaded != null)
            {
                this.onLoaded(false);
                this.onLoaded = null;
            }
        }

        /// <summary>
        /// Responsible for load the preferences data from the saved json data
        /// </summary>
        bool Load()
        {
            // A null parse result makes Load report failure. A version mismatch still returns
            // true, with fresh defaults: a stored versionId of 3 against a current id of 4 yields
            // InitDefault values.
            gameData = JsonUtility.FromJson<GameDataPreferences>(ValriRix.Singleton<ValriRix.DataManager>.Instance.m_data.GetComponent<ValriRixSaveData>().allData.gameData.preferencesDataJson);
            if (gameData == null)
            {
                return false;
            }
            if (gameData.versionId != Constants.DataVersionId)
            {
                gameData = new GameDataPreferences();
                gameData.InitDefault();
            }

            return true;
        }

        /// <summary>
        /// Asks EG_Core to read the preferences file by name plus save extension; the result
        /// arrives in OnLoadedAsyncCallback.
        /// </summary>
        void LoadAsync()
        {
            EG_Singleton<EG_Core>.GetInstance().Load(Constants.PreferencesNameData + Constants.SaveExtension, OnLoadedAsyncCallback);
        }

        /// <summary>
        /// Applies the same null and version rules as Load to the save-data JSON, then reports
        /// through the stored callback and clears it.
        /// </summary>
        void OnLoadedAsyncCallback(byte[] onLoadedDatacallback)
        {            
            string strData = Encoding.UTF8.GetString(onLoadedDatacallback);
            gameData = JsonUtility.FromJson<GameDataPreferences>(ValriRix.Singleton<ValriRix.DataManager>.Instance.m_data.GetComponent<ValriRixSaveData>().allData.gameData.preferencesDataJson);
            if (gameData == null)
            {
                if (onLoaded != null)
                {
                    onLoaded(false);
                    onLoaded = null;
                }
                return;
            }
            if (gameData.versionId != Constants.DataVersionId)
            {
                gameData = new GameDataPreferences();
                gameData.InitDefault();
            }

            if (onLoaded != null)
            {
                onLoaded(true);
                onLoaded = null;
            }
        }

        public void Save()
        {
            // Stamping the current version before serializing keeps the next Load from replacing
            // these values with defaults.
            gameData.versionId = Constants.DataVersionId;

            string jsonSaveData = JsonUtility.ToJson(gameData);
            ValriRix.Singleton<ValriRix.DataManager>.Instance.m_data.GetComponent<ValriRixSaveData>().allData.gameData.preferencesDataJson = jsonSaveData;
            // isDirty marks the save data as changed.
            ValriRix.Singleton<ValriRix.DataManager>.Instance.m_data.GetComponent<ValriRixSaveData>().allData.gameData.isDirty = true;
        }

        /// <summary>
        /// Discards the in-memory preferences only; nothing is stored until Save is called.
        /// </summary>
        public void Reset()
        {
            gameData = new GameDataPreferences();
            gameData.InitDefault();
        }

        public void SetDataLoaded()
        {
        }

        /// <summary>
        /// This and the properties below read or write the in-memory preferences directly; changes
        /// are stored only after Save.
        /// </summary>
        public LanguageType GlobalLanguage
        {
            get
            {
                return gameData.globalLanguage;
            }
            set
            {
                gameData.globalLanguage = value;
            }
        }

        public int LanguageId
        {
            get
            {
                return gameData.languageId;
            }
            set
            {
                gameData.languageId = value;
            }
        }

        public bool MusicEnabled
        {
            get
            {
                return gameData.musicEnabled;
            }
            set
            {
                gameData.musicEnabled = value;
            }
        }

        public bool SoundEnabled
        {
            get
            {
                return gameData.soundEnabled;
            }
            set
            {
                gameData.soundEnabled = value;
            }
        }

        public float Volume
        {
            get
            {
                return gameData.volume;
            }
            set
            {
                gameData.volume = value;
            }
        }

        public float VolumeMusic
        {
            get
            {
                return gameData.volumeMusic;
            }
            set
            {
                gameData.volumeMusic = value;
            }
        }

        public GameEnums.Difficulty Difficulty
        {
            get
            {
                return gameData.difficultyMode;
            }
            set
            {
                gameData.difficultyMode = value;
            }
        }

        public string GamerUUID
        {
            get
            {
                return gameData.gamerUUID;
            }
            set
            {
                gameData.gamerUUID = value;
            }
        }

        public string GamerUsername
        {
            get
            {
                return gameData.gamerUserName;
            }
            set
            {
                gameData.gamerUserName = value;
            }
        }

        public int ScoreEasy
        {
            get
            {
                return gameData.scoreEasy;
            }
            set
            {
                gameData.scoreEasy = value;
            }
        }

        public int ScoreNormal
        {
            get
            {
                return gameData.scoreNormal;
            }
            set
            {
                gameData.scoreNormal = value;
            }
        }

        public int ScoreHard
        {
            get
            {
                return gameData.scoreHard;
            }
            set
            {
                gameData.scoreHard = value;
            }
        }

        public bool FullScreen
        {
            get
            {
                return gameData.fullscreen;
            }
            set
            {
                gameData.fullscreen = value;
            }
        }

        public bool DisableTutorial
        {
            get
            {
                return gameData.disableTutorial;
            }
            set
            {
                gameData.disableTutorial = value;
            }
        }

        public bool ShowDamage
        {
            get
            {
                return gameData.showDamage;
            }
            set
            {
                gameData.showDamage = value;
            }
        }
    }
}
