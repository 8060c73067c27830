using System;

namespace bririlin.unity.m3d4.util3d
{
	/// <summary>
	/// Angles are in units of 4096 per turn.
	/// </summary>
	public static class FastMath
	{
		public static float Sin(int angle)
		{
			return (float)Math.Sin(angle * Math.PI / 2048);
		}

		public static float Cos(int angle)
		{
			return (float)Math.Cos(angle * Math.PI / 2048);
		}

		public static float Sqrt(float value)
		{
			return (float)Math.Sqrt(value);
		}
	}
}
