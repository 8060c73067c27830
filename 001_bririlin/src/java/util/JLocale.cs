/*
 * Equality and hashing cover both language and country, so separately built instances match and
 * can serve as keys; the two constants are Japanese with and without a country.
 */
using System;
using System.Globalization;

namespace java.util
{
	/// <summary>A language and country, as java.util.Locale.</summary>
	public class JLocale
	{
		public static readonly JLocale JAPAN = new JLocale("ja", "JP");
		public static readonly JLocale JAPANESE = new JLocale("ja", "");

		private string language_;
		private string country_;

		private JLocale(string language, string country)
		{
			language_ = language;
			country_ = country;
		}

		/// <summary>The locale of the current UI culture, e.g. ja-JP gives ja/JP.</summary>
		public static JLocale GetDefault()
		{
			CultureInfo culture = CultureInfo.CurrentUICulture;
			string country = "";
			int dash = culture.Name.IndexOf('-');
			if (dash != -1)
			{
				// Takes everything after the first dash, so "zh-Hant-TW" gives "HANT-TW"; a name
				// with no dash leaves the country empty.
				country = culture.Name.Substring(dash + 1).ToUpperInvariant();
			}
			return new JLocale(culture.TwoLetterISOLanguageName, country);
		}

		public override bool Equals(object obj)
		{
			JLocale other = obj as JLocale;
			return other != null && other.language_ == language_ && other.country_ == country_;
		}

		public override int GetHashCode()
		{
			return language_.GetHashCode() ^ country_.GetHashCode();
		}
	}
}
