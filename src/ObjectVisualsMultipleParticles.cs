/*
 * Plays a set of pickup particle effects, then hides objectToUse shortly after. Use plays the
 * sound and starts each BaseFX in particlesPickup under the parentParticles entry at the same
 * index. It schedules Hide after 0.1 s and calls the use callback at once, before the hide
 * happens. Restart cancels a pending hide, stops every effect and reactivates objectToUse.
 */
using System;
using welvalin;
using welvalin.welvalin.audio;
using welvalin.welvalin.core;
using welvalin.welvalin.util;
using UnityEngine;

public class ObjectVisualsMultipleParticles : ObjectVisualsBase
{
	[SerializeField]
	protected GameObject objectToUse;
	[SerializeField]
	private BaseFX[] particlesPickup;
	[SerializeField]
	private Transform[] parentParticles;
	[Header("Sound")]
	[SerializeField]
	protected AudioFile soundEffect;

	/// <summary>
	/// Id of the pending Hide timer, kept so Restart can cancel it.
	/// </summary>
	private uint timerId;

	public override void Init()
	{
		EG_Singleton<EG_Core>.GetInstance().SetId(soundEffect);

		for (int i = 0; i < particlesPickup.Length; i++)
        {
			particlesPickup[i].Init();
		}
	}

	public override void Restart()
	{
		if(EG_Singleton<EG_Core>.GetInstance() != null)
        {
			EG_Singleton<EG_Core>.GetInstance().StopTimerWithID(timerId);
		}

        for (int i = 0; i < particlesPickup.Length; i++)
        {
            particlesPickup[i].StopEffect();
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
		EG_Singleton<EG_Core>.GetInstance().PlaySound(soundEffect, soundEffect.GetVolume(), false);
		for (int i = 0; i < particlesPickup.Length; i++)
        {
			// Index i is shared with parentParticles, so that array needs at least as many entries
			// as particlesPickup, or this line throws.
			particlesPickup[i].PlayEffect(-1, parentParticles[i]);
		}

		timerId = EG_Singleton<EG_Core>.GetInstance().StartTimerId(0.1f, this, (cacheAction) =>
		{
			(cacheAction.Context as ObjectVisualsMultipleParticles).Hide();
		});

        // The callback is not tied to the 0.1 s timer; callers proceed while objectToUse is still
        // visible.
        if (onCompleteUseBase != null)
        {
            onCompleteUseBase();
            onCompleteUseBase = null;
        }
    }

	private void Hide()
    {
		objectToUse.SetActive(false);
    }
}
