using System;
using System.Collections.Generic;
using bririlin.unity.form;
using bririlin.unity.ui;

namespace bririlin.unity.graphics
{
	/// <summary>
	/// A screen layer rendered into its own Image. Every frame (Graphics.InitGUIGroup) each live
	/// offscreen asks its layout, renders into its image and is shown under the forms' drawing,
	/// one image pixel per screen unit. Statics are drawn once by RenderStatics, one list per mesh
	/// manager, and placed each frame by SetMultiStaticsTransform under the frame's drawing.
	/// </summary>
	public class Offscreen
	{
		public delegate bool RenderMethod(Graphics g, Offscreen offscreen);

		public delegate void GetLayoutMethod(out int width, out int height, out Image.Format format, out Image.Filter filter);

		private static List<Offscreen> offscreens_ = new List<Offscreen>();
		private static bool rendering_ = false;

		private RenderMethod render_;
		private RenderMethod staticRender_;
		private GetLayoutMethod layout_;
		private int order_;
		private Image image_;
		private bool empty_ = true;
		internal List<List<Graphics.Drawn>> statics_ = new List<List<Graphics.Drawn>>();
		private List<float[]> staticsTransform_ = new List<float[]>();

		/// <summary>
		/// order: offscreens are rendered and shown in ascending order.
		/// </summary>
		public static Offscreen CreateOffscreen(RenderMethod render, RenderMethod staticRender, GetLayoutMethod layout, int order)
		{
			Offscreen o = new Offscreen();
			o.render_ = render;
			o.staticRender_ = staticRender;
			o.layout_ = layout;
			o.order_ = order;
			int i = 0;
			while (i < offscreens_.Count && offscreens_[i].order_ <= order)
				i++;
			offscreens_.Insert(i, o);
			return o;
		}

		/// <summary>
		/// True until a render has put something into the image.
		/// </summary>
		public bool IsEmpty
		{
			get { return empty_; }
		}

		public static bool IsRendering()
		{
			return rendering_;
		}

		internal List<Graphics.Drawn> GetStatics(int index)
		{
			while (statics_.Count <= index)
				statics_.Add(new List<Graphics.Drawn>());
			return statics_[index];
		}

		/// <summary>
		/// Redraws the statics through the static render method.
		/// </summary>
		public void RenderStatics()
		{
			if (staticRender_ == null || image_ == null)
				return;
			foreach (List<Graphics.Drawn> l in statics_)
				l.Clear();
			Graphics g = image_.GetGraphics();
			g.statics_ = this;
			g.SetCurrentMeshManager(0);
			bool keep = rendering_;
			rendering_ = true;
			try
			{
				staticRender_(g, this);
			}
			finally
			{
				rendering_ = keep;
			}
		}

		/// <summary>
		/// Places the statics of mesh manager index at (x, y) with scale (sx, sy); z is the depth
		/// and has no effect on the flat screen.
		/// </summary>
		public void SetMultiStaticsTransform(int index, int x, int y, int z, int sx, int sy)
		{
			while (staticsTransform_.Count <= index)
				staticsTransform_.Add(new float[] { 0, 0, 1, 1 });
			staticsTransform_[index] = new float[] { x, y, sx, sy };
		}

		/// <summary>
		/// Renders every live offscreen and shows it on screen. An offscreen whose render method
		/// belongs to a form that has left the form manager is dropped.
		/// </summary>
		internal static void RenderAll(Graphics screen)
		{
			for (int i = 0; i < offscreens_.Count; i++)
			{
				Offscreen o = offscreens_[i];
				if (!o.IsAlive())
				{
					offscreens_.RemoveAt(i--);
					continue;
				}
				o.Render();
				o.Show(screen);
			}
		}

		private bool IsAlive()
		{
			FormBase form = render_.Target as FormBase;
			IApplication app = IApplication.GetCurrentApp();
			FormManagerBase fm = app != null ? app.GetFormManager() : null;
			if (form == null || fm == null)
				return true;
			for (int i = 0; i < fm.GetFormsNum(); i++)
			{
				if (fm.GetForm(i) == form)
					return true;
			}
			return false;
		}

		private void Render()
		{
			int w, h;
			Image.Format format;
			Image.Filter filter;
			layout_(out w, out h, out format, out filter);
			if (image_ == null || image_.GetWidth() != w || image_.GetHeight() != h)
			{
				image_ = Image.CreateImage(w, h, format, filter);
				empty_ = true;
			}
			rendering_ = true;
			try
			{
				if (render_(image_.GetGraphics(), this))
					empty_ = false;
			}
			finally
			{
				rendering_ = false;
			}
		}

		private void Show(Graphics screen)
		{
			for (int i = 0; i < statics_.Count; i++)
			{
				float[] t = i < staticsTransform_.Count ? staticsTransform_[i] : new float[] { 0, 0, 1, 1 };
				if (t[2] == 0 || t[3] == 0)
					continue;
				// Clipped to the image: in the statics' own space the image starts at -offset/scale.
				screen.Replay(statics_[i], 0, 0, t[2], t[3], new float[] { -t[0] / t[2], -t[1] / t[3], image_.GetWidth() / t[2], image_.GetHeight() / t[3] });
			}
			screen.DrawImage(image_, 0, 0, 0, 0, image_.GetWidth(), image_.GetHeight());
		}
	}
}
