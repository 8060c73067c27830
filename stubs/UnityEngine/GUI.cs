// Stand-in for the engine's immediate-mode GUI (UnityEngine): it rasterises nothing. Each call
// records what it would draw into Host.Frame (GUI coordinates: pixels, origin top-left), so that
// the host can print the screen as text.
namespace UnityEngine
{
	public struct Rect
	{
		public float x, y, width, height;

		public Rect(float x, float y, float w, float h)
		{
			this.x = x;
			this.y = y;
			this.width = w;
			this.height = h;
		}
	}

	public struct Color
	{
		public float r, g, b, a;

		public Color(float r, float g, float b) : this(r, g, b, 1f)
		{
		}

		public Color(float r, float g, float b, float a)
		{
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}
	}

	public class Texture
	{
		public int width, height;
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
		}
	}

	public enum EventType
	{
		MouseDown, MouseUp, MouseDrag, KeyDown, KeyUp, Repaint, Layout
	}

	public class Event
	{
		// Set by the host before each OnGUI call.
		public static Event current = new Event();
		public EventType type = EventType.Repaint;
	}

	public static class GUI
	{
		public static Color color = new Color(1f, 1f, 1f, 1f);

		public static void Label(Rect r, string text)
		{
			Host.Record("text", r, text);
		}

		public static void DrawTexture(Rect r, Texture t)
		{
			Host.Record("box", r, null);
		}

		// The typed text (Host.TypedText) replaces the field's text once, as a phone's input
		// method hands back the whole edited string.
		public static string TextField(Rect r, string text)
		{
			if (Host.TypedText != null)
			{
				text = Host.TypedText;
				Host.TypedText = null;
			}
			Host.Record("field", r, text);
			return text;
		}
	}
}
