using System;
using System.Runtime.CompilerServices;

namespace bririlin.common.cfg
{
	/// <summary>
	/// The app's build settings. An app sets them in the static set-up of its own subclass
	/// (e.g. main.MyConfig), which IApplication finds and hands to Create.
	/// </summary>
	public class Config
	{
		public static bool DEBUG = false;
		public static bool PRINT = false;
		public static bool TRIAL_VERSION = false;
		public static bool PTW = false;
		/// <summary>-1: from the device locale; otherwise Language.JAPANESE or Language.ENGLISH.</summary>
		public static int LANGUAGE = -1;
		public static string URL_PACKAGE = "";
		public static string URL_SITE = "";
		public static bool FULLSCREEN = false;
		public static bool ICLOUD = false;
		public static bool UNITY_EDITOR = false;
		public static string BASE64_PUBLIC_KEY = "";
		public static bool DEBUG_FAST = false;
		public static bool DEBUG_MONEYUP = false;

		/// <summary>Runs the static set-up of the given subclass; null keeps the defaults.</summary>
		public static void Create(Type configType)
		{
			if (configType != null)
			{
				RuntimeHelpers.RunClassConstructor(configType.TypeHandle);
			}
		}
	}
}
