using bririlin.unity.ui;

namespace bririlin.unity.form
{
	/// <summary>
	/// A screen on the form manager's stack. The manager calls Init when it is pushed, Update while
	/// it is the current form, Draw every frame and Finish when it is removed; the app calls
	/// Suspend and Resume when it is paused and resumed.
	/// </summary>
	public class FormBase
	{
		private int id_;

		public FormBase(int id)
		{
			id_ = id;
		}

		public int GetId()
		{
			return id_;
		}

		public virtual bool Init()
		{
			return true;
		}

		public virtual bool Update()
		{
			return true;
		}

		public virtual void Draw(Graphics g)
		{
		}

		public virtual bool Suspend()
		{
			return true;
		}

		public virtual bool Resume()
		{
			return true;
		}

		public virtual bool Finish()
		{
			return true;
		}
	}
}
