using System;

namespace bririlin.unity.ui
{
	/// <summary>
	/// The screen's size in pixels, refreshed by Update (IApplication calls it about once a second).
	/// </summary>
	public class DisplayMetrics
	{
		internal static int widthPixels_ = 0;
		internal static int heightPixels_ = 0;

		public DisplayMetrics()
		{
			Update();
		}

		public static void Update()
		{
			widthPixels_ = UnityEngine.Screen.width;
			heightPixels_ = UnityEngine.Screen.height;
		}
	}
}
