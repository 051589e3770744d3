/*
 * Holds the progress of one save slot along with a dirty flag. Only the GameRound and IsLightOn
 * setters mark changes; direct writes to the public fields do not.
 */
using UnityEngine;

[System.Serializable]
public class ValriRixSlotData
{
	public	bool slotInitialized;
	public float timePlayed;
	public int gameRound;
	public bool isLightOn;


	private bool isDirty;

	public ValriRixSlotData()
	{
		Reset();
	}
	
	public int GameRound
	{
		get
		{
			return gameRound;
		}
		set 
		{
			// The check uses the unclamped input, so setting 15 when the round is already 11 still
			// marks the slot dirty.
			if(gameRound!=value)
			{
				// The round stays within 0..11.
				gameRound = Mathf.Clamp(value, 0, 11);
				isDirty =  true;
			}
		}
	}

	public bool IsLightOn
	{
		get
		{
			return isLightOn;
		}
		
		set 
		{
				if(isLightOn != value)
				{
					isLightOn = value;
					isDirty = true;
				}
		}
	}

	public void Reset()
	{
		slotInitialized = false;
		timePlayed = 0.0f;
		gameRound = 0;
		isLightOn = false;
		isDirty =  true;
	}

	public bool IsDirty()
	{
		return (isDirty);
	}

	public void ResetDirty()
	{
		isDirty = false;
	}
}
