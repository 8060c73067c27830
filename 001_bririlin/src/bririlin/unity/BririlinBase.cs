namespace bririlin.unity
{
	/// <summary>
	/// The framework's shared service object. The app creates it when it needs one; Finish
	/// releases it when the app terminates.
	/// </summary>
	public class BririlinBase
	{
		private static BririlinBase instance_ = null;

		public BririlinBase()
		{
			instance_ = this;
		}

		public static BririlinBase GetInstance()
		{
			return instance_;
		}

		public virtual void Finish()
		{
			instance_ = null;
		}
	}
}
