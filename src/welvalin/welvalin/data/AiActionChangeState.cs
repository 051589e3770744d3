/*
 * Switches the AI to another named state after a fixed wait. The first Execute after entering
 * starts one timer, and when it fires the behaviour starts the state named by the ChangeToState
 * parameter.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
namespace welvalin.welvalin.data
{
	[System.Serializable]
	public class AiActionChangeState : AiBaseAction
	{
		public AiActionChangeState() : base() { }
		public AiActionChangeState(List<string> parameters) : base(parameters)
		{
			// Both keys must be present in the parameters. The wait is parsed with the invariant
			// culture, so "1.5" reads as 1.5 in any locale.
			timeToWait = float.Parse(this.parameters["TimeToWait"].ToString(),CultureInfo.InvariantCulture);
			newState = this.parameters["ChangeToState"].ToString();
		}

		public override void OnEnterState()
		{
			base.OnEnterState();
			alreadyExecuted = false;
		}

		public override void OnExitState()
		{
			alreadyExecuted = false;
			base.OnExitState();
			util.EG_Singleton<EG_Core>.GetInstance().StopTimerWithID(timerId);
			timerId = 0;
		}

		public override void OnDestroy()
		{
            base.OnDestroy();

			if (util.EG_Singleton<EG_Core>.GetInstance() != null)
			{
				util.EG_Singleton<EG_Core>.GetInstance().StopTimerWithID(timerId);
			}
		}

		public override void Execute()
		{
			// Only the first call per entry starts the timer; later calls return until
			// OnEnterState or OnExitState resets the flag.
			if (alreadyExecuted)
				return;

			alreadyExecuted = true;

			timerId = util.EG_Singleton<EG_Core>.GetInstance().StartTimerId(timeToWait, this,
				cacheAction =>
				{
					(cacheAction.Context as AiActionChangeState).ChangeToState();
				});
		}

		private void ChangeToState()
		{
			aiState.EntityBehaviour.StartWithState(newState);
		}

		private readonly float timeToWait;
		private readonly string newState;

		private uint timerId;
		private bool alreadyExecuted;
	}
}
