/*
 * Serializable animation setup: the root lists character controllers, and each controller groups
 * animations under a pivot animator name. Each entry holds clip and variable names, an offset, a
 * hash, a length and playing and loop flags.
 */
namespace welvalin.welvalin.parsedata
{
	using System;
	using System.Collections.Generic;

	/// <summary>
	/// Parse animations
	/// </summary>
	[Serializable]
	public class AnimationsParseJsonData
	{
		public string AnimationName = string.Empty;
		public string ClipName      = string.Empty;
		public string VariableName  = string.Empty;
		public float  OffsetAnimation;
		/// <summary>
		/// Stored as given; nothing here computes it from the names.
		/// </summary>
		public int Hash;
		public float AnimationLength;
		public bool AnimationIsPlaying;
		public bool IsLoop;
	}

	[Serializable]
	public class ControllersAnimationParseJsonData
	{
		public string Name = string.Empty;
		public List<AnimationsListJsonData> AnimationList = new List<AnimationsListJsonData>();
	}

	[Serializable]
	public class AnimationsListJsonData
	{
		public string                              PivotAnimatorName = string.Empty;
		public List<AnimationsParseJsonData> Animations       = new List<AnimationsParseJsonData>();
	}

	[Serializable]
	public class PARSERootAnimationControllersJsonData
	{
		public List<ControllersAnimationParseJsonData> CharacterAnimations = new List<ControllersAnimationParseJsonData>();
	}
}
