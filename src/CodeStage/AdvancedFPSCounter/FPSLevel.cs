namespace CodeStage.AdvancedFPSCounter
{
	/// <summary>
	/// Current FPS level for the counter which is calculated by comparing current FPS with defined FPS levels above zero.
	/// </summary>
	public enum FPSLevel : byte
	{
		/// <summary>
		/// FPS is normal - more than Normal FPS level defined at the FPS Counter component.
		/// </summary>
		Normal,
		/// <summary>
		/// FPS is lower than Normal FPS level but higher than Critical FPS level defined at the FPS Counter component.
		/// </summary>
		Warning,
		/// <summary>
		/// FPS is lower than Critical FPS level defined at the FPS Counter component.
		/// </summary>
		Critical
	}
}
