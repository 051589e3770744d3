/*
 * On each execution it checks the entity's dead flag and, once the flag is set, switches the
 * behaviour to the state named Dead.
 */
using System.Collections.Generic;
using UnityEngine;

namespace welvalin.welvalin.data
{
	[System.Serializable]
	public class AiActionCheckIsDead : AiBaseAction
	{
		public AiActionCheckIsDead() : base() { }
		public AiActionCheckIsDead(List<string> parameters) : base(parameters) { }

		public override void Execute()
		{
			if (aiState.EntityBehaviour.GetEntity.IGetIsDead)
			{
				aiState.EntityBehaviour.StartWithState("Dead");
			}
		}
	}
}
