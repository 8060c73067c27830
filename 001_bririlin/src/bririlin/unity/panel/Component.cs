using UnityEngine;

namespace bririlin.unity.panel
{
	/// <summary>
	/// A widget of a FepPanel, placed in screen pixels (origin top-left). Text is measured at
	/// CHAR_WIDTH per half-width character (twice that for a full-width one).
	/// </summary>
	public class Component
	{
		public const int CHAR_WIDTH = 8;
		public const int LINE_HEIGHT = 20;

		internal static Texture2D box_ = new Texture2D(1, 1);

		protected int x_, y_, width_, height_;

		public int GetWidth()
		{
			return width_;
		}

		public int GetHeight()
		{
			return height_;
		}

		public void SetLocation(int x, int y)
		{
			x_ = x;
			y_ = y;
		}

		public bool Contains(float x, float y)
		{
			return x_ <= x && x < x_ + width_ && y_ <= y && y < y_ + height_;
		}

		public virtual void Draw()
		{
		}
	}
}
