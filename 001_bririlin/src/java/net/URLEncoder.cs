/*
 * Percent-encodes text. Every character not in the table, letters and digits included, becomes %XX
 * for each byte of its encoding, so in UTF-8 "a b" becomes "%61+%62".
 */
using System.Text;
using System.Collections.Generic;

namespace java.net
{
	/// <summary>
	/// 指定文字列を16進表記の文字コードに変換する。
	/// </summary>

	public static class URLEncoder
	{
		/// <summary>
		/// Checked per character before encoding: a space maps to '+', and '*', '-', '.' and '_'
		/// pass through unchanged.
		/// </summary>
		private static Dictionary<char, string> convertTable_;


		static URLEncoder()
		{
			convertTable_ = new Dictionary<char, string>();

			convertTable_.Clear();
			convertTable_.Add(' ', "+");
			convertTable_.Add('*', "*");
			convertTable_.Add('-', "-");
			convertTable_.Add('.', ".");
			convertTable_.Add('_', "_");
		}

		public static string Encode(string s)
		{
			return Encode(s, "UTF-8");
		}
		
		public static string Encode(string s, string enc)
		{
			Encoding encoding = Encoding.GetEncoding(enc);
			
			StringBuilder sb = new StringBuilder();
			char[] chars = s.ToCharArray();
			for (int j = 0; j < chars.Length; j++)
			{
				char ch = chars[j];
				string ret = null;
				bool b = convertTable_.TryGetValue(ch, out ret);
				if (b)
				{
					sb.Append(ret);
					continue;
				}
				
				// A surrogate pair is encoded together so characters outside the basic plane
				// encode correctly.
				string unit = ch.ToString();
				if (char.IsHighSurrogate(ch) && j + 1 < chars.Length && char.IsLowSurrogate(chars[j + 1]))
				{
					unit = new string(chars, j, 2);
					j++;
				}
				byte[] chBs = encoding.GetBytes(unit);
				for (int i = 0; i < chBs.Length; i++)
				{
					sb.Append("%" + chBs[i].ToString("X2"));
				}
			}

			return sb.ToString();
		}
	}
}
