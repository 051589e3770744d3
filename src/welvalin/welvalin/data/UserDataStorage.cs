/*
 * Keeps the user's profile and moves it to and from a JSON string held on the data manager's save
 * component. Load records the save user id on the core, parses that string into a profile and
 * reports success or failure once through the callback, which is then cleared. The Save methods
 * stamp the current data version, let the profile copy in progress, write the JSON back and mark
 * the save data dirty; UpdateProfile also asks the data manager to save. SaveToMemory updates the
 * profile without touching the stored string.
 */
using System;
using welvalin.welvalin.game;
using welvalin.welvalin.util;
using ValriRix;
using UnityEngine;

namespace welvalin.welvalin.data
{
	[System.Serializable]
	public class UserDataStorage
	{
		//FF ************************************************************************ VARIABLES

		private Action<bool> onLoaded;

		//DD INSPECTOR ***********************

#pragma warning disable 0649
		//private variables in inspector
		//blueprint of public variables in this class to ease the saving and loading 
		[SerializeField] private UserProfile userProfile = new UserProfile();

#pragma warning restore 0649
		//DD CLASS ***********************
		public UserProfile GetUser
		{
			get { return userProfile; }
		}

		/// <summary>
		/// The callback receives true when the stored JSON yields a profile and false otherwise,
		/// and is cleared after that one call.
		/// </summary>
		public void Load(Action<bool> onLoaded, string name, int userId)
		{
			this.onLoaded = onLoaded;
            EG_Singleton<EG_Core>.GetInstance().SetUserIdSave(userId);

			if (Load(name))
			{
				if (this.onLoaded != null)
					this.onLoaded(true);
				this.onLoaded = null;
			}
			else
			{
				if (this.onLoaded != null)
					this.onLoaded(false);
				this.onLoaded = null;
			}
		}

		private bool Load(string name)
		{
			// If parsing yields null, the profile field becomes null and the Save and
			// UpdateProfile methods then do nothing.
			userProfile = JsonUtility.FromJson<UserProfile>(Singleton<DataManager>.Instance.m_data.GetComponent<ValriRixSaveData>().allData.gameData.userDataJson);

			if (userProfile == null)
				return false;

			return true;
		}

		/// <summary>
		/// Asks the core to load the preferences file and hands the bytes to OnLoadedAsyncCallback.
		/// </summary>
		private void LoadAsync()
		{
			EG_Singleton<EG_Core>.GetInstance().Load(Constants.PreferencesNameData + Constants.SaveExtension, OnLoadedAsyncCallback);
		}

		/// <summary>
		/// Reports through the stored onLoaded callback in the same way as Load, clearing it
		/// afterwards.
		/// </summary>
		private void OnLoadedAsyncCallback(byte[] onLoadedDatacallback)
		{
            string text = System.Text.Encoding.UTF8.GetString(onLoadedDatacallback);

            userProfile = JsonUtility.FromJson<UserProfile>(Singleton<DataManager>.Instance.m_data.GetComponent<ValriRixSaveData>().allData.gameData.userDataJson);

            if (userProfile == null)
            {
                if (onLoaded != null)
                    onLoaded(false);
                onLoaded = null;

                return;
            }

            if (onLoaded != null)
                onLoaded(true);

            onLoaded = null;
        }

		/// <summary>
		/// The game logic's progress is copied into the profile before serializing, so the JSON
		/// includes it; the data is only marked dirty, not written out here.
		/// </summary>
		public void Save(string name, GameLogic logic)
		{
            if (userProfile != null)
            {
				userProfile.SetVersionId(Constants.DataVersionId);
                userProfile.Save(logic);

				string serialized = JsonUtility.ToJson(userProfile);
                Singleton<DataManager>.Instance.m_data.GetComponent<ValriRixSaveData>().allData.gameData.userDataJson = serialized;
                Singleton<DataManager>.Instance.m_data.GetComponent<ValriRixSaveData>().allData.gameData.isDirty = true;
            }
        }

        /// <summary>
        /// Saves using a new GameLogic(0) in place of a live one, so the coins and level recorded
        /// come from that new object.
        /// </summary>
        public void Save(string name)
        {
            if (userProfile != null)
            {
                userProfile.SetVersionId(Constants.DataVersionId);
                userProfile.Save(new GameLogic(0));

                string serialized = JsonUtility.ToJson(userProfile);
                Singleton<DataManager>.Instance.m_data.GetComponent<ValriRixSaveData>().allData.gameData.userDataJson = serialized;
                Singleton<DataManager>.Instance.m_data.GetComponent<ValriRixSaveData>().allData.gameData.isDirty = true;
            }
        }

        public void SaveToMemory(string name, GameLogic logic)
		{
			if (userProfile != null)
			{
				userProfile.SetVersionId(Constants.DataVersionId);
				userProfile.Save(logic);
			}
		}

        /// <summary>
        /// Refreshes only the saved date, stores the JSON, then calls DataManager.Save directly,
        /// where the other Save methods only mark the data dirty.
        /// </summary>
        public void UpdateProfile(string name)
        {
            if (userProfile != null)
            {
                userProfile.SetVersionId(Constants.DataVersionId);
                userProfile.SaveDate();

                string serialized = JsonUtility.ToJson(userProfile);
                Singleton<DataManager>.Instance.m_data.GetComponent<ValriRixSaveData>().allData.gameData.userDataJson = serialized;
                Singleton<DataManager>.Instance.m_data.GetComponent<ValriRixSaveData>().allData.gameData.isDirty = true;

                Singleton<DataManager>.Instance.Save();
            }
        }

        public void SetDataLoaded()
		{
			userProfile.SetDataLoaded();
		}

        public void SetNewData(BaseWeapon[] weapons)
        {
            userProfile.SetNewData(weapons);
        }
    }
}
