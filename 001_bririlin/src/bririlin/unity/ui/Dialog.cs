using System;
using bririlin.unity.util;

namespace bririlin.unity.ui
{
	/// <summary>
	/// A message box (type 1 message, 2 error) with a title and a text. Show puts it over the
	/// screen (Canvas draws it) until a tap or the select key closes it; it is also written to
	/// the standard error.
	/// </summary>
	public class Dialog
	{
		private int type_;
		internal string title_;
		internal string text_ = "";

		public Dialog(int type, string title)
		{
			type_ = type;
			title_ = title;
		}

		public void SetText(string text)
		{
			text_ = text ?? "";
		}

		public void Show()
		{
			Canvas.GetInstance().dialog_ = this;
			Console.Error.WriteLine("[" + Language.TranslateText(title_, true) + "] " + text_);
		}
	}
}
