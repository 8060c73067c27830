namespace bririlin.unity.graph
{
	public static class Graph
	{
		/// <summary>
		/// The value at frame of frames going from from to to. ease (0-100) is how much of the
		/// motion eases out: 0 is linear, 100 fully decelerating.
		/// </summary>
		public static int Easing(int from, int to, int frames, int frame, int ease)
		{
			if (frames <= 0 || frame >= frames)
				return to;
			if (frame <= 0)
				return from;
			float t = (float)frame / frames;
			float eased = t * (100 - ease) / 100f + (1 - (1 - t) * (1 - t)) * ease / 100f;
			return from + (int)((to - from) * eased);
		}
	}
}
