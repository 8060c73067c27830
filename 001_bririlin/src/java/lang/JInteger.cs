/*
 * Parses text by Java's Integer rules, accumulating digits in a long so that overflow is caught
 * before the final cast.
 */
using System;

namespace java.lang
{
	/// <summary>A boxed int, as java.lang.Integer.</summary>
	public class JInteger
	{
		private int value_;

		public JInteger(int value)
		{
			value_ = value;
		}

		public int IntValue()
		{
			return value_;
		}

		public static int ParseInt(string s)
		{
			return ParseInt(s, 10);
		}

		/// <summary>Java rules: an optional sign, then digits of the radix only; anything else throws FormatException.</summary>
		public static int ParseInt(string s, int radix)
		{
			if (s == null || s.Length == 0)
			{
				throw new FormatException("For input string: \"" + s + "\"");
			}
			int i = 0;
			bool negative = false;
			if (s[0] == '-' || s[0] == '+')
			{
				negative = s[0] == '-';
				i = 1;
				if (s.Length == 1)
				{
					throw new FormatException("For input string: \"" + s + "\"");
				}
			}
			long result = 0;
			for (; i < s.Length; i++)
			{
				int d = HexDigit(s[i]);
				if (d < 0 || d >= radix)
				{
					throw new FormatException("For input string: \"" + s + "\"");
				}
				result = result * radix + d;
				// One past int.MaxValue is allowed so that "-2147483648" can parse; a positive
				// value that large is rejected after the sign is applied.
				if (result > (long)int.MaxValue + 1)
				{
					throw new FormatException("For input string: \"" + s + "\"");
				}
			}
			if (negative)
			{
				result = -result;
			}
			if (result > int.MaxValue)
			{
				throw new FormatException("For input string: \"" + s + "\"");
			}
			return (int)result;
		}

		private static int HexDigit(char c)
		{
			if (c >= '0' && c <= '9') return c - '0';
			// Letters map to 10-35, so any radix up to 36 works; the d >= radix check rejects, for
			// example, 'a' in base 10.
			if (c >= 'a' && c <= 'z') return c - 'a' + 10;
			if (c >= 'A' && c <= 'Z') return c - 'A' + 10;
			return -1;
		}
	}
}
