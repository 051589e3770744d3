/*
 * Runs a toxic-gas sequence in timed stages sharing one timerId. Restart puts the idle state back:
 * it plays the gas particles, shows objectToUse and resets the camera. Use fires the camera
 * trigger, stops the particles and plays soundEffect2. After durationTime it calls Hide, which
 * plays soundEffect and hides the object. After the inherited delayToInit, FinishCameraAnimation
 * ends camera animations and invokes the use callback.
 */
using System;
using welvalin;
using welvalin.welvalin.audio;
using welvalin.welvalin.core;
using welvalin.welvalin.util;
using UnityEngine;

public class ObjectVisualsToxicGas : ObjectVisualsBase
{
	[SerializeField]
	private float durationTime = 6f;
	[SerializeField]
	protected GameObject objectToUse;
	[SerializeField]
	private BaseFX[] particlesPickup;
	[SerializeField]
	private CameraBaseTrigger cameraTrigger;
	/// <summary>
	/// Passed to both timers to choose their pause behaviour.
	/// </summary>
	[SerializeField]
	private bool usesGamePaused;
	[Header("Sound")]
	[SerializeField]
	protected AudioFile soundEffect;
	[SerializeField]
	protected AudioFile soundEffect2;

	/// <summary>
	/// Holds whichever stage timer is pending; Hide overwrites it, so Restart always cancels the
	/// current stage.
	/// </summary>
	private uint timerId;

	public override void Init()
	{
		EG_Singleton<EG_Core>.GetInstance().SetId(soundEffect);
		EG_Singleton<EG_Core>.GetInstance().SetId(soundEffect2);
	}

	public override void Restart()
	{
		cameraTrigger.Restart();

		if (EG_Singleton<EG_Core>.GetInstance() != null)
		{
			EG_Singleton<EG_Core>.GetInstance().StopTimerWithID(timerId);
		}

		// Restart, not Init, starts the particles, so the idle gas shows only once Restart has
		// run.
		for (int i = 0; i < particlesPickup.Length; i++)
        {
			particlesPickup[i].PlayEffect(-1, null);
		}

		objectToUse.SetActive(true);
	}

	public override void Show(Action oncompleteShow)
    {
        if (oncompleteShow != null)
        {
            oncompleteShow();
            oncompleteShow = null;
        }
    }

    public override void Use(Action oncompleteUse)
	{
		base.Use(oncompleteUse);
		cameraTrigger.Execute();

		for (int i = 0; i < particlesPickup.Length; i++)
        {
			particlesPickup[i].StopEffect();
		}

		EG_Singleton<EG_Core>.GetInstance().PlaySound(soundEffect2, soundEffect2.GetVolume(), false);
		// With the default durationTime of 6, Hide runs 6 s after Use, then FinishCameraAnimation
		// after a further delayToInit seconds.
		timerId = EG_Singleton<EG_Core>.GetInstance().StartTimerId(durationTime, usesGamePaused, this, (cacheAction) =>
		{
			(cacheAction.Context as ObjectVisualsToxicGas).Hide();
		});
	}

	private void Hide()
    {
        EG_Singleton<EG_Core>.GetInstance().PlaySound(soundEffect, soundEffect.GetVolume(), false);
        objectToUse.SetActive(false);

		timerId = EG_Singleton<EG_Core>.GetInstance().StartTimerId(delayToInit, usesGamePaused, this, (cacheAction) =>
		{
			(cacheAction.Context as ObjectVisualsToxicGas).FinishCameraAnimation();
		});
	}

	private void FinishCameraAnimation()
    {
		cameraTrigger.EndCameraAnimations();

		// The callback fires only at the end of both stages.
		if (onCompleteUseBase != null)
        {
            onCompleteUseBase();
            onCompleteUseBase = null;
        }
    }
}
