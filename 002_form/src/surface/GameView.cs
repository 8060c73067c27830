using System.Collections.Generic;
using bririlin.unity.form;
using bririlin.unity.panel;
using bririlin.unity.surface;
using bririlin.unity.ui;
using form;

namespace surface
{
	/// <summary>
	/// The game's surface. The game area is the app's screen divided by the scale ratio; forms
	/// register their touch areas in it while drawing (AddTouch, relative to the graphics origin).
	/// A touch goes to the top form's OnTouchEvent; when the form leaves it to the view, pressing a
	/// tagged area sets the form's value for that tag (the row under the finger, or the scroll
	/// position along a scroll bar) and a click presses SELECT.
	/// </summary>
	public class GameView : SurfaceManagerBase
	{
		private const int KEY_SELECT = 1048576;

		private static GameView instance_ = null;

		private int scaleRatio_ = 100;
		private int gameWidth_;
		private int gameHeight_;
		private List<TouchEffect> effects_ = new List<TouchEffect>();
		private TouchComponent pressed_ = null;

		public static GameView GetInstance()
		{
			if (instance_ == null)
				instance_ = new GameView();
			return instance_;
		}

		public GameView()
		{
			instance_ = this;
			AdjustSurfaceLayout();
		}

		public override void AdjustSurfaceLayout()
		{
			IApplication app = IApplication.GetCurrentApp();
			scaleRatio_ = (int)(app.GetScaleRatio() * 100);
			gameWidth_ = app.GetWidth() * 100 / scaleRatio_;
			gameHeight_ = app.GetHeight() * 100 / scaleRatio_;
		}

		public int GetGameWidth()
		{
			return gameWidth_;
		}

		public int GetGameHeight()
		{
			return gameHeight_;
		}

		/// <summary>
		/// Screen pixels per 100 game pixels.
		/// </summary>
		public int GetScaleRatio()
		{
			return scaleRatio_;
		}

		/// <summary>
		/// The whole game area, under the areas registered so far.
		/// </summary>
		public static void AddTouch(int id)
		{
			GameView view = GetInstance();
			view.components_.Insert(0, new TouchComponent(id, 0, 0, view.gameWidth_, view.gameHeight_, 0, null));
		}

		public static void AddTouch(Graphics g, int id, int x, int y, int w, int h)
		{
			AddTouch(g, id, x, y, w, h, 0, null);
		}

		public static void AddTouch(Graphics g, int id, int x, int y, int w, int h, int value)
		{
			AddTouch(g, id, x, y, w, h, value, null);
		}

		public static void AddTouch(Graphics g, int id, int x, int y, int w, int h, int value, TouchOption option)
		{
			GetInstance().AddComponent(new TouchComponent(id, g.GetOriginX() + x, g.GetOriginY() + y, w, h, value, option));
		}

		public TouchComponent GetComponent(int id, int value)
		{
			foreach (TouchComponent c in components_)
				if (c.id == id && c.value == value)
					return c;
			return null;
		}

		public TouchEffect AddEffect(int kind, int x, int y, int type, TouchComponent component)
		{
			TouchEffect effect = new TouchEffect(kind, x, y, type, component);
			effects_.Add(effect);
			return effect;
		}

		public override int OnTouch(int type, float x, float y)
		{
			MyFormBase form = FormManager.GetInstance().GetTopForm() as MyFormBase;
			if (FepPanel.Current != null || form == null)
				return 0;
			x = x * 100 / scaleRatio_;
			y = y * 100 / scaleRatio_;
			if (type == 1)
				pressed_ = FindComponent(x, y);
			TouchComponent c = pressed_;
			if (c == null)
				return 0;
			if (form.OnTouchEvent(new TouchEvent(type, c, x, y)) && type != 3)
			{
				if (c.option != null)
				{
					// {rows, rows shown, ...}: the scroll position follows the finger along the bar.
					int max = c.option.params_[0] - c.option.params_[1];
					if (max > 0)
						form.SetTouchValue(c.value, System.Math.Clamp((int)((y - c.y) * (max + 1) / c.height), 0, max));
				}
				else if ((c.value & ~0xFFFF) != 0)
					form.SetTouchValue(c.value, c.value & 0xFFFF);
			}
			if (type != 3)
				return 0;
			pressed_ = null;
			if (c.Contains(x, y) && form.OnTouchEvent(new TouchEvent(5, c, x, y)) && c.option == null)
				return KEY_SELECT;
			return 0;
		}

		public override void Draw(Graphics g)
		{
			AdjustSurfaceLayout();
			for (int i = effects_.Count - 1; i >= 0; i--)
				if (!effects_[i].Draw(g))
					effects_.RemoveAt(i);
		}
	}
}
