/*
 * Decodes percent-encoded text. '+' first becomes the escaped bytes of a space in the chosen
 * encoding, each %XX then becomes one byte and other characters become their encoded bytes. All
 * bytes are decoded at once, so multi-byte characters are rebuilt.
 */
using System.Text;
using System.IO;
using System.Globalization;

namespace java.net
{
	/// <summary>
	/// 指定文字列に含まれる16進表記の文字コードを文字に変換する。
	/// </summary>
	
	public static class URLDecoder
	{
		public static string Decode(string s)
		{
			return Decode(s, "UTF-8");
		}
		
		//--------------------------------------------------------------
		// 概　要：指定文字列に含まれる16進表記の文字コードを文字に変換する
		// 引　数：s		（in）		デコードする値
		// 引　数：enc		（in）		文字コードの定義
		// 戻り値：デコード済み文字列
		//--------------------------------------------------------------
		public static string Decode(string s, string enc)
		{
			Encoding encoding = Encoding.GetEncoding(enc);
			
			string escSpace = "";
			byte[] spaceBs = encoding.GetBytes(" ");
			for (int i = 0; i < spaceBs.Length; i++)
				escSpace += "%" + spaceBs[i].ToString("X2");
			s = s.Replace("+", escSpace);
			
			using (MemoryStream ms = new MemoryStream())
			{
				for (int i = 0; i < s.Length; i++)
				{
					if (s[i] == '%')
					{
						// Exactly two hex digits must follow '%'. In UTF-8, "a+b" becomes "a%20b"
						// and decodes to "a b".
						ms.WriteByte(byte.Parse(s.Substring(i + 1, 2), NumberStyles.HexNumber));
						
						i += 2;
					} else
					{
						byte[] bs = encoding.GetBytes("" + s[i]);
						ms.Write(bs, 0, bs.Length);
					}
				}
				
				return encoding.GetString(ms.ToArray());
			}
		}
	}
}
