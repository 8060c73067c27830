namespace bririlin.unity.math
{
	public static class BririlinMath
	{
		/// <summary>
		/// True when the rectangles (x, y, w, h) overlap.
		/// </summary>
		public static bool CheckHitRect(int x1, int y1, int w1, int h1, int x2, int y2, int w2, int h2)
		{
			return x1 < x2 + w2 && x2 < x1 + w1 && y1 < y2 + h2 && y2 < y1 + h1;
		}

		/// <summary>
		/// True when the point (px, py) lies in the rectangle (x, y, w, h).
		/// </summary>
		public static bool CheckHitPointRect(int px, int py, int x, int y, int w, int h)
		{
			return x <= px && px < x + w && y <= py && py < y + h;
		}
	}
}
