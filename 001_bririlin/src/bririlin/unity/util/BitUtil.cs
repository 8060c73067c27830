using System;

namespace bririlin.unity.util
{
	/// <summary>Flag words: the second argument is a bit mask.</summary>
	public static class BitUtil
	{
		public static bool Check(int value, int mask)
		{
			return (value & mask) != 0;
		}

		public static int On(int value, int mask)
		{
			return value | mask;
		}

		public static int Off(int value, int mask)
		{
			return value & ~mask;
		}
	}
}
