using java.lang;

namespace bririlin.unity.system
{
	/// <summary>
	/// The app's clock: the time since it started, in milliseconds. Destroy stops it when the app
	/// terminates.
	/// </summary>
	public static class ClockTime
	{
		private static long startTime_ = JSystem.CurrentTimeMillis();
		private static long stopTime_ = -1;

		public static void Destroy()
		{
			stopTime_ = JSystem.CurrentTimeMillis();
		}
	}
}
