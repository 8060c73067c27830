using bririlin.unity.surface;
using bririlin.unity.ui;

namespace surface
{
	/// <summary>
	/// A short flash around a touched area at (x, y) in game coordinates: kind 0 slides by vx_
	/// each frame, kind 1 widens. type is the look the caller asks for (2 and 3: arrows).
	/// </summary>
	public class TouchEffect
	{
		private const int FRAMES = 8;

		public float vx_;

		private int kind_;
		private float x_;
		private float y_;
		private TouchComponent component_;
		private int frame_ = 0;

		public TouchEffect(int kind, int x, int y, int type, TouchComponent component)
		{
			kind_ = kind;
			x_ = x;
			y_ = y;
			component_ = component;
		}

		/// <summary>
		/// Draws one frame; false once the effect has ended.
		/// </summary>
		public bool Draw(Graphics g)
		{
			if (frame_ >= FRAMES)
				return false;
			int grow = kind_ == 1 ? frame_ * 2 : 0;
			int w = component_.width + grow * 2;
			int h = component_.height + grow * 2;
			int c = 255 - frame_ * 255 / FRAMES;
			g.SetColor(Graphics.GetColorOfRGB(c, c, c));
			g.DrawRect((int)x_ - w / 2 - g.GetOriginX(), (int)y_ - h / 2 - g.GetOriginY(), w, h);
			x_ += vx_;
			frame_++;
			return true;
		}
	}
}
