using System.Collections.Generic;
using bririlin.unity.ui;
using UnityEngine;

namespace bririlin.unity.panel
{
	/// <summary>
	/// A full-screen text-entry panel (the phone's input method front end) shown over the canvas.
	/// Display.SetCurrent shows a panel or goes back to the canvas; while Current is set, the form
	/// manager calls Show each frame, which draws the panel and, after Start, takes one click on a
	/// button and hands it to the listener's ComponentAction.
	/// </summary>
	public class FepPanel
	{
		public static FepPanel Current = null;

		public static class Display
		{
			public static void SetCurrent(FepPanel panel)
			{
				Current = panel;
			}

			public static void SetCurrent(Canvas canvas)
			{
				Current = null;
			}
		}

		private List<Component> components_ = new List<Component>();
		private FepPanel listener_ = null;
		private object layout_ = null;
		private string[] softLabels_ = new string[4];
		private bool started_ = false;

		// Components are placed by hand when there is no layout manager (null).
		public void SetLayoutManager(object layout)
		{
			layout_ = layout;
		}

		public int GetWidth()
		{
			return Screen.width;
		}

		public int GetHeight()
		{
			return Screen.height;
		}

		public void Add(Component c)
		{
			components_.Add(c);
		}

		public void SetComponentListener(FepPanel listener)
		{
			listener_ = listener;
		}

		public void SetSoftLabel(int index, string label)
		{
			softLabels_[index] = label;
		}

		/// <summary>
		/// Starts taking input (again).
		/// </summary>
		public void Start()
		{
			started_ = true;
		}

		/// <summary>
		/// One frame of the panel: draws it and takes a click released on a button.
		/// </summary>
		public void Show()
		{
			GUI.color = new Color(0f, 0f, 0f, 0.8f);
			GUI.DrawTexture(new Rect(0, 0, GetWidth(), GetHeight()), Component.box_);
			foreach (Component c in components_)
				c.Draw();
			GUI.color = new Color(1f, 1f, 1f);
			if (!string.IsNullOrEmpty(softLabels_[0]))
				GUI.Label(new Rect(0, GetHeight() - Component.LINE_HEIGHT, GetWidth() / 2, Component.LINE_HEIGHT), softLabels_[0]);
			if (!string.IsNullOrEmpty(softLabels_[1]))
				GUI.Label(new Rect(GetWidth() / 2, GetHeight() - Component.LINE_HEIGHT, GetWidth() / 2, Component.LINE_HEIGHT), softLabels_[1]);
			if (!started_ || listener_ == null || !Input.GetMouseButtonUp(0))
				return;
			float x = Input.mousePosition.x;
			float y = Screen.height - Input.mousePosition.y;
			foreach (Component c in components_)
			{
				if (c is Button && c.Contains(x, y))
				{
					started_ = false;
					listener_.ComponentAction(c, 1, 0);
					return;
				}
			}
		}

		/// <summary>
		/// A component's action: type 1 is a click.
		/// </summary>
		public virtual void ComponentAction(Component c, int type, int param)
		{
		}

		/// <summary>
		/// The length in half-width units: a full-width character counts 2.
		/// </summary>
		public static int GetStringLength(string text)
		{
			int length = 0;
			foreach (char c in text)
				length += (c < 0x100 || (c >= 0xFF61 && c <= 0xFF9F)) ? 1 : 2;
			return length;
		}
	}
}
