using System;
using System.Collections.Generic;
using bririlin.unity.graphics;
using bririlin.unity.util;

namespace bririlin.unity.ui
{
	/// <summary>
	/// Drawing in layout units. A screen Graphics (new Graphics()) maps a unit to
	/// IApplication.GetScaleRatio() pixels and draws through the engine's GUI: strings as labels
	/// at their transformed place, filled shapes, lines and images as textured boxes tinted with
	/// GUI.color (the engine stand-in rasterises nothing, so an arc or a triangle is its bounding
	/// box). The Graphics of an Image records the same into the image, one pixel per unit; drawing
	/// that image draws its content again.
	/// Point mapping: screen = (matrix * point) * scale, then clipped.
	/// </summary>
	public class Graphics
	{
		public const int LEFT = 1;
		public const int CENTER = 2;
		public const int RIGHT = 4;
		public const int TOP = 16;
		public const int VCENTER = 32;
		public const int BOTTOM = 64;

		/// <summary>
		/// One drawn label or box, in target pixels; color_ is ARGB.
		/// </summary>
		internal class Drawn
		{
			internal bool text_;
			internal float x_, y_, w_, h_;
			internal string str_;
			internal int color_;
			internal UnityEngine.Texture tex_;
		}

		private static Stack<bool> autoTextLayout_ = new Stack<bool>();
		private static UnityEngine.Texture2D white_;

		private Image image_;
		// While an offscreen renders its statics, they go to its list of the current mesh manager.
		internal Offscreen statics_;
		private List<Drawn> sink_;
		private bool disposed_ = false;
		private float scale_;
		private int color_ = GetColorOfRGB(0, 0, 0);
		private Matrix matrix_ = new Matrix();
		private Stack<Matrix> matrices_ = new Stack<Matrix>();
		private Stack<bool> locals_ = new Stack<bool>();
		private float[] clip_;
		private Stack<float[]> clips_ = new Stack<float[]>();
		private int[] mode_ = { 0, 255, 0 };
		private Stack<int[]> modes_ = new Stack<int[]>();
		private Font font_ = new Font();
		private List<MeshManager> meshManagers_ = new List<MeshManager>();
		private int mesh_ = 0;

		/// <summary>
		/// A Graphics of the screen.
		/// </summary>
		public Graphics()
		{
			IApplication app = IApplication.GetCurrentApp();
			scale_ = app != null ? app.GetScaleRatio(false) : 1f;
			if (!(scale_ > 0))
				scale_ = 1f;
			ClearClip();
		}

		internal Graphics(Image image)
		{
			image_ = image;
			sink_ = image.drawn_;
			scale_ = 1f;
			ClearClip();
		}

		/// <summary>
		/// Start of a frame's drawing: the offscreens render and are shown under the forms.
		/// </summary>
		public static void InitGUIGroup()
		{
			Offscreen.RenderAll(new Graphics());
		}

		/// <summary>
		/// End of a frame's drawing: the canvas draws its soft labels and dialog on top.
		/// </summary>
		public static void EndGUIGroup()
		{
			Canvas.GetInstance().DrawOverlay(new Graphics());
			UnityEngine.GUI.color = new UnityEngine.Color(1f, 1f, 1f, 1f);
		}

		public static void PushAutoTextLayout(bool enable)
		{
			autoTextLayout_.Push(enable);
		}

		public static void PopAutoTextLayout()
		{
			if (autoTextLayout_.Count > 0)
				autoTextLayout_.Pop();
		}

		public static int GetColorOfRGB(int r, int g, int b)
		{
			return GetColorOfRGB(r, g, b, 255);
		}

		public static int GetColorOfRGB(int r, int g, int b, int a)
		{
			return ((a & 255) << 24) | ((r & 255) << 16) | ((g & 255) << 8) | (b & 255);
		}

		public void SetColor(int color)
		{
			color_ = color;
		}

		public void SetColor(int r, int g, int b)
		{
			color_ = GetColorOfRGB(r, g, b);
		}

		/// <summary>
		/// Screen pixels per layout unit.
		/// </summary>
		public float GetScale()
		{
			return scale_;
		}

		/// <summary>
		/// The graphics' font; a non-null argument becomes the font first.
		/// </summary>
		public Font GetFont(Font font)
		{
			if (font != null)
				font_ = font;
			return font_;
		}

		// Where the point (0, 0) lands: the target's corner moved by the matrices' translation.
		public int GetOriginX()
		{
			return (int)matrix_.tx_;
		}

		public int GetOriginY()
		{
			return (int)matrix_.ty_;
		}

		// ---- matrices

		public void PushMatrix(Matrix m)
		{
			matrices_.Push(matrix_);
			matrix_ = matrix_.Concat(m);
		}

		public void PopMatrix()
		{
			if (matrices_.Count > 0)
				matrix_ = matrices_.Pop();
		}

		public bool CheckLocalMatrix()
		{
			return !matrix_.IsIdentity();
		}

		/// <summary>
		/// Under a local matrix, (x, y) becomes the local origin, so the matrix works about it
		/// (the translation is applied after the matrix); x and y are set to 0.
		/// </summary>
		public void BeginLocalCoordination(ref float x, ref float y)
		{
			bool local = CheckLocalMatrix();
			if (local)
			{
				matrices_.Push(matrix_);
				matrix_ = Matrix.TranslateTemporary(x, y).Concat(matrix_);
				x = y = 0f;
			}
			locals_.Push(local);
		}

		public void EndLocalCoordination()
		{
			if (locals_.Count > 0 && locals_.Pop())
				PopMatrix();
		}

		public RectangleF GetTransRectGUI(float x, float y, float w, float h, RectangleF rect)
		{
			float[] r = MapRect(x, y, w, h);
			if (rect == null)
				return new RectangleF(r[0], r[1], r[2], r[3]);
			rect.x_ = r[0];
			rect.y_ = r[1];
			rect.width_ = r[2];
			rect.height_ = r[3];
			return rect;
		}

		// ---- clip

		public void SetClip(float x, float y, float w, float h)
		{
			clip_ = Intersect(MapRect(x, y, w, h), TargetRect());
		}

		public void ClearClip()
		{
			clip_ = TargetRect();
		}

		/// <summary>
		/// Pushes a clip; with intersect it lies within the current one.
		/// </summary>
		public void ClipRect(float x, float y, float w, float h, bool intersect)
		{
			clips_.Push(clip_);
			clip_ = Intersect(MapRect(x, y, w, h), intersect ? clip_ : TargetRect());
		}

		public void PopClip()
		{
			if (clips_.Count > 0)
				clip_ = clips_.Pop();
		}

		// ---- render mode: operator (0 normal, 1 and 2 blend) with source and destination ratios
		// (0-255); the source ratio scales the alpha of what is drawn.

		public void SetRenderMode()
		{
			SetRenderMode(0, 255, 0);
		}

		public void SetRenderMode(int op, int src)
		{
			SetRenderMode(op, src, 255 - src);
		}

		public void SetRenderMode(int op, int src, int dst)
		{
			mode_ = new int[] { op, src, dst };
		}

		public int GetRenderModeOperator()
		{
			return mode_[0];
		}

		public int GetRenderModeSrcRatio()
		{
			return mode_[1];
		}

		public void PushRenderMode(int op, int src, int dst)
		{
			modes_.Push(mode_);
			SetRenderMode(op, src, dst);
		}

		public void PopRenderMode()
		{
			if (modes_.Count > 0)
				mode_ = modes_.Pop();
		}

		// ---- meshes

		public void SetCurrentMeshManager(int index)
		{
			mesh_ = index;
			if (statics_ != null)
				sink_ = statics_.GetStatics(index);
		}

		public MeshManager GetMeshManager()
		{
			while (meshManagers_.Count <= mesh_)
				meshManagers_.Add(new MeshManager());
			return meshManagers_[mesh_];
		}

		// ---- drawing

		/// <summary>
		/// Clears the target's colour (what an image holds) to color; depth and stencil have no
		/// counterpart here.
		/// </summary>
		public void GLClear(bool clearDepth, bool clearColor, bool clearStencil, int color)
		{
			if (!clearColor)
				return;
			if (sink_ != null)
				sink_.Clear();
			if ((color >> 24 & 255) != 0)
				Emit(false, TargetRect(), null, null, color);
		}

		public void FillRect(float x, float y, float w, float h)
		{
			Emit(false, MapRect(x, y, w, h), null, null, color_);
		}

		/// <summary>
		/// The outline covers w + 1 by h + 1 units.
		/// </summary>
		public void DrawRect(float x, float y, float w, float h)
		{
			FillRect(x, y, w + 1, 1);
			FillRect(x, y + h, w + 1, 1);
			FillRect(x, y + 1, 1, h - 1);
			FillRect(x + w, y + 1, 1, h - 1);
		}

		public void DrawRect2(float x, float y, float w, float h)
		{
			DrawRect(x, y, w, h);
		}

		public void DrawLine(float x1, float y1, float x2, float y2, float width)
		{
			FillRect(Math.Min(x1, x2), Math.Min(y1, y2), Math.Abs(x2 - x1) + width, Math.Abs(y2 - y1) + width);
		}

		public void FillRoundRect(float x, float y, float w, float h, float r)
		{
			FillRect(x, y, w, h);
		}

		public void FillArc(int x, int y, int w, int h, int startAngle, int arcAngle)
		{
			FillRect(x, y, w, h);
		}

		/// <summary>
		/// Triangles: vertices are x, y, z triples, colors one per vertex (averaged per triangle),
		/// indices three per triangle. With an image the triangles are textured, not coloured.
		/// </summary>
		public void DrawPolygons(Image image, float[] vertices, float[] uvs, int[] colors, int[] indices)
		{
			for (int i = 0; i + 2 < indices.Length; i += 3)
			{
				float x1 = float.MaxValue, y1 = float.MaxValue, x2 = float.MinValue, y2 = float.MinValue;
				int[] sum = new int[4];
				for (int k = 0; k < 3; k++)
				{
					int v = indices[i + k];
					x1 = Math.Min(x1, vertices[v * 3]);
					y1 = Math.Min(y1, vertices[v * 3 + 1]);
					x2 = Math.Max(x2, vertices[v * 3]);
					y2 = Math.Max(y2, vertices[v * 3 + 1]);
					int c = colors != null ? colors[v] : color_;
					for (int s = 0; s < 4; s++)
						sum[s] += c >> (s * 8) & 255;
				}
				int color = image != null ? -1 : GetColorOfRGB(sum[2] / 3, sum[1] / 3, sum[0] / 3, sum[3] / 3);
				Emit(false, MapRect(x1, y1, x2 - x1, y2 - y1), null, image != null ? image.GetImage() : null, color);
			}
		}

		public void DrawImage(Image img, float dx, float dy, int sx, int sy, int w, int h)
		{
			DrawScaledImage(img, dx, dy, w, h, sx, sy, w, h);
		}

		/// <summary>
		/// Draws the part (sx, sy, sw, sh) of img scaled into (dx, dy, dw, dh).
		/// </summary>
		public void DrawScaledImage(Image img, float dx, float dy, int dw, int dh, int sx, int sy, int sw, int sh)
		{
			if (img == null || sw == 0 || sh == 0)
				return;
			if (img.drawn_ != null)
			{
				Replay(img.drawn_, dx, dy, (float)dw / sw, (float)dh / sh, new float[] { sx, sy, sw, sh });
				return;
			}
			Emit(false, MapRect(dx, dy, dw, dh), null, img.GetImage(), -1);
		}

		/// <summary>
		/// Draws recorded content: the part src of it, scaled by (kx, ky), with src's corner at
		/// (dx, dy).
		/// </summary>
		internal void Replay(List<Drawn> list, float dx, float dy, float kx, float ky, float[] src)
		{
			foreach (Drawn d in list.ToArray())
			{
				float[] r = { d.x_, d.y_, d.w_, d.h_ };
				float[] c = Intersect(r, src);
				if (c[2] <= 0 || c[3] <= 0)
					continue;
				if (!d.text_)
					r = c;
				Emit(d.text_, MapRect(dx + (r[0] - src[0]) * kx, dy + (r[1] - src[1]) * ky, r[2] * kx, r[3] * ky), d.str_, d.tex_, d.color_);
			}
		}

		public void DrawString(string text, float x, float y, int anchor = 0)
		{
			DrawString(null, text, x, y, anchor);
		}

		/// <summary>
		/// Draws text through TextLayout (translation, markup, anchors; TOP | LEFT by default),
		/// or as DrawString2 while the automatic text layout is off.
		/// </summary>
		public void DrawString(TextFormat lf, string text, float x, float y, int anchor = 0)
		{
			if (text == null)
				return;
			if (autoTextLayout_.Count == 0 || autoTextLayout_.Peek())
				TextLayout.Draw(lf, this, text, x, y, color_, anchor);
			else
				DrawString2(lf, text, x, y, anchor);
		}

		/// <summary>
		/// Draws text as it is, in the graphics' font and colour, placed by the anchor; lf applies
		/// outside Japanese, as in TextLayout.
		/// </summary>
		public void DrawString2(TextFormat lf, string text, float x, float y, int anchor = 0)
		{
			if (text == null)
				return;
			Font font = font_;
			if (lf != null && !Language.Japanese())
			{
				if (lf.GetFont() != -1)
				{
					font = new Font(font_);
					font.SetSize(lf.GetFont());
				}
				x = lf.GetX(x);
				y = lf.GetY(y);
				anchor = lf.GetAnchor(anchor);
			}
			float w = font.StringWidthF(text);
			float h = font.GetHeight();
			if ((anchor & CENTER) != 0)
				x -= w / 2;
			else if ((anchor & RIGHT) != 0)
				x -= w;
			if ((anchor & VCENTER) != 0)
				y -= h / 2;
			else if ((anchor & BOTTOM) != 0)
				y -= h;
			DrawText(font, text, x, y);
		}

		/// <summary>
		/// Text with its top-left at (x, y); U+0008 (the no-translation mark) is not drawn.
		/// </summary>
		internal void DrawText(Font font, string text, float x, float y)
		{
			if (string.IsNullOrEmpty(text))
				return;
			text = text.Replace("\u0008", "");
			Emit(true, MapRect(x, y, font.StringWidthF(text), font.GetHeight()), text, null, color_);
		}

		public void Dispose(bool disposeFont)
		{
			if (disposeFont)
				font_.Dispose();
			disposed_ = true;
		}

		// ---- output

		private float[] TargetRect()
		{
			if (image_ != null)
				return new float[] { 0, 0, image_.GetWidth(), image_.GetHeight() };
			return new float[] { 0, 0, UnityEngine.Screen.width, UnityEngine.Screen.height };
		}

		private void MapPoint(ref float x, ref float y)
		{
			matrix_.MapPoints(ref x, ref y);
			x *= scale_;
			y *= scale_;
		}

		private float[] MapRect(float x, float y, float w, float h)
		{
			float x2 = x + w;
			float y2 = y + h;
			MapPoint(ref x, ref y);
			MapPoint(ref x2, ref y2);
			return new float[] { Math.Min(x, x2), Math.Min(y, y2), Math.Abs(x2 - x), Math.Abs(y2 - y) };
		}

		private static float[] Intersect(float[] a, float[] b)
		{
			float x = Math.Max(a[0], b[0]);
			float y = Math.Max(a[1], b[1]);
			float w = Math.Min(a[0] + a[2], b[0] + b[2]) - x;
			float h = Math.Min(a[1] + a[3], b[1] + b[3]) - y;
			return new float[] { x, y, Math.Max(0, w), Math.Max(0, h) };
		}

		/// <summary>
		/// A label (at its full rect, if it shows inside the clip at all) or a box (clipped);
		/// the render mode's source ratio scales the colour's alpha.
		/// </summary>
		private void Emit(bool text, float[] r, string str, UnityEngine.Texture tex, int color)
		{
			float[] c = Intersect(r, clip_);
			if (disposed_ || c[2] <= 0 || c[3] <= 0)
				return;
			if (!text)
				r = c;
			Drawn d = new Drawn();
			d.text_ = text;
			d.x_ = r[0];
			d.y_ = r[1];
			d.w_ = r[2];
			d.h_ = r[3];
			d.str_ = str;
			d.tex_ = tex;
			d.color_ = (color & 0xFFFFFF) | ((color >> 24 & 255) * mode_[1] / 255) << 24;
			if (sink_ != null)
			{
				sink_.Add(d);
				return;
			}
			int a = d.color_ >> 24 & 255;
			UnityEngine.GUI.color = new UnityEngine.Color((d.color_ >> 16 & 255) / 255f, (d.color_ >> 8 & 255) / 255f, (d.color_ & 255) / 255f, a / 255f);
			UnityEngine.Rect rect = new UnityEngine.Rect(d.x_, d.y_, d.w_, d.h_);
			if (text)
			{
				UnityEngine.GUI.Label(rect, str);
				return;
			}
			if (white_ == null)
				white_ = new UnityEngine.Texture2D(1, 1);
			UnityEngine.GUI.DrawTexture(rect, tex != null ? tex : white_);
		}
	}
}
