/*
 * Raises objToUse along its local y when used, looping through a camera trigger and two sounds.
 * Use fires cameraTrigger, starts the tween and plays soundEffect with true as its third argument.
 * When the tween ends, OnCompleteAnimation stops that sound and plays soundEffect2. It then either
 * calls the inherited onCompleteUseBase at once or, when mustFinish is set, stops the camera and
 * waits 0.3 s before ending camera animations and calling it. Restart cancels that timer, resets
 * the camera trigger and puts the object back.
 */
using System;
using DG.Tweening;
using welvalin;
using welvalin.welvalin.audio;
using welvalin.welvalin.core;
using welvalin.welvalin.util;
using UnityEngine;

public class ObjectVisualsMoveBridge : ObjectVisualsBase
{
	[SerializeField]
	private GameObject objToUse;
	[SerializeField]
	private Vector3 positionEnd = Vector3.zero;
	[SerializeField]
	private float animationTime = 1f;
	[SerializeField]
	private DG.Tweening.Ease easeTypeIn = DG.Tweening.Ease.Linear;
	[SerializeField]
	private CameraBaseTrigger cameraTrigger;
	[SerializeField]
	private bool mustFinish;
	[Header("Sound")]
	[SerializeField]
	private AudioFile soundEffect;
	[SerializeField]
	private AudioFile soundEffect2;
	/// <summary>
	/// Holds a world-space position, although the tween works in local space; Restart writes it
	/// back through transform.position.
	/// </summary>
	private Vector3 initialPosition = Vector3.zero;

	private uint timerId;

	private void Awake()
    {
		initialPosition = objToUse.transform.position;
	}

	public override void Init()
	{
        EG_Singleton<EG_Core>.GetInstance().SetId(soundEffect);
        EG_Singleton<EG_Core>.GetInstance().SetId(soundEffect2);
        // Recaptures the position, so Init must run while the object is at its rest height, or
        // Restart will return it to the raised spot.
        initialPosition = objToUse.transform.position;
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
		// The singleton is null-checked only here, so Restart does not throw when GetInstance
		// returns null.
		if(EG_Singleton<EG_Core>.GetInstance() != null)
        {
			EG_Singleton<EG_Core>.GetInstance().StopTimerWithID(timerId);
		}
		cameraTrigger.Restart();
		objToUse.transform.position = initialPosition;
	}

	public override void Use(Action oncompleteUse)
	{
		base.Use(oncompleteUse);
        cameraTrigger.Execute();
        // Only the y of positionEnd is used; x and z come from the current local position.
        objToUse.transform.DOLocalMove(new Vector3(objToUse.transform.localPosition.x, positionEnd.y, objToUse.transform.localPosition.z), animationTime).OnComplete(OnCompleteAnimation).SetEase(easeTypeIn);
		EG_Singleton<EG_Core>.GetInstance().PlaySound(soundEffect, soundEffect.GetVolume(), true);
	}

	private void OnCompleteAnimation()
    {
        EG_Singleton<EG_Core>.GetInstance().StopSound(soundEffect);
        EG_Singleton<EG_Core>.GetInstance().PlaySound(soundEffect2, soundEffect2.GetVolume(), false);
        // With mustFinish the completion callback is deferred until EndRestoreCameraActions;
        // otherwise it fires straight after the tween and the camera is neither stopped nor ended
        // here.
        if(mustFinish)
        {
            cameraTrigger.Stop();

            // The id is stored so Restart can cancel the pending call; the lambda reaches this
            // instance through cacheAction.Context.
            timerId = EG_Singleton<EG_Core>.GetInstance().StartTimerId(0.3f, this, (cacheAction) =>
            {
                (cacheAction.Context as ObjectVisualsMoveBridge).EndRestoreCameraActions();
            });
        }
        else if (onCompleteUseBase != null)
        {
            onCompleteUseBase();
            onCompleteUseBase = null;
        }
    }
    private void EndRestoreCameraActions()
    {
        cameraTrigger.EndCameraAnimations();
        // The callback is cleared after one call, so a second completion does nothing.
        if (onCompleteUseBase != null)
        {
            onCompleteUseBase();
            onCompleteUseBase = null;
        }
    }
}
