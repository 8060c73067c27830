namespace bririlin.unity.system.notification.ui
{
	/// <summary>
	/// Schedules the app's local notifications when it goes to the background. The app creates its
	/// own subclass; without one GetInstance is null and nothing is scheduled.
	/// </summary>
	public class NotifyManager
	{
		private static NotifyManager instance_ = null;

		public NotifyManager()
		{
			instance_ = this;
		}

		public static NotifyManager GetInstance()
		{
			return instance_;
		}

		public virtual void OnNotify()
		{
		}
	}
}
