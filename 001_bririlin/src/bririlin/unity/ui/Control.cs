using System;

namespace bririlin.unity.ui
{
	/// <summary>
	/// Key codes, the same values as Canvas.KEY_*.
	/// </summary>
	public static class Control
	{
		public const int KEY_LEFT = Canvas.KEY_LEFT;
		public const int KEY_UP = Canvas.KEY_UP;
		public const int KEY_RIGHT = Canvas.KEY_RIGHT;
		public const int KEY_DOWN = Canvas.KEY_DOWN;
		public const int KEY_SELECT = Canvas.KEY_ENTER;
	}
}
