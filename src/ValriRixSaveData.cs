/*
 * Wraps a ValriRixAllData instance for the save system. Save passes it to the save manager and
 * then clears its dirty flag, so IsDirty reports false until the data changes again.
 */
using UnityEngine;

[System.Serializable]
public class ValriRixSaveData : MonoBehaviour, ValriRix.IData
{
	public ValriRixAllData allData;

	public ValriRixSaveData()
	{
		Debug.Log("Create your own SaveDataCustom.prefab and Change the ValriRix/Resources/JUCL/SaveDataCustom.prefab");
		allData = new ValriRixAllData();
	}

	public bool IsDirty()
	{
		return (allData.IsDirty());
	}

	public void Load(System.Object data)
	{
		// Throws InvalidCastException unless data is an ValriRixAllData.
		allData = ((ValriRixAllData)data);
	}

	public void Reset()
	{
		allData.Reset();
	}

	public void Save(ValriRix.ISave saveManager)
	{
		saveManager.SaveFile(allData);
		allData.ResetDirty();
	}
}
