using System;
using bririlin.unity.graphics;

namespace bririlin.unity.ui
{
	/// <summary>
	/// An icon that TextLayout draws inline for a &lt;pic=key&gt; tag: a sprite table, its frame
	/// (-1 animates), frames per step, offset, margin and an optional transform.
	/// </summary>
	public class Pictograph
	{
		public Seb Seb { get; set; }
		public int Frame { get; set; }
		public int Wait { get; set; }
		public int X { get; set; }
		public int Y { get; set; }
		public int Margin { get; set; }
		public Matrix Transform { get; set; }

		public Pictograph(string key, Seb seb, int frame, int wait, int x, int y, int margin)
		{
			Seb = seb;
			Frame = frame;
			Wait = wait;
			X = x;
			Y = y;
			Margin = margin;
		}
	}
}
