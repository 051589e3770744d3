/*
 * Attaches a particle-and-sound effect to a given transform for disableTime seconds. It then
 * returns the effect to its earlier parent, parks it at Constants.Static_OutsideScreenPos and
 * hides it. DontDestroyOnLoad keeps the object across scene loads. OnDestroy, also reachable
 * through Destroy, drops the cached references and cancels any pending timer.
 */
using UnityEngine;
using welvalin;
using welvalin.welvalin.audio;
using welvalin.welvalin.util;

public class CommonAutoStopWithParentEffect : BaseFX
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
	private Transform parentTR;

	public override bool GetIsActive { get { return isActive; } }

	public override void Init()
	{
		EG_Singleton<EG_Core>.GetInstance().SetId(sound);
		parentTR = go.transform.parent;
	}

	private void Awake()
	{
		go = gameObject;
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
		if (EG_Singleton<EG_Core>.GetInstance() != null)
		{
			EG_Singleton<EG_Core>.GetInstance().StopTimerWithID(timerId);
		}
	}

	public override void PlayEffect(int newId, Transform newTransform)
	{
		go.SetActive(true);
		id = newId;
		isActive = true;
		// parentTR is captured again on every play. If the effect is played twice without a stop,
		// it records the first newTransform, and StopEffect returns the object there.
		parentTR = go.transform.parent;
		go.transform.parent = newTransform;
		// A zero local position and identity rotation place the effect exactly on newTransform,
		// however it was positioned before.
		go.transform.localPosition = Vector3.zero;
		go.transform.localRotation = Quaternion.identity;
		particles.Play(true);

		EG_Singleton<EG_Core>.GetInstance().PlaySound(sound, sound.GetVolume(), false);
		timerId = EG_Singleton<EG_Core>.GetInstance().StartTimerId(disableTime, this, (cacheAction) =>
		{
			(cacheAction.Context as CommonAutoStopWithParentEffect).StopEffect();
		});
	}

	public override void StopEffect()
	{
		isActive = false;
		go.transform.parent = parentTR;
		// This position is set after reparenting and in world space, so the hidden object lands on
		// the same off-screen point whatever its parent is.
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
