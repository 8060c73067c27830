namespace bririlin.unity.form
{
	/// <summary>
	/// Events of the app's life that the form manager hears about.
	/// </summary>
	public enum AppEventType
	{
		Hidden,
		Resume,
		Exit
	}
}
