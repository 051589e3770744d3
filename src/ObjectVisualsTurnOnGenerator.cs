/*
 * Shows a generator as off or on by swapping the renderer's shared material. Restart applies
 * currentMaterial and Use applies activatedMaterial, plays soundEffect and completes its callback
 * in the same call. Init only registers the sound, so the starting look comes from the scene until
 * Restart runs.
 */
using System;
using welvalin;
using welvalin.welvalin.audio;
using welvalin.welvalin.util;
using UnityEngine;

public class ObjectVisualsTurnOnGenerator : ObjectVisualsBase
{
	[SerializeField]
	private Renderer objectToUse;
	[SerializeField]
	private Material currentMaterial;
	[SerializeField]
	private Material activatedMaterial;
	[Header("Sound")]
	[SerializeField]
	private AudioFile soundEffect;

	public override void Init()
	{
		EG_Singleton<EG_Core>.GetInstance().SetId(soundEffect);
	}

	public override void Show(Action oncompleteShow)
    {
        if (oncompleteShow != null)
        {
            oncompleteShow();
            oncompleteShow = null;
        }
    }

	public override void Restart()
	{
		// sharedMaterial replaces the renderer's material reference without creating a
		// per-renderer instance.
		objectToUse.sharedMaterial = currentMaterial;
	}

	public override void Use(Action oncompleteUse)
	{
		base.Use(oncompleteUse);
		EG_Singleton<EG_Core>.GetInstance().PlaySound(soundEffect, soundEffect.GetVolume(), false);
		objectToUse.sharedMaterial = activatedMaterial;

		// No animation is involved, so completion is reported immediately.
		if (onCompleteUseBase != null)
        {
            onCompleteUseBase();
            onCompleteUseBase = null;
        }
    }
}
