/*
 * Pauses the game on Use and resumes it on Finish. Use sets EG_Core.GamePaused and starts a 0.04 s
 * timer. When the timer fires, the use callback runs. Show cancels that timer, so re-showing drops
 * a pending completion. Finish clears the pause and invokes the finished callback straight away.
 */
using System;
using welvalin;
using welvalin.welvalin.audio;
using welvalin.welvalin.util;
using UnityEngine;

public class ObjectVisualsPause : ObjectVisualsBase
{
	private uint timerId;

	public override void Show(Action oncompleteShow)
    {
		// timerId is 0 until Use has run once.
		EG_Singleton<EG_Core>.GetInstance().StopTimerWithID(timerId);
		if (oncompleteShow != null)
        {
			oncompleteShow();
			oncompleteShow = null;
		}
	}

	public override void Use(Action oncompleteUse)
	{
		base.Use(oncompleteUse);
		EG_Singleton<EG_Core>.GetInstance().GamePaused = true;
		// The use callback is reported only after this short delay, not in the same call as the
		// pause.
		timerId = EG_Singleton<EG_Core>.GetInstance().StartTimerId(0.04f, true, this, (cacheAction) => 
		{
			(cacheAction.Context as ObjectVisualsPause).OnFinishWithDelay();
		});
	}

	private void OnFinishWithDelay()
    {
		if (onCompleteUseBase != null)
		{
			onCompleteUseBase();
			onCompleteUseBase = null;
		}
	}

	public override void Finish(Action onFinished)
    {
        base.Finish(onFinished);
		EG_Singleton<EG_Core>.GetInstance().GamePaused = false;
		if (onFinishedBase != null)
		{
			onFinishedBase();
			onFinishedBase = null;
		}
	}
}
