using System;
using bririlin.unity.surface;
using bririlin.unity.util;

namespace bririlin.unity.ui
{
	/// <summary>
	/// The game's display: key state, the four soft labels and the message dialog.
	/// Keys are read from the engine once per app frame (on the first check of the frame). Taps
	/// come from the GUI's mouse events (OnInputUpdate): on a soft label they push it, elsewhere
	/// they go to the surface (the touch areas forms register), whose key code is pressed; both
	/// count from the next frame on.
	/// </summary>
	public class Canvas
	{
		public const int KEY_LEFT = 65536;
		public const int KEY_UP = 131072;
		public const int KEY_RIGHT = 262144;
		public const int KEY_DOWN = 524288;
		public const int KEY_ENTER = 1048576;

		// Engine keys and their codes. F1-F4 give the debug codes the game tests: 1 opens the
		// debug menu (Config.DEBUG), 4 toggles double speed, 16 held fast-forwards
		// (Config.DEBUG_FAST), 2048 adds money (Config.DEBUG_MONEYUP).
		private static readonly UnityEngine.KeyCode[] KEYS = {
			UnityEngine.KeyCode.LeftArrow, UnityEngine.KeyCode.UpArrow, UnityEngine.KeyCode.RightArrow,
			UnityEngine.KeyCode.DownArrow, UnityEngine.KeyCode.Return, UnityEngine.KeyCode.Space,
			UnityEngine.KeyCode.F1, UnityEngine.KeyCode.F2, UnityEngine.KeyCode.F3, UnityEngine.KeyCode.F4,
		};
		private static readonly int[] CODES = {
			KEY_LEFT, KEY_UP, KEY_RIGHT, KEY_DOWN, KEY_ENTER, KEY_ENTER, 1, 4, 16, 2048,
		};
		// Auto-repeat, in frames: first repeat after REPEAT_DELAY, then every REPEAT_INTERVAL.
		private const int REPEAT_DELAY = 12;
		private const int REPEAT_INTERVAL = 3;
		// Soft label bar height, in layout units; the cells from left to right hold labels 0, 2, 3, 1.
		private const int SOFT_LABEL_H = 20;
		private static readonly int[] SOFT_CELL = { 0, 3, 1, 2 };

		private static Canvas instance_ = null;

		/// <summary>
		/// The app frame in which a browser was last opened.
		/// </summary>
		public static int lastOpenBrowserFrame_ = -1;

		private IApplication app_ = null;
		private bool linearFilter_ = false;
		private object lock_ = new object();
		private string[] softLabels_ = new string[4];
		private float[][] softRects_ = new float[4][];
		private float scale_ = 1f;
		private int polledFrame_ = int.MinValue;
		private int state_ = 0;
		private int pulse_ = 0;
		private int repeat_ = 0;
		private int decided_ = 0;
		private int[] held_ = new int[32];
		private int tapKeys_ = 0;
		private int tapSoft_ = -1;
		private bool softGesture_ = false;
		private int pushedSoft_ = -1;
		internal Dialog dialog_ = null;

		public static Canvas GetInstance()
		{
			if (instance_ == null)
				instance_ = new Canvas();
			return instance_;
		}

		public void SetDisplayCurrent(IApplication app)
		{
			app_ = app;
			// A new app counts its frames from 0 again.
			polledFrame_ = int.MinValue;
		}

		public SurfaceManagerBase GetSurfaceManager()
		{
			return SurfaceManagerBase.GetInstance();
		}

		/// <summary>
		/// Waits until no one holds the canvas (a frame being drawn), then lets it go.
		/// </summary>
		public void LockAndUnlock()
		{
			lock (lock_)
			{
			}
		}

		public void SetLinearFilterEnable(bool enable)
		{
			linearFilter_ = enable;
		}

		public static void OpenBrowser(string url)
		{
			IApplication app = IApplication.GetCurrentApp();
			lastOpenBrowserFrame_ = app != null ? app.GetTotalFrames() : 0;
			UnityEngine.Application.OpenURL(url);
		}

		// ---- keys

		private void Poll()
		{
			IApplication app = app_ != null ? app_ : IApplication.GetCurrentApp();
			int frame = app != null ? app.GetTotalFrames() : 0;
			if (frame == polledFrame_)
				return;
			polledFrame_ = frame;
			int state = tapKeys_;
			tapKeys_ = 0;
			for (int i = 0; i < KEYS.Length; i++)
			{
				if (UnityEngine.Input.GetKey(KEYS[i]))
					state |= CODES[i];
			}
			pushedSoft_ = tapSoft_;
			tapSoft_ = -1;
			if (dialog_ != null)
			{
				// The dialog takes the input; the select key closes it.
				if ((state & ~state_ & KEY_ENTER) != 0)
					dialog_ = null;
				state_ = decided_ = state;
				pulse_ = repeat_ = 0;
				pushedSoft_ = -1;
				return;
			}
			decided_ &= state;
			int active = state & ~decided_;
			pulse_ = active & ~state_;
			repeat_ = 0;
			for (int b = 0; b < 32; b++)
			{
				if ((active & (1 << b)) == 0)
				{
					held_[b] = 0;
					continue;
				}
				int n = held_[b]++;
				if (n == 0 || (n >= REPEAT_DELAY && (n - REPEAT_DELAY) % REPEAT_INTERVAL == 0))
					repeat_ |= 1 << b;
			}
			state_ = state;
		}

		/// <summary>
		/// Keys held now count as handled: they give no pulse, repeat or state until released.
		/// Also drops this frame's soft key push.
		/// </summary>
		public void DecideKeyState()
		{
			Poll();
			decided_ = state_;
			pulse_ = repeat_ = 0;
			pushedSoft_ = -1;
			Array.Clear(held_, 0, held_.Length);
		}

		/// <summary>
		/// True in the frame a key is pressed.
		/// </summary>
		public bool CheckKeyPulse(int key)
		{
			Poll();
			return (pulse_ & key) != 0;
		}

		/// <summary>
		/// True when pressed, then repeatedly while held.
		/// </summary>
		public bool CheckKeyRepeat(int key)
		{
			Poll();
			return (repeat_ & key) != 0;
		}

		public bool CheckKeyState(int key)
		{
			Poll();
			return (state_ & ~decided_ & key) != 0;
		}

		// ---- soft labels

		public void SetSoftLabel(string label0, string label1, string label2, string label3)
		{
			softLabels_[0] = label0;
			softLabels_[1] = label1;
			softLabels_[2] = label2;
			softLabels_[3] = label3;
			UpdateSoftLabel();
		}

		public string GetSoftLabel(int index)
		{
			return softLabels_[index];
		}

		/// <summary>
		/// The soft label (0-3) tapped for this frame, or -1. AppData.IsPushSoftLabel compares
		/// its text with the label it asks about.
		/// </summary>
		public int GetPushedSoftLabel()
		{
			Poll();
			return pushedSoft_;
		}

		/// <summary>
		/// Lays out the tap areas of the labels that are set, in layout units.
		/// </summary>
		public void UpdateSoftLabel()
		{
			if (DisplayMetrics.widthPixels_ == 0)
				DisplayMetrics.Update();
			scale_ = new Graphics().GetScale();
			float w = DisplayMetrics.widthPixels_ / scale_ / 4;
			float y = DisplayMetrics.heightPixels_ / scale_ - SOFT_LABEL_H;
			for (int i = 0; i < 4; i++)
				softRects_[i] = string.IsNullOrEmpty(softLabels_[i]) ? null : new float[] { SOFT_CELL[i] * w, y, w, SOFT_LABEL_H };
		}

		// ---- input and drawing

		/// <summary>
		/// Takes a mouse event of the GUI. A press closes the dialog, or pushes the soft label under
		/// it; other presses, moves and releases go to the surface as touches (1 down, 2 move,
		/// 3 up), and the key code it returns is pressed.
		/// </summary>
		public void OnInputUpdate()
		{
			UnityEngine.EventType type = UnityEngine.Event.current.type;
			UnityEngine.Vector3 p = UnityEngine.Input.mousePosition;
			float px = p.x;
			float py = UnityEngine.Screen.height - p.y;
			if (type == UnityEngine.EventType.MouseDown)
			{
				softGesture_ = true;
				if (dialog_ != null)
				{
					dialog_ = null;
					return;
				}
				for (int i = 0; i < 4; i++)
				{
					float[] r = softRects_[i];
					if (r != null && r[0] <= px / scale_ && px / scale_ < r[0] + r[2] && r[1] <= py / scale_ && py / scale_ < r[1] + r[3])
					{
						tapSoft_ = i;
						return;
					}
				}
				softGesture_ = false;
			}
			SurfaceManagerBase surface = GetSurfaceManager();
			if (softGesture_ || surface == null)
				return;
			int touch = type == UnityEngine.EventType.MouseDown ? 1 : type == UnityEngine.EventType.MouseDrag ? 2 : 3;
			tapKeys_ |= surface.OnTouch(touch, px, py);
		}

		/// <summary>
		/// Draws the soft labels at the bottom of the screen and the dialog over everything.
		/// </summary>
		internal void DrawOverlay(Graphics g)
		{
			lock (lock_)
			{
				UpdateSoftLabel();
				Font font = g.GetFont(null);
				for (int i = 0; i < 4; i++)
				{
					float[] r = softRects_[i];
					if (r == null)
						continue;
					g.SetColor(Graphics.GetColorOfRGB(40, 40, 40, 200));
					g.FillRect(r[0] + 1, r[1], r[2] - 2, r[3]);
					g.SetColor(Graphics.GetColorOfRGB(255, 255, 255));
					g.DrawString2(null, Language.TranslateSoftLabel(softLabels_[i]), r[0] + r[2] / 2, r[1] + r[3] / 2, Graphics.CENTER | Graphics.VCENTER);
				}
				if (dialog_ == null)
					return;
				string[] lines = (Language.TranslateText(dialog_.title_, true) + "\n" + dialog_.text_).Split('\n');
				float sw = DisplayMetrics.widthPixels_ / scale_;
				float sh = DisplayMetrics.heightPixels_ / scale_;
				float h = lines.Length * (font.GetHeight() + 2) + 8;
				float y = (sh - h) / 2;
				g.SetColor(Graphics.GetColorOfRGB(0, 0, 0, 220));
				g.FillRect(8, y, sw - 16, h);
				g.SetColor(Graphics.GetColorOfRGB(255, 255, 255));
				for (int i = 0; i < lines.Length; i++)
					g.DrawString2(null, lines[i], 12, y + 4 + i * (font.GetHeight() + 2));
			}
		}
	}
}
