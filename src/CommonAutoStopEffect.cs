/*
 * Shows the object, plays its particle system and sound, then hides the object again after
 * disableTime seconds through a timer on the EG_Core singleton. Init registers the sound through
 * SetId, and Awake caches the GameObject that PlayEffect and StopEffect toggle. PlayEffect leaves
 * id and position unchanged and ignores newTransform, while CleanStop hides the object and resets
 * id to -1.
 */
using UnityEngine;
using welvalin;
using welvalin.welvalin.audio;
using welvalin.welvalin.util;

public class CommonAutoStopEffect : BaseFX
{
	[Header("Particle effects")]
	[SerializeField] private ParticleSystem particles;
	[Header("Sound")]
	[SerializeField] private AudioFile sound;
	[Header("Disable effect")]
	[SerializeField] private float disableTime = 2f;
	private uint timerId;
	private bool isActive;
	private GameObject go;

	public override bool GetIsActive { get { return isActive; } }

	public override void Init()
	{
		EG_Singleton<EG_Core>.GetInstance().SetId(sound);
	}

	private void Awake()
	{
		go = gameObject;
	}

	private void OnDestroy()
	{
		isActive = false;
		if (go != null)
		{
			go.SetActive(false);
		}

		if (EG_Singleton<EG_Core>.GetInstance() != null)
		{
			EG_Singleton<EG_Core>.GetInstance().StopTimerWithID(timerId);
		}
	}

	public override void PlayEffect(int newId, Transform newTransform)
	{
		go.SetActive(true);
		isActive = true;
		particles.Play(true);

		EG_Singleton<EG_Core>.GetInstance().PlaySound(sound, sound.GetVolume(), false);
		// The callback reaches the effect through Context rather than a captured this. timerId is
		// kept so OnDestroy can cancel a stop that is still pending.
		timerId = EG_Singleton<EG_Core>.GetInstance().StartTimerId(disableTime, this, (cacheAction) =>
		{
			(cacheAction.Context as CommonAutoStopEffect).StopEffect();
		});
	}

	public override void StopEffect()
	{
		isActive = false;
		go.SetActive(false);
	}

	public override void Destroy()
	{
		OnDestroy();
	}

	public override void CleanStop()
	{
		StopEffect();
		id = -1;
	}
}
