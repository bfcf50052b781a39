namespace AndroidTools
{
	/// <summary>
	/// Whether the first run's FPS check is still to be done.
	/// </summary>
	public enum FirstRunState
	{
		FirstRun = 0,
		Checked = 1,
	}

	/// <summary>
	/// The low quality button's saved state.
	/// </summary>
	public enum ButtonQualityState
	{
		Hidden,
		Visible,
	}
}
