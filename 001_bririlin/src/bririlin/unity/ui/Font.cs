using System;
using System.Collections.Generic;
using bririlin.unity.util;

namespace bririlin.unity.ui
{
	/// <summary>
	/// A font of a size (its height) and a style. A full-width character is as wide as the size,
	/// a half-width one half of it.
	/// </summary>
	public class Font
	{
		private const int DEFAULT_SIZE = 12;

		private int size_ = DEFAULT_SIZE;
		private int style_ = 0;
		// Graphics scale (screen pixels per unit) the glyphs are rendered at; metrics stay in layout units.
		private float renderScale_ = 1;

		// Whether localized text may use its own font size; the top of the stack is in force.
		private static Stack<bool> localize_ = new Stack<bool>();
		private static int localizeLock_ = 0;

		public Font()
		{
		}

		public Font(Font font)
		{
			size_ = font.size_;
			style_ = font.style_;
			renderScale_ = font.renderScale_;
		}

		public int GetSize()
		{
			return size_;
		}

		public void SetSize(int size)
		{
			size_ = size < 1 ? 1 : size;
		}

		public int GetHeight()
		{
			return size_;
		}

		/// <summary>
		/// Width of a full-width character.
		/// </summary>
		public int GetWidth()
		{
			return size_;
		}

		public int GetStyle()
		{
			return style_;
		}

		public void SetStyle(int style)
		{
			style_ = style;
		}

		public void AdjustFontSize(float scale)
		{
			renderScale_ = scale;
		}

		public float StringWidthF(string text)
		{
			float w = 0;
			foreach (char c in text)
			{
				if (c < ' ')
					continue;
				w += IsFullWidth(c) ? size_ : size_ / 2f;
			}
			return w;
		}

		// CJK, kana, full-width forms and symbols from U+2000 on, except half-width kana.
		private static bool IsFullWidth(char c)
		{
			return c >= 0x2000 && !(c >= 0xFF61 && c <= 0xFFDC);
		}

		/// <summary>
		/// Draws text with its top-left at (x, y) in the graphics' colour.
		/// </summary>
		public void Draw(Graphics g, string text, float x, float y)
		{
			g.DrawText(this, text, x, y);
		}

		public void Dispose()
		{
		}

		/// <summary>
		/// The size localized text uses. No language has its own size here, so it is the size.
		/// </summary>
		public int GetLocalizeScale()
		{
			return size_;
		}

		public bool IsNeedLocalizeScale()
		{
			bool enabled = localize_.Count == 0 || localize_.Peek();
			return enabled && localizeLock_ == 0 && !Language.Japanese() && GetLocalizeScale() != size_;
		}

		public static void PushLocalizeSetting(bool enable)
		{
			localize_.Push(enable);
		}

		public static void PopLocalizeSetting()
		{
			if (localize_.Count > 0)
				localize_.Pop();
		}

		/// <summary>
		/// While locked, no font asks for a localized size.
		/// </summary>
		public static void LockLocalizeSetting()
		{
			localizeLock_++;
		}

		public static void UnlockLocalizeSetting()
		{
			if (localizeLock_ > 0)
				localizeLock_--;
		}
	}
}
