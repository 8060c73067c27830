// Stand-in for the maker's native phone plugin (a device, not to be had here): the screen size
// comes from the engine stand-in's Screen, a toast is printed to standard output, and there are
// no notifications, battery or system bars.
using System;
using UnityEngine;

namespace bririlin.unity.native
{
	public static class BririlinPlugin
	{
		static int appWidth_ = Screen.width;
		static int appHeight_ = Screen.height;

		public static void Init(int language, bool print, string publicKey)
		{
			UpdateAppSize();
		}

		public static void Finish()
		{
		}

		public static void CancelNotifications()
		{
		}

		public static void Fullscreen(bool enable)
		{
			Screen.fullScreen = enable;
		}

		public static void ShowToast(string text, int duration)
		{
			Console.WriteLine("[Toast] " + text);
		}

		// The ratio that fits a base area of baseWidth x baseHeight into the app area.
		public static float GetScaleRatio(int baseWidth, int baseHeight)
		{
			return Math.Min((float)appWidth_ / baseWidth, (float)appHeight_ / baseHeight);
		}

		// {state, level}: state 2 means charging; level in percent.
		public static int[] GetBatteryInfo()
		{
			return new int[] { 2, 100 };
		}

		public static int GetAppWidth()
		{
			return appWidth_;
		}

		public static int GetAppHeight()
		{
			return appHeight_;
		}

		public static bool IsTablet()
		{
			return false;
		}

		public static int GetSystemBarHeight()
		{
			return 0;
		}

		public static string GetPackageName()
		{
			return "jp.bririlin.standin";
		}

		public static void UpdateAppSize()
		{
			appWidth_ = Screen.width;
			appHeight_ = Screen.height;
		}

		public static void ResetResolution()
		{
			UpdateAppSize();
		}
	}
}
