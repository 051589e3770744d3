/*
 * Plays a set of ambient sounds while bodies overlap the attached detection components, scaling
 * their volume by distance. Init gives each detector a new id, hooks its enter, stay and exit
 * callbacks and registers the sounds with the core. Enter and exit share an overlap count that
 * starts and stops playback, and stay rescales the volume on every call. OnDestroy, also reached
 * through IDestroy, unhooks the detectors and stops the sounds.
 */
using UnityEngine;
using welvalin.welvalin.audio;
using welvalin.welvalin.util;
using welvalin;
using welvalin.welvalin.game;

public class AmbienceSound : MonoBehaviour, welvalin.IRestart{

	[SerializeField]
	private AudioFile[] sounds;

	[SerializeField]
	private	float areaRadius = 2;

	[SerializeField]
	private	bool loopSound = true;	

	[SerializeField]
	protected DetectionComponentGO[] detection;
	
	private Transform tr;
	private float soundDiff = 0;
	
	private float masterSound = 0;
	private float finalVolume = 0;
	/// <summary>
	/// Number of bodies inside the detectors; playback starts when it goes from 0 to 1 and stops
	/// when it falls back to 0.
	/// </summary>
	private int totalCollisions = 0;

	void Awake()
	{
		tr = transform;
	}
	
	void OnDestroy()
	{
		for(int i = 0; i < detection.Length; i++)
		{
			detection[i].DisableCollider();
			detection[i].OnEvntTriggerStay = null;
			detection[i].OnEvntTriggerEnter = null;
			detection[i].OnEvntTriggerExit = null;
		}

		if(sounds != null)
		{
			for(int i = 0; i < sounds.Length; i++)
			{
				if(sounds[i] != null && EG_Core.GetInstance()!=null)
				{
					EG_Core.GetInstance().StopSound(sounds[i]);
				}
			}
		}
		sounds = null;
	}

	#region IExternalCalledMethods
	public void Init()
	{
		for(int i = 0; i < detection.Length; i++)
		{
			detection[i].ISetData(new object[]{IdGenerator.GetNewUId()});

			detection[i].OnEvntTriggerEnter = TriggerEnter;
			detection[i].OnEvntTriggerExit = TriggerExit;
			detection[i].OnEvntTriggerStay = TriggerStay;
			detection[i].EnableCollider();
		}
		totalCollisions = 0;
		InitSound();
	}
	
	public void IDestroy()
	{

		OnDestroy();
	}
	
	public void IOnRestart()
	{
		// Clears the count without stopping sounds that are already playing.
		totalCollisions = 0;
	}
	
	#endregion
	
	private void InitSound()
	{
		for(int i = 0; i < sounds.Length; i++)
		{
			EG_Core.GetInstance().SetId(sounds[i]);
		}
	}

	private void TriggerEnter(Transform transform)
	{		
		totalCollisions ++;
		// True only when the count is exactly 1, so later overlaps do not restart playback.
		if(totalCollisions > 0 && totalCollisions < 2){
			
			for(int i = 0; i < sounds.Length; i++)
			{
				// Each pass overwrites masterSound, so it ends up as the volume of the last sound
				// in the array.
				masterSound = sounds[i].GetVolume();
			}
			
			PlaySound();
		}
	}

	private void TriggerStay(Transform transform)
	{
		float d = Vector3.Distance(transform.position,tr.position);
		soundDiff =  Helpers.Map01(d,0.0f,areaRadius);
		
		// Inverting and clamping keeps the factor within 0..1; a mapped value of 1.3 gives -0.3,
		// which clamps to 0 and silences the sounds.
		soundDiff = 1.0f - soundDiff;
		soundDiff = Mathf.Clamp(soundDiff,0.0f,1.0f);
		
		finalVolume = soundDiff * masterSound;
		ModifySound(finalVolume);
	}
	
	private void TriggerExit(Transform transform)
	{
		totalCollisions --;
		if(totalCollisions <= 0)
		{
			// Resetting to 0 keeps an extra exit from pushing the count below zero.
			totalCollisions = 0;
			StopSound();
		}
	}

	public void PlaySound()
	{
		for(int i = 0; i < sounds.Length; i++)
		{
			EG_Core.GetInstance().PlaySoundNoVolume(sounds[i],loopSound);
		}
	}

	private void ModifySound(float value)
	{
		for(int i = 0; i < sounds.Length; i++)
		{
			EG_Core.GetInstance().ChangeSoundVolumeToMaster(sounds[i],value);
		}
	}

	public void StopSound()
	{
		for(int i = 0; i < sounds.Length; i++)
		{
			EG_Core.GetInstance().StopSound(sounds[i]);
		}
	}


	#region EditorDraw

	void OnDrawGizmos(){
		Gizmos.color = new Color(255,255,00,120.0f);
		Gizmos.DrawWireSphere(transform.position,areaRadius);
	}
	#endregion
	
}
