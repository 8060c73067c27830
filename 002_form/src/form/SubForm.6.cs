using bririlin.unity.ui;

namespace form
{
	public partial class SubForm : MyFormBase
	{
		// DrawWindow flags: an inner box, page arrows left and right of the caption.
		public const int
			WNDFLAG_BOX = 1,
			WNDFLAG_LEFT_ARW = 2,
			WNDFLAG_RIGHT_ARW = 4;
		// Index of the window's own bottom edge in DrawWindow's result (after the box's four).
		public const int WNDRET_BOTTOM = 4;

		public override bool Update()
		{
			base.Update();
			bool ret;
			if (UpdateStart(out ret) || UpdateMenus(out ret))
			{
				return ret;
			}
			return Update2();
		}

		// The start screens (talk 0, dialog 1, wait 10, save menu 14, ...): true when handled.
		private bool UpdateStart(out bool ret)
		{
			ret = true;
			return false;
		}

		// The draw chain: _draw_2, then _draw2_3, then _draw3.
		public override void Draw(Graphics g)
		{
			base.Draw(g);
			_draw_2(g);
		}

		// End of the draw chain: the screens that _draw_2 and _draw2_3 do not draw.
		private void _draw3(Graphics g)
		{
			if (!DrawStart(g))
			{
				DrawMenus(g);
			}
		}

		// Draws the start screens; true when this form is one of them.
		private bool DrawStart(Graphics g)
		{
			return false;
		}

		/// <summary>
		/// A text format from a spec "font,x,y[,anchor]".
		/// </summary>
		public static TextFormat LF(string spec)
		{
			return new TextFormat(spec);
		}

		/// <summary>
		/// Draws a window w x h at top y, centred on the screen's 240-pixel width: a caption row
		/// titleH high, then headerH more above the inner box, which is inset by margin. Returns
		/// the box's left, top, right and bottom (WNDRET_BOX_*) and the window's bottom
		/// (WNDRET_BOTTOM).
		/// </summary>
		public int[] DrawWindow(Graphics g, int w, int h, string caption, int margin, int headerH, int titleH, int y, int flags)
		{
			int x = 120 - w / 2;
			int[] ret = new int[WNDRET_BOTTOM + 1];
			ret[WNDRET_BOX_LEFT] = x + margin;
			ret[WNDRET_BOX_TOP] = y + titleH + headerH;
			ret[WNDRET_BOX_RIGHT] = x + w - margin;
			ret[WNDRET_BOX_BOTTOM] = y + h - margin;
			ret[WNDRET_BOTTOM] = y + h;

			g.SetColor(Graphics.GetColorOfRGB(60, 100, 200));
			g.FillRect(x, y, w, h);
			g.SetColor(Graphics.GetColorOfRGB(230, 240, 255));
			g.FillRect(x + 2, y + titleH, w - 4, h - titleH - 2);
			g.SetColor(Graphics.GetColorOfRGB(255, 255, 255));
			if (caption != null) {
				g.DrawString(caption, 120, y + 4, Graphics.CENTER);
			}
			if ((flags & WNDFLAG_LEFT_ARW) != 0) {
				g.DrawString("<", x + 6, y + 4);
			}
			if ((flags & WNDFLAG_RIGHT_ARW) != 0) {
				g.DrawString(">", x + w - 6, y + 4, Graphics.RIGHT);
			}
			if ((flags & WNDFLAG_BOX) != 0) {
				int bw = ret[WNDRET_BOX_RIGHT] - ret[WNDRET_BOX_LEFT];
				int bh = ret[WNDRET_BOX_BOTTOM] - ret[WNDRET_BOX_TOP];
				g.SetColor(Graphics.GetColorOfRGB(255, 255, 255));
				g.FillRect(ret[WNDRET_BOX_LEFT], ret[WNDRET_BOX_TOP], bw, bh);
				g.SetColor(Graphics.GetColorOfRGB(60, 100, 200));
				g.DrawRect(ret[WNDRET_BOX_LEFT], ret[WNDRET_BOX_TOP], bw, bh);
			}
			return ret;
		}
	}
}
