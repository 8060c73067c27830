/*
 * A one-line FepPanel text widget, drawn in white and sized to its text.
 */
using UnityEngine;

namespace bririlin.unity.panel
{
	public class Label : Component
	{
		private string text_;

		public Label(string text)
		{
			text_ = text;
			// Half-width units times CHAR_WIDTH: "AB" gives 2 * 8 = 16 pixels.
			width_ = FepPanel.GetStringLength(text) * CHAR_WIDTH;
			height_ = LINE_HEIGHT;
		}

		public override void Draw()
		{
			GUI.color = new Color(1f, 1f, 1f);
			GUI.Label(new Rect(x_, y_, width_, height_), text_);
		}
	}
}
