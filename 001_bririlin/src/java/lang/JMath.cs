using System;

namespace java.lang
{
	public static class JMath
	{
		/// <summary>As Java: int.MinValue stays int.MinValue.</summary>
		public static int Abs(int a)
		{
			return a < 0 ? -a : a;
		}
	}
}
