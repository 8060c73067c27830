using System.Collections.Generic;
using bririlin.unity.ui;

namespace bririlin.unity.surface
{
	/// <summary>
	/// The drawing surface: it holds the touch areas that the forms register while they draw and
	/// turns the canvas's touches into key codes. The app's surface derives from it.
	/// </summary>
	public class SurfaceManagerBase
	{
		private static SurfaceManagerBase instance_ = null;

		protected List<TouchComponent> components_ = new List<TouchComponent>();

		public SurfaceManagerBase()
		{
			instance_ = this;
		}

		public static SurfaceManagerBase GetInstance()
		{
			return instance_;
		}

		/// <summary>
		/// Fits the surface to the current screen size.
		/// </summary>
		public virtual void AdjustSurfaceLayout()
		{
		}

		public void ClearComponents()
		{
			components_.Clear();
		}

		public void AddComponent(TouchComponent c)
		{
			components_.Add(c);
		}

		/// <summary>
		/// The last registered area (drawn on top) containing the point, or null.
		/// </summary>
		public TouchComponent FindComponent(float x, float y)
		{
			for (int i = components_.Count - 1; i >= 0; i--)
				if (components_[i].Contains(x, y))
					return components_[i];
			return null;
		}

		/// <summary>
		/// A touch from the canvas: type 1 down, 2 move, 3 up; x, y in screen pixels (origin
		/// top-left). Returns the key code it presses, or 0.
		/// </summary>
		public virtual int OnTouch(int type, float x, float y)
		{
			return 0;
		}

		/// <summary>
		/// Draws over the forms (touch effects).
		/// </summary>
		public virtual void Draw(Graphics g)
		{
		}
	}
}
