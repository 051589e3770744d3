/*
 * Plays particles and a sound and parents the object to newTransform, with no timer. The object
 * stays attached until StopEffect or CleanStop returns it to parentTR, moves it off-screen, hides
 * it and resets id to -1. parentTR is first read in Awake and read again on each play.
 */
using welvalin;
using welvalin.welvalin.audio;
using welvalin.welvalin.util;
using UnityEngine;

public class CommonEffect : BaseFX
{
	[Header("Particle effects")]
	[SerializeField] private ParticleSystem particles;
	[Header("Sound")]
	[SerializeField] private AudioFile sound;
	private bool isActive;
	private GameObject go;
	private Transform parentTR;

	public override bool GetIsActive { get { return isActive; } }

	public override void Init()
	{
		EG_Singleton<EG_Core>.GetInstance().SetId(sound);
	}

	private void Awake()
	{
		go = gameObject;
		parentTR = go.transform.parent;
		DontDestroyOnLoad(gameObject);
	}

	private void OnDestroy()
	{
		isActive = false;
		if (go != null)
		{
			go.SetActive(false);
		}
		parentTR = null;
		go = null;
		particles = null;
		sound = null;
	}

	public override void PlayEffect(int newId, Transform newTransform)
	{
		go.SetActive(true);
		id = newId;
		isActive = true;
		particles.Play(true);
		parentTR = go.transform.parent;
		// Assigning parent keeps the current world position, so the effect is not moved onto
		// newTransform. From here on it only follows newTransform as that transform moves.
		go.transform.parent = newTransform;

		EG_Singleton<EG_Core>.GetInstance().PlaySound(sound, sound.GetVolume(), false);
	}

	public override void StopEffect()
	{
		isActive = false;
		go.transform.parent = parentTR;
		go.transform.position = Constants.Static_OutsideScreenPos;
		go.SetActive(false);
		id = -1;
	}

	public override void Destroy()
	{
		OnDestroy();
	}

	public override void CleanStop()
	{
		StopEffect();
	}
}
