using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace bririlin.unity.util
{
	public static class StringUtil
	{
		/// <summary>Replaces every occurrence of from (ordinal).</summary>
		public static string Replace(string s, string from, string to)
		{
			return s.Replace(from, to, StringComparison.Ordinal);
		}

		/// <summary>
		/// Fills the placeholders &lt;0&gt;, &lt;1&gt;, ... with the tab-separated pieces of args.
		/// A placeholder without a piece stays; a null args leaves s as it is.
		/// </summary>
		public static string Replace(string s, string args)
		{
			if (s == null || args == null)
			{
				return s;
			}
			string[] pieces = args.Split('\t');
			return Regex.Replace(s, "<([0-9]+)>", m =>
			{
				int n;
				return int.TryParse(m.Groups[1].Value, out n) && n < pieces.Length ? pieces[n] : m.Value;
			});
		}

		/// <summary>Splits at every sep; empty pieces are kept ("a,,b" gives 3 pieces).</summary>
		public static string[] Split(string s, string sep)
		{
			return Split(s, sep, false, false, false);
		}

		/// <summary>trim: trims each piece; removeEmpty: drops empty pieces; regex: sep is a regular expression.</summary>
		public static string[] Split(string s, string sep, bool trim, bool removeEmpty, bool regex)
		{
			string[] pieces = regex ? Regex.Split(s, sep) : s.Split(sep, StringSplitOptions.None);
			List<string> list = new List<string>();
			foreach (string piece in pieces)
			{
				string p = trim ? piece.Trim() : piece;
				if (!removeEmpty || p.Length > 0)
				{
					list.Add(p);
				}
			}
			return list.ToArray();
		}

		/// <summary>s right-aligned in a field of width characters (padded with spaces).</summary>
		public static string FormatString(string s, int width)
		{
			return s.PadLeft(width);
		}
	}
}
