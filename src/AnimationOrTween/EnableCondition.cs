namespace AnimationOrTween
{
	/// <summary>
	/// Enabling condition controls what happens to the target if it's disabled upon Play.
	/// </summary>

	[DoNotObfuscateNGUI]
	public enum EnableCondition : int
	{
		/// <summary>
		/// DoNothing is 0, so it is what an unset field holds.
		/// </summary>
		DoNothing,
		EnableThenPlay,
		IgnoreDisabledState,
	}
}
