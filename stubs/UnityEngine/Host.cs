// Stand-in only, for the host program (no such class in the engine): the record of what the last
// frame drew, and the input state that the host sets.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Host
	{
		public class Drawn
		{
			public string kind;	// "text", "box" or "field"
			public float x, y, w, h;
			public string text;
			public Color color;
		}

		public static List<Drawn> Frame = new List<Drawn>();
		// Text typed into the focused text field; GUI.TextField consumes it.
		public static string TypedText;
		// Set by Application.Quit.
		public static bool QuitRequested;

		internal static HashSet<KeyCode> keys_ = new HashSet<KeyCode>();
		internal static bool mouse_, prevMouse_;
		internal static float mouseX_, mouseY_;

		public static void BeginFrame()
		{
			Frame.Clear();
		}

		public static void SetKey(KeyCode k, bool down)
		{
			if (down)
				keys_.Add(k);
			else
				keys_.Remove(k);
		}

		// x, y in GUI coordinates (origin top-left).
		public static void SetMouse(bool down, float x, float y)
		{
			mouse_ = down;
			mouseX_ = x;
			mouseY_ = y;
		}

		// Ends a frame: what is held now is what was held before the next one.
		public static void NextFrame()
		{
			prevMouse_ = mouse_;
		}

		internal static void Record(string kind, Rect r, string text)
		{
			Drawn d = new Drawn();
			d.kind = kind;
			d.x = r.x;
			d.y = r.y;
			d.w = r.width;
			d.h = r.height;
			d.text = text;
			d.color = GUI.color;
			Frame.Add(d);
		}
	}
}
