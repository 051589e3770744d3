/*
 * Stores player settings (volumes, fullscreen, graphics level and language index) along with a
 * dirty flag. The property setters clamp their input and mark the settings dirty even when the
 * value is unchanged. ResetDirty clears the flag.
 */
using UnityEngine;

[System.Serializable]
public class ValriRixSettingsData
{
	/// <summary>
	/// The AutoDetectLanguage indices point into this array: 0 is "en" and 8 is "pt-BR".
	/// </summary>
	public static readonly string[] languages = new string[]{"en","es", "ca", "de", "sv", "fr", "ru", "nl", "pt-BR"};
	
	public float musicVolume;
	public float soundVolume;
	public bool fullscreen;
	public int graphics;
	public int language;

	private bool isDirty;

	public ValriRixSettingsData()
	{
		Reset();
	}

	public void AutoDetectLanguage()
	{

		switch(Application.systemLanguage)
		{
			case SystemLanguage.Spanish:
				// The field is written directly here, so detection does not mark the settings
				// dirty.
				language = 1;
				break;
			case SystemLanguage.Catalan:
				language = 2;
				break;
			case SystemLanguage.German:
				language = 3;
				break;
			case SystemLanguage.Swedish:
				language = 4;
				break;
			case SystemLanguage.French:
				language = 5;
				break;
			case SystemLanguage.Russian:
				language = 6;
				break;
			case SystemLanguage.Dutch:
				language = 7;
				break;
			case SystemLanguage.Portuguese:
				language = 8;
				break;

			default:
				language = 0;
				break;
		}
	}

	public void Reset()
	{
		Debug.Log("Reset Settings");
		// Volumes use a 0..10 scale, which matches the clamping in the property setters.
		musicVolume = 10.0f;
		soundVolume = 10.0f;
		graphics = 0;
		isDirty = true;
		// -1 lies outside the indices of the languages array. Reset leaves fullscreen untouched.
		language = -1;
	}

	public bool IsDirty()
	{
		return (isDirty);
	}
	
	#region Properties

	public int Language
	{
		get
		{
			return language;
		}
		
		set
		{
			language = value;
			isDirty = true;
		}
	}

	public bool FullScreen
	{
		get
		{
			return fullscreen;
		}
		
		set
		{
			fullscreen =  value;
			isDirty = true;
		}
	}
	
	public int Graphics
	{
		get
		{
			return graphics;
		}
		
		set
		{
			// An input of 5 is stored as 3, and -1 is stored as 0.
			graphics = Mathf.Clamp(value, 0, 3);	
			isDirty = true;
		}
	}

	public float SoundVolume
	{
		get
		{
			return soundVolume;
		}
		
		set
		{
			soundVolume = Mathf.Clamp(value,0.0f,10.0f);
			isDirty = true;
		}
	}

	public float MusicVolume
	{
		get
		{
			return musicVolume;
		}
		
		set
		{
			musicVolume = Mathf.Clamp(value,0.0f,10.0f);
			isDirty = true;
		}
	}	
	#endregion

	public void ResetDirty()
	{
		isDirty = false;
	}
}
