using bririlin.unity.ui;

namespace form
{
	public partial class SubForm : MyFormBase
	{
		// The menus and screens (types 2-9, 11, 15, 17, 29, 41, ...): true when handled.
		private bool UpdateMenus(out bool ret)
		{
			ret = true;
			return false;
		}

		// Draws the menus and screens that _draw_2 and _draw2_3 leave.
		private void DrawMenus(Graphics g)
		{
		}
	}
}
