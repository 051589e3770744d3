/*
 * Slides objToUse in local space to positionEnd on Use and back to its captured start on Finish,
 * playing soundEffect each way. Each tween reports back through its own OnComplete handler.
 * OnCompleteAnimation invokes the inherited onCompleteUseBase, and OnCompleteAnimationFinish
 * invokes onFinishedBase. Each callback is cleared after one call. Restart snaps the object back
 * to the start without a tween.
 */
using System;
using DG.Tweening;
using welvalin;
using welvalin.welvalin.audio;
using welvalin.welvalin.util;
using UnityEngine;

public class ObjectVisualsMoveObject : ObjectVisualsBase
{
	[SerializeField]
	private GameObject objToUse;
	[SerializeField]
	private Vector3 positionEnd = Vector3.zero;
	[SerializeField]
	private float animationTime = 1f;
	[SerializeField]
	private float animationEndTime = 1f;
	[SerializeField]
	private DG.Tweening.Ease easeTypeIn = DG.Tweening.Ease.Linear;
	[Header("Sound")]
	[SerializeField]
	private AudioFile soundEffect;
	/// <summary>
	/// Local position captured in Awake and again in Init; both Finish and Restart return to it, so
	/// Init must run while the object is at its start.
	/// </summary>
	private Vector3 initialPosition = Vector3.zero;

	private uint timerId;

	private void Awake()
    {
		initialPosition = objToUse.transform.localPosition;
	}

	public override void Init()
	{
        EG_Singleton<EG_Core>.GetInstance().SetId(soundEffect);

        initialPosition = objToUse.transform.localPosition;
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
		if(EG_Singleton<EG_Core>.GetInstance() != null)
        {
			EG_Singleton<EG_Core>.GetInstance().StopTimerWithID(timerId);
		}

		objToUse.transform.localPosition = initialPosition;
	}

	public override void Use(Action oncompleteUse)
	{
		base.Use(oncompleteUse);
		
		// All three components of positionEnd are used here, so x and z move too.
		objToUse.transform.DOLocalMove(new Vector3(positionEnd.x, positionEnd.y, positionEnd.z), animationTime).OnComplete(OnCompleteAnimation).SetEase(easeTypeIn);
		EG_Singleton<EG_Core>.GetInstance().PlaySound(soundEffect, soundEffect.GetVolume(), false);
	}

	public override void Finish(Action onFinished)
    {
        base.Finish(onFinished);
        EG_Singleton<EG_Core>.GetInstance().PlaySound(soundEffect, soundEffect.GetVolume(), false);
        // The return tween uses animationEndTime but the same easeTypeIn as the outward move.
        objToUse.transform.DOLocalMove(new Vector3(initialPosition.x, initialPosition.y, initialPosition.z), animationEndTime).OnComplete(OnCompleteAnimationFinish).SetEase(easeTypeIn);
	}

	private void OnCompleteAnimation()
    {
        if (onCompleteUseBase != null)
        {
            onCompleteUseBase();
            onCompleteUseBase = null;
        }
    }

    private void OnCompleteAnimationFinish()
    {
        if (onFinishedBase != null)
        {
            onFinishedBase();
            onFinishedBase = null;
        }
    }
}
