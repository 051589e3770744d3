namespace welvalin.FX
{
	using Effect = global::welvalin.welvalin.parsedata.Effect;
	using System;
	using UnityEngine;

	/// <summary>
	/// Animation Generic
	/// </summary>
	[Serializable]
	public class SequenceAnimations
	{
		private ISequenceAnimations _animationSequence;

		/// <summary>
		/// Init the Sequence where the effect we will play
		/// </summary>
		public void Init(Transform transform, Effect effect, params object[] args)
		{
			object[] refType = new object[]
			{
				transform, effect
			};
			
			// Builds the type name from "welvalin.FX." plus EffectClassName. Every effect class
			// needs a (Transform, Effect) constructor in that order.
			_animationSequence = Helpers.CreateInstance<ISequenceAnimations>("welvalin.FX.", effect.EffectClassName, refType);
			// Extra args go straight to the effect; only ISequenceMoveLocal reads them.
			_animationSequence.SetData(args);
		}

		/// <summary>
		/// Does the effect.
		/// </summary>
		public void DoEffect(Action onFXFinished = null)
		{
			// Init must run first, or _animationSequence is null here.
			_animationSequence.DoEffect(onFXFinished);
		}
	}
}
