namespace AnimationOrTween
{
	/// <summary>
	/// Play or stop the tween from its current position.
	/// </summary>

	[DoNotObfuscateNGUI]
	public enum Direction : int
	{
		Reverse = -1,
		Forward = 1,
		/// <summary>
		/// Toggle is 0, so an unset Direction field means Toggle, not Forward.
		/// </summary>
		Toggle = 0,
	}
}
