/*
 * Stores preferences as strings in a dictionary and tracks a dirty flag, so a caller can tell when
 * the data changed since it last called ResetDirty. Typed setters convert values with ToString and
 * mark the data dirty only when a key is added or the stored text differs. Typed getters parse the
 * stored text and return the given default when the key is missing or parsing fails.
 */
using System.Collections.Generic;

[System.Serializable]
public class PlayerPrefsEmulatorData
{
	public Dictionary<string,string> ppDictionary;
	/// <summary>
	/// Starts true, because the constructor calls Reset, so a fresh instance counts as changed
	/// until ResetDirty is called.
	/// </summary>
	bool isDirty;

	public PlayerPrefsEmulatorData()
	{
		ppDictionary = new Dictionary<string, string>();
		Reset ();
	}

	public void Reset()
	{
		ppDictionary.Clear ();
		isDirty = true;
	}

	public bool IsDirty()
	{
		return isDirty;
	}

	public void ResetDirty()
	{
		isDirty = false;
	}

	public bool GetBool(string key, bool default_value)
	{
		bool result = default_value;
		if (ppDictionary.ContainsKey (key)) 
		{
			try
			{
				// bool.Parse accepts the True and False text that SetBool writes, so values
				// round-trip; any other text falls back to the default.
				result = bool.Parse(ppDictionary [key]);
			}
			catch(System.Exception)
			{result = default_value;}
		}
		else return default_value;
		return result;

	}

	public int GetInt(string key, int default_value)
	{
		int result=default_value;
		if (ppDictionary.ContainsKey (key)) 
		{
			try
			{
				result = int.Parse(ppDictionary [key]);
			}
			catch(System.Exception)
			{result = default_value;}
		}
		else return default_value;
		return result;
	}

	public long GetLong(string key, long default_value)
	{
		long result=default_value;
		if (ppDictionary.ContainsKey (key)) 
		{
			try
			{
				result = long.Parse(ppDictionary [key]);
			}
			catch(System.Exception)
			{result = default_value;}
		}
		else return default_value;
		return result;
	}

	public float GetFloat(string key, float default_value)
	{
		float result=default_value;
		if (ppDictionary.ContainsKey (key)) 
		{
			try
			{result = float.Parse(ppDictionary [key]);}
			catch(System.Exception)
			{result = default_value;}
		}
		else return default_value;
		return result;
	}

	public string GetString(string key, string default_value)
	{
		string result=default_value;
		if (ppDictionary.ContainsKey (key)) 
		{
			try
			{result = ppDictionary [key];}
			catch(System.Exception)
			{result = default_value;}
		}
		else return default_value;
		return result;
	}

	public void SetLong(string key, long new_value)
	{
		SetValue (key, new_value.ToString ());
	}

	public void SetInt(string key, int new_value)
	{
		SetValue (key, new_value.ToString ());
	}

	public void SetFloat(string key, float new_value)
	{
		SetValue (key, new_value.ToString ());
	}

	public void SetString(string key, string new_value)
	{
		SetValue (key, new_value);
	}

	public void SetBool(string key, bool new_value)
	{
		SetValue (key, new_value.ToString ());
	}

	void SetValue(string key, string new_value)
	{
		if (ppDictionary.ContainsKey (key)) 
		{
			// Setting the same value again, such as SetInt("a", 5) twice, marks the data dirty
			// only on the first call.
			if (ppDictionary [key] != new_value) 
			{
				isDirty = true;
				ppDictionary [key] = new_value;
			}
		}
		else 
		{
			isDirty = true;
			ppDictionary.Add (key, new_value);
		}
	}

	public bool HasKey(string key)
	{
		if (ppDictionary.ContainsKey (key)) 
		{
			return true;
		}
		return false;
	}

	public void DeleteKey(string key)
	{
		ppDictionary.Remove (key);
		// Marks the data dirty even when the key was not present.
		isDirty = true;
	}

	public void DeleteAll()
	{
		ppDictionary.Clear ();
		isDirty = true;
	}
}
