using bririlin.unity.form;
using bririlin.unity.surface;
using bririlin.unity.ui;
using bririlin.unity.util;
using main;

namespace form
{
	/// <summary>
	/// Base of the game's forms: the game view, the form's soft labels (put on the canvas when it
	/// sets them and again whenever it becomes the updated form), its touch hooks, and the text
	/// helpers LT, YEN and Jp.
	/// </summary>
	public class MyFormBase : FormBase
	{
		// Indices into the box rectangle that SubForm.DrawWindow returns.
		public const int WNDRET_BOX_LEFT = 0;
		public const int WNDRET_BOX_TOP = 1;
		public const int WNDRET_BOX_RIGHT = 2;
		public const int WNDRET_BOX_BOTTOM = 3;
		// DrawWindow flags: an inner box, and the left/right page arrows.
		public const int WNDFLAG_BOX = 1;
		public const int WNDFLAG_LEFT_ARW = 2;
		public const int WNDFLAG_RIGHT_ARW = 4;

		private static MyFormBase labelForm_ = null;

		public surface.GameView view_;
		public IApplication app_;
		private string[] softLabels_ = new string[4];

		public MyFormBase(int id) : base(id)
		{
			view_ = surface.GameView.GetInstance();
			app_ = IApplication.GetCurrentApp();
		}

		public override bool Update()
		{
			if (labelForm_ != this)
				SetSoftLabel(softLabels_[0], softLabels_[1], softLabels_[2], softLabels_[3]);
			return true;
		}

		public void SetSoftLabel(string label0, string label1, string label2, string label3)
		{
			softLabels_ = new string[] { label0, label1, label2, label3 };
			labelForm_ = this;
			Canvas.GetInstance().SetSoftLabel(label0, label1, label2, label3);
		}

		public bool Push(FormBase form)
		{
			return FormManager.GetInstance().Push(this, form);
		}

		/// <summary>
		/// Shows text in a message dialog above this form.
		/// </summary>
		public bool Push(string text)
		{
			return Push(SubForm.MakeDialog(text));
		}

		public bool Pop()
		{
			return FormManager.GetInstance().Pop(this);
		}

		// The dialog and scroll state live in SubForm; its base.InitDialog/base.ScrollUpdate calls
		// reach them through here.
		public void InitDialog(string text, string buttons)
		{
			((SubForm)this).InitDialog(text, buttons);
		}

		public void ScrollUpdate(int num, int showMax)
		{
			((SubForm)this).ScrollUpdate(num, showMax);
		}

		/// <summary>
		/// False for a form that is not the main window (dialogs, menus).
		/// </summary>
		public virtual bool CheckMainWindow()
		{
			return true;
		}

		/// <summary>
		/// The form's value for a touch tag (upper 16 bits of type); -1 when it has none.
		/// </summary>
		public virtual int GetTouchValue(int type, int index)
		{
			return -1;
		}

		public virtual void SetTouchValue(int type, int value)
		{
		}

		/// <summary>
		/// True leaves the touch to the game view's own handling.
		/// </summary>
		public virtual bool OnTouchEvent(TouchEvent e)
		{
			return true;
		}

		public static string LT(string text, string arg = "")
		{
			return Language.LT(text, arg);
		}

		public static string LT(string text, long arg)
		{
			return Language.LT(text, arg);
		}

		/// <summary>
		/// The text format of a spec "font,x,y[,anchor]" (see TextFormat).
		/// </summary>
		public static TextFormat LF(string spec)
		{
			return new TextFormat(spec);
		}

		public static bool Jp()
		{
			return Language.Japanese();
		}

		public static string YEN(long value)
		{
			return YEN(value, "", true);
		}

		public static string YEN(string mark, long value)
		{
			return YEN(value, mark, false);
		}

		/// <summary>
		/// Money in the currency chosen in the settings (sysSave_.ints[13]: 0 yuan, 1 dollars at
		/// 100 to 1), with commas. mark, if not empty, goes before the amount (as "$" in dollars);
		/// unit appends the currency's name.
		/// </summary>
		public static string YEN(long value, string mark, bool unit)
		{
			bool dollar = AppData.GetInstance().sysSave_.ints[13] == 1;
			string text = AppData.CommaSeparate(dollar ? value / 100 : value);
			if (!string.IsNullOrEmpty(mark))
				text = (dollar ? "$" : mark) + text;
			if (unit)
				text += LT(dollar ? "美元" : "元");
			return text;
		}
	}
}
