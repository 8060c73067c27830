using System;

namespace java.lang
{
	/// <summary>java.lang.String methods for string; comparisons are ordinal.</summary>
	public static class StringEx
	{
		public static char CharAt(string s, int index)
		{
			return s[index];
		}

		public static int IndexOf(string s, char c)
		{
			return s.IndexOf(c);
		}

		public static int Length(string s)
		{
			return s.Length;
		}

		/// <summary>True if prefix occurs in s at offset; false for an offset outside s.</summary>
		public static bool StartsWith(this string s, string prefix, int offset)
		{
			if (offset < 0 || offset > s.Length - prefix.Length)
			{
				return false;
			}
			return string.CompareOrdinal(s, offset, prefix, 0, prefix.Length) == 0;
		}

		/// <summary>Java substring: from begin to the end.</summary>
		public static string SubstringJ(string s, int begin)
		{
			return s.Substring(begin);
		}

		/// <summary>Java substring: from begin up to (not including) end.</summary>
		public static string SubstringJ(string s, int begin, int end)
		{
			return s.Substring(begin, end - begin);
		}
	}
}
