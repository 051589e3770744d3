/*
 * Switches between two sets of GameObjects, an idle state and a used state. Show and Restart
 * activate every entry of disabledGo and deactivate every entry of enabledGo. Use and Finish do
 * the reverse. Use also plays soundEffect and completes its callback synchronously. Empty arrays
 * make the loops do nothing, and a null entry would throw.
 */
using System;
using welvalin;
using welvalin.welvalin.audio;
using welvalin.welvalin.util;
using UnityEngine;

public class ObjectVisualsMultipleLED : ObjectVisualsBase
{
	[SerializeField]
	private GameObject[] enabledGo;
	[SerializeField]
	private GameObject[] disabledGo;
	[Header("Sound")]
	[SerializeField]
	private AudioFile soundEffect;

	public override void Init()
	{
		EG_Singleton<EG_Core>.GetInstance().SetId(soundEffect);
	}

	public override void Show(Action oncompleteShow)
	{
		for(int i = 0; i < disabledGo.Length; i++)
        {
			disabledGo[i].SetActive(true);
		}

		for (int i = 0; i < enabledGo.Length; i++)
        {
			enabledGo[i].SetActive(false);
		}

        // Show completes at once, since the toggling above is immediate.
        if (oncompleteShow != null)
        {
            oncompleteShow();
            oncompleteShow = null;
        }
    }

    public override void Finish(Action onFinished)
    {
        // Unlike Use, this plays no sound.
        base.Finish(onFinished);
        for (int i = 0; i < disabledGo.Length; i++)
        {
            disabledGo[i].SetActive(false);
        }
        for (int i = 0; i < enabledGo.Length; i++)
        {
            enabledGo[i].SetActive(true);
        }
        // The onFinished argument is invoked directly after the swap, rather than through an
        // inherited field.
        if (onFinished != null)
        {
            onFinished();
        }
    }

    /// <summary>
    /// Restart, like Show, returns both sets to the idle state but invokes no callback.
    /// </summary>
    public override void Restart()
	{
		for (int i = 0; i < disabledGo.Length; i++)
        {
			disabledGo[i].SetActive(true);
		}

		for (int i = 0; i < enabledGo.Length; i++)
        {
			enabledGo[i].SetActive(false);
		}
	}

	public override void Use(Action oncompleteUse)
	{
		base.Use(oncompleteUse);
		EG_Singleton<EG_Core>.GetInstance().PlaySound(soundEffect, soundEffect.GetVolume(), false);
		for (int i = 0; i < disabledGo.Length; i++)
        {
			disabledGo[i].SetActive(false);
		}

		for (int i = 0; i < enabledGo.Length; i++)
        {
			enabledGo[i].SetActive(true);
		}

		// The callback runs in the same frame as Use, after the objects are switched.
		if (onCompleteUseBase != null)
        {
            onCompleteUseBase();
            onCompleteUseBase = null;
        }
    }
}
