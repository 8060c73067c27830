using bririlin.common.cfg;
using bririlin.unity.util;

namespace main
{
	/// <summary>The game's settings: a release build of the trial version.</summary>
	public class MyConfig : Config
	{
		static MyConfig()
		{
			DEBUG = false;
			PRINT = false;
			TRIAL_VERSION = true;
			LANGUAGE = Language.JAPANESE;
		}
	}
}
