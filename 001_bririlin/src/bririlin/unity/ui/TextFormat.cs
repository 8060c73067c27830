using System;
using System.Globalization;

namespace bririlin.unity.ui
{
	/// <summary>
	/// Layout tweaks for translated text (TextLayout applies them outside Japanese), from a spec
	/// "font,x,y[,anchor]": font is a size (empty or -1: unchanged); x and y are offsets (a
	/// leading sign is optional, "+0.5" allowed); anchor is a Graphics anchor (empty: unchanged).
	/// Example: "10,,+1" is size 10, one unit lower.
	/// </summary>
	public class TextFormat
	{
		private int font_ = -1;
		private float x_ = 0;
		private float y_ = 0;
		private int anchor_ = 0;

		public TextFormat(string spec)
		{
			string[] f = (spec ?? "").Split(',');
			if (f.Length > 0 && f[0].Trim().Length > 0)
				font_ = int.Parse(f[0].Trim(), CultureInfo.InvariantCulture);
			if (f.Length > 1 && f[1].Trim().Length > 0)
				x_ = float.Parse(f[1].Trim(), CultureInfo.InvariantCulture);
			if (f.Length > 2 && f[2].Trim().Length > 0)
				y_ = float.Parse(f[2].Trim(), CultureInfo.InvariantCulture);
			if (f.Length > 3 && f[3].Trim().Length > 0)
				anchor_ = int.Parse(f[3].Trim(), CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// The font size, or -1 for none.
		/// </summary>
		public int GetFont()
		{
			return font_;
		}

		public float GetX(float x)
		{
			return x + x_;
		}

		public float GetY(float y)
		{
			return y + y_;
		}

		public int GetAnchor(int anchor)
		{
			return anchor_ != 0 ? anchor_ : anchor;
		}
	}
}
