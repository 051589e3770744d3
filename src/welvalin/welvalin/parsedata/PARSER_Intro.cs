namespace welvalin.welvalin.parsedata
{
	using System;
	using System.Collections.Generic;
	using UnityEngine;

	/// <summary>
	/// Intro
	/// </summary>
	[Serializable]
	public class IntroData
	{
		public float InitialTime;
		public List<IntroDialogData> Dialogs = new List<IntroDialogData>();
	}

	// Each dialog
	[Serializable]
	public class IntroDialogData
	{
		public int Number;
		public List<Sequence> Sequences = new List<Sequence>();
	}

	// Each event
	[Serializable]
	public class Sequence
	{
		public float WaitTime;
		public string           Text;
		public string           Image;
		public float  ClearTextOn;
		public string   Sound;
		public int SizeX;
		public int SizeY;
		public bool Reset = false;
		/// <summary>
		/// Starts at 1 rather than 0.
		/// </summary>
		public int  Depth = 1;
		public Vector3 Position = Vector3.zero;
		/// <summary>
		/// Each entry is one FX effect played for this step.
		/// </summary>
		public List<Effect> Effect = new List<Effect>();
	}
	
	// Each effect
	[Serializable]
	public class Effect
	{
		/// <summary>
		/// Appended to "welvalin.FX." to pick the effect class. EaseType must be an exact
		/// DG.Tweening.Ease member name.
		/// </summary>
		public string EffectClassName;
		public string EaseType;
		public float Duration;
		/// <summary>
		/// ISequenceShake reads this as the vibrato count.
		/// </summary>
		public float Delay;
		public int   Depth;
		public bool  Destroy         = false;
		/// <summary>
		/// 0 disables the fade-out, the move back and the timed kill.
		/// </summary>
		public float TimeToDisappear = 0f;
		public bool  Disappear       = false;
		/// <summary>
		/// Means the destination, the target scale or the shake strength, depending on the effect
		/// class.
		/// </summary>
		public Vector3 MovementOrScale;
	}

	[Serializable]
	public class ParseIntroData
	{
		public IntroData Intro = new IntroData();
	}
}
