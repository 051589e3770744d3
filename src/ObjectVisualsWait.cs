/*
 * Delays completion of a use by waitTime seconds and does nothing else. Show completes at once.
 */
using System;
using welvalin;
using welvalin.welvalin.util;
using UnityEngine;

public class ObjectVisualsWait : ObjectVisualsBase
{
	[SerializeField]
	private float waitTime = 0.3f;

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
		// StartTimer returns no id here and this class has no Restart, so a started wait cannot be
		// cancelled from this class; with the default 0.3 the callback fires 0.3 s after Use.
		EG_Singleton<EG_Core>.GetInstance().StartTimer(waitTime, this, (cacheAction) =>
		{
			(cacheAction.Context as ObjectVisualsWait).OnWaitCompleted();
		});
	}

	private void OnWaitCompleted()
    {
		if (onCompleteUseBase != null)
		{
			onCompleteUseBase();
			onCompleteUseBase = null;
		}
	}
}
