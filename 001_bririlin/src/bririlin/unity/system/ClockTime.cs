namespace bririlin.unity.system
{
	/// <summary>
	/// The app's clock. The app reads no time from it, so when it terminates (Destroy) there is
	/// nothing to stop.
	/// </summary>
	public static class ClockTime
	{
		public static void Destroy()
		{
		}
	}
}
