using java.lang;
using UnityEngine;

namespace bririlin.unity.panel
{
	/// <summary>
	/// A text field of columns x rows characters. The typed text comes through the engine's
	/// TextField; at most maxLength characters are kept.
	/// </summary>
	public class TextBox : Component
	{
		private string text_;
		private int inputMode_;
		private int maxLength_ = -1;

		public TextBox(string text, int columns, int rows, int mode)
		{
			text_ = text == null ? "" : text;
			width_ = columns * CHAR_WIDTH + 8;
			height_ = rows * LINE_HEIGHT + 8;
		}

		public string GetText()
		{
			return text_;
		}

		// The kind of characters the phone's input method offers (2: full-width).
		public void SetInputMode(int mode)
		{
			inputMode_ = mode;
		}

		public void SetMaxLength(int length)
		{
			maxLength_ = length;
		}

		public override void Draw()
		{
			GUI.color = new Color(1f, 1f, 1f);
			text_ = GUI.TextField(new Rect(x_, y_, width_, height_), text_);
			if (maxLength_ >= 0 && StringEx.Length(text_) > maxLength_)
				text_ = StringEx.SubstringJ(text_, 0, maxLength_);
		}
	}
}
