/*
 * Each overload returns its argument's own ToString text; for a char, that is the single
 * character.
 */
using System;

namespace java.lang
{
	/// <summary>java.lang.String.valueOf.</summary>
	public static class JString
	{
		public static string ValueOf(char c)
		{
			return c.ToString();
		}

		public static string ValueOf(int i)
		{
			return i.ToString();
		}

		public static string ValueOf(long l)
		{
			return l.ToString();
		}
	}
}
