namespace CodeStage.AdvancedFPSCounter.Labels
{
	/// <summary>
	/// Defines position of the FPS UI label on the screen.
	/// </summary>
	public enum LabelAnchor : byte
	{
		/// <summary>
		/// Label will be placed to the upper left camera corner.
		/// </summary>
		UpperLeft,
		/// <summary>
		/// Label will be placed to the upper right camera corner.
		/// </summary>
		UpperRight,
		/// <summary>
		/// Label will be placed to the lower left camera corner.
		/// </summary>
		LowerLeft,
		/// <summary>
		/// Label will be placed to the lower right camera corner.
		/// </summary>
		LowerRight,
		/// <summary>
		/// Label will be placed to the upper center camera corner.
		/// </summary>
		UpperCenter,
		/// <summary>
		/// Label will be placed to the lower center camera corner.
		/// </summary>
		LowerCenter
	}
}
