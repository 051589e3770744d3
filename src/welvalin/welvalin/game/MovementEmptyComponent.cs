 /*
  * A movement component with no per-frame logic of its own. InitComponent does nothing, so the
  * caller must invoke ISetData with an id, a transform, a rigidbody and a rotation speed.
  */
 using UnityEngine;
 using System.Collections.Generic;



 namespace welvalin.welvalin.game
 {
	public class MovementEmptyComponent : MovementBaseComponent
	{
		public MovementEmptyComponent() {}
		public MovementEmptyComponent(MovementEmptyComponent data) : base(data) { }

		public override MovementBaseComponent Clone() { return new MovementEmptyComponent(this); }

		public override void InitComponent(Transform transform, EntityData data, List<BaseComponent> components, params object[] args)
		{
		}

		public override void ISetData(params object[] args)
		{
			// Arguments are positional: fewer than four, or a wrong type in any slot, throws.
			entityId = (uint)args[0];
			SetInitialParameters((Transform) args[1], (Rigidbody) args[2]);
			rotateSpeed = (float) args[3];
		}
	}
 }
