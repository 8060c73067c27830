using UnityEngine;

namespace bririlin.unity.panel
{
	/// <summary>
	/// A button; a click on it reaches the panel's listener as ComponentAction(button, 1, 0).
	/// </summary>
	public class Button : Component
	{
		private string text_;

		public Button(string text)
		{
			text_ = text;
			width_ = FepPanel.GetStringLength(text) * CHAR_WIDTH + 24;
			height_ = LINE_HEIGHT + 12;
		}

		public override void Draw()
		{
			GUI.color = new Color(0.3f, 0.3f, 0.3f);
			GUI.DrawTexture(new Rect(x_, y_, width_, height_), box_);
			GUI.color = new Color(1f, 1f, 1f);
			GUI.Label(new Rect(x_ + 12, y_ + 6, width_ - 24, LINE_HEIGHT), text_);
		}
	}
}
