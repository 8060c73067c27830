// Stand-in for the analytics service (not to be had here): it does nothing.
namespace bririlin.unity.analytics
{
	public static class AnalyticsTracker
	{
		public static void Setup()
		{
		}

		public static void DispatchPageView()
		{
		}
	}
}
