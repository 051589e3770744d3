/*
 * Groups settings and game data for saving, with Reset and dirty checks that delegate to both
 * parts. Game data holds three slots, a current slot index and two JSON strings, and it is dirty
 * when any slot is dirty or its own flag is set.
 */
using UnityEngine;

[System.Serializable]
public class ValriRixAllData
{
	public ValriRixSettingsData settings;
	public ValriRixGameData gameData;

	public ValriRixAllData()
	{
		settings = new ValriRixSettingsData ();
		gameData = new ValriRixGameData ();
	}

	public void Reset()
	{
		settings.Reset ();
		gameData.Reset ();
	}

	public bool IsDirty()
	{
		return settings.IsDirty () || gameData.IsDirty ();
	}
	public void ResetDirty()
	{
		settings.ResetDirty ();
		gameData.ResetDirty ();
	}
}

[System.Serializable]
public class ValriRixGameData
{
	public ValriRixSlotData[] slotData;
	public string userDataJson;
	public string preferencesDataJson;
	public int currentSlot;
	public bool isDirty;

	public ValriRixGameData()
	{
		Reset ();
	}

	public void Reset()
	{
		slotData = new ValriRixSlotData[3];
		for (int i = 0; i < slotData.Length; i++) 
		{
			slotData [i] = new ValriRixSlotData ();
		}
		// -1 means no slot is chosen; GetCurrentSlotData clamps the index, so -1 returns slot 0
		// and 5 returns slot 2.
		currentSlot = -1;
		userDataJson = "";
		preferencesDataJson = "";
		isDirty = false;
	}

	public ValriRixSlotData GetCurrentSlotData()
	{
		return slotData[Mathf.Clamp(currentSlot,0, slotData.Length-1)];
	}

	public bool IsDirty()
	{
		bool result = false;
		for (int i = 0; i < slotData.Length; i++) 
		{
			result =result || slotData [i].IsDirty();
		}
		return result || isDirty;
	}
	public void ResetDirty()
	{
		// Only the slots are cleared here; the isDirty field keeps its current value.
		for (int i = 0; i < slotData.Length; i++) 
		{
			slotData [i].ResetDirty();
		}
	}
}
