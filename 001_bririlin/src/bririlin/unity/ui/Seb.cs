using System;

namespace bririlin.unity.ui
{
	/// <summary>
	/// A sprite table: frames, each a list of sprite rows. A row is int[12]: [0] its layer (index in
	/// the frame), [1] image index (negative = no image), [2],[3] source x/y, [4],[5] width/height,
	/// [6],[7] draw offset x/y, [8]-[11] extra values ([10] blend mode, [11] alpha in the top byte).
	/// </summary>
	public class Seb
	{
		internal const int ROW_SIZE = 12;

		// Culling area shared by all tables (SetClip); sprites wholly outside it are skipped.
		private static bool clip_;
		private static int clipX_, clipY_, clipW_, clipH_;

		public ResourceManager manager_;
		private int[][][] frames_;
		private int layers_;
		private int frame_;

		public Seb(ResourceManager manager, int[][][] frames)
		{
			manager_ = manager;
			frames_ = frames;
			for (int i = 0; i < frames.Length; i++)
			{
				layers_ = Math.Max(layers_, frames[i].Length);
			}
		}

		public static void SetClip(int x, int y, int w, int h)
		{
			clip_ = true;
			clipX_ = x;
			clipY_ = y;
			clipW_ = w;
			clipH_ = h;
		}

		public static void ClearClip()
		{
			clip_ = false;
		}

		public int GetMaxFrame()
		{
			return frames_.Length;
		}

		public int GetLayersNum()
		{
			return layers_;
		}

		public int[][] GetSprites(int frame)
		{
			return frames_[frame];
		}

		public int[] GetSprite(int frame, int layer)
		{
			return frames_[frame][layer];
		}

		/// <summary>{x, y, w, h} around every sprite of the frame, relative to the draw point.</summary>
		public short[] GetBoundingRect(int frame)
		{
			int[] r = Bound(frames_[frame], null);
			return new short[] { (short)r[0], (short)r[1], (short)r[2], (short)r[3] };
		}

		/// <summary>{x, y, w, h} around every sprite of every frame.</summary>
		public int[] GetBoundingRect()
		{
			int[] r = null;
			for (int i = 0; i < frames_.Length; i++)
			{
				r = Bound(frames_[i], r);
			}
			return r ?? new int[4];
		}

		private static int[] Bound(int[][] rows, int[] r)
		{
			for (int i = 0; i < rows.Length; i++)
			{
				int[] s = rows[i];
				if (r == null)
				{
					r = new int[] { s[6], s[7], s[4], s[5] };
					continue;
				}
				int left = Math.Min(r[0], s[6]);
				int top = Math.Min(r[1], s[7]);
				r[2] = Math.Max(r[0] + r[2], s[6] + s[4]) - left;
				r[3] = Math.Max(r[1] + r[3], s[7] + s[5]) - top;
				r[0] = left;
				r[1] = top;
			}
			return r ?? new int[4];
		}

		/// <summary>Advances the table's own animation by one frame (used by Draw).</summary>
		public void Frame()
		{
			frame_ = (frame_ + 1) % frames_.Length;
		}

		/// <summary>Draws the current animation frame; layer -1 draws every layer.</summary>
		public void Draw(Graphics g, float x, float y, Image[] imgs, int layer)
		{
			DrawFrame(g, x, y, imgs, frame_, layer);
		}

		public void DrawFrame(Graphics g, float x, float y, Image[] imgs, int frame)
		{
			DrawFrame(g, x, y, imgs, frame, -1);
		}

		public void DrawFrame(Graphics g, float x, float y, Image[] imgs, int frame, int layer)
		{
			int[][] rows = frames_[frame];
			if (layer >= 0)
			{
				DrawSprite(g, x, y, imgs, rows[layer]);
				return;
			}
			for (int i = 0; i < rows.Length; i++)
			{
				DrawSprite(g, x, y, imgs, rows[i]);
			}
		}

		private static void DrawSprite(Graphics g, float x, float y, Image[] imgs, int[] s)
		{
			if (s[1] < 0)
			{
				return;
			}
			float dx = x + s[6];
			float dy = y + s[7];
			if (clip_ && (dx >= clipX_ + clipW_ || dy >= clipY_ + clipH_ || dx + s[4] <= clipX_ || dy + s[5] <= clipY_))
			{
				return;
			}
			g.DrawImage(imgs[s[1]], dx, dy, s[2], s[3], s[4], s[5]);
		}
	}
}
