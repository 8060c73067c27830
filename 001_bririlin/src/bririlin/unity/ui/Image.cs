using System;
using System.Collections.Generic;

namespace bririlin.unity.ui
{
	/// <summary>
	/// An image: its size and a blank engine texture of that size. What a Graphics from
	/// GetGraphics draws is kept in the image and is drawn again wherever the image is drawn.
	/// </summary>
	public class Image
	{
		public enum Format
		{
			ARGB8888,
			RGB565,
		}

		public enum Filter
		{
			NEAREST,
			ALL,
		}

		public static readonly Format FORMAT_RGB565 = Format.RGB565;
		public static readonly Filter FILTER_ALL = Filter.ALL;

		private int width_;
		private int height_;
		private Format format_;
		private Filter filter_;
		private UnityEngine.Texture2D texture_;
		// Content drawn into the image; null until GetGraphics is first called.
		internal List<Graphics.Drawn> drawn_;

		public static Image CreateImage(int width, int height, Format format = Format.ARGB8888, Filter filter = Filter.NEAREST)
		{
			Image img = new Image();
			img.width_ = width;
			img.height_ = height;
			img.format_ = format;
			img.filter_ = filter;
			img.texture_ = new UnityEngine.Texture2D(width, height);
			return img;
		}

		public int GetWidth()
		{
			return width_;
		}

		public int GetHeight()
		{
			return height_;
		}

		/// <summary>
		/// An offscreen Graphics that draws into this image.
		/// </summary>
		public Graphics GetGraphics()
		{
			if (drawn_ == null)
				drawn_ = new List<Graphics.Drawn>();
			return new Graphics(this);
		}

		public UnityEngine.Texture2D GetImage()
		{
			return texture_;
		}

		public void Dispose()
		{
			texture_ = null;
			drawn_ = null;
		}
	}
}
