/*
 * Holds a rectangle's corner and size in public float fields; Width and Height return the stored
 * size unchanged.
 */
using System;

namespace bririlin.unity.graphics
{
	public class RectangleF
	{
		public float x_, y_, width_, height_;

		public RectangleF(float x, float y, float width, float height)
		{
			x_ = x; y_ = y; width_ = width; height_ = height;
		}

		public float Width()
		{
			return width_;
		}

		public float Height()
		{
			return height_;
		}
	}
}
