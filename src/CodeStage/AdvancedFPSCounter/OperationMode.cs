namespace CodeStage.AdvancedFPSCounter
{
	/// <summary>
	/// Defines different operation modes of the FPS Counter component.
	/// </summary>
	public enum OperationMode : byte
	{
		/// <summary>
		/// No FPS calculations will be performed during this mode.
		/// </summary>
		Disabled,

		/// <summary>
		/// Calculations will be performed in the background using a cheapest method from all.
		/// Concrete implementation will depend on the target platform.
		/// </summary>
		Background,

		/// <summary>
		/// Heavy-detailed calculations will be performed, 
		/// but it will allow you to later select and show or hide various useful statistics about your game performance.
		/// </summary>
		Normal
	}
}
