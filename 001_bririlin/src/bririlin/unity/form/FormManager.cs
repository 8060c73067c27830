using bririlin.unity.panel;
using bririlin.unity.surface;
using bririlin.unity.ui;

namespace bririlin.unity.form
{
	/// <summary>
	/// The app's form stack. Each frame Update runs the current form (the top one unless another
	/// was made current) and Draw draws every form, bottom to top. While a text-entry panel is
	/// shown, it takes the input and the forms are not updated.
	/// </summary>
	public class FormManager : FormManagerBase
	{
		private static FormManager manager_ = null;

		private FormBase current_ = null;

		public static FormManager GetInstance()
		{
			if (manager_ == null)
				manager_ = new FormManager();
			return manager_;
		}

		public bool Push(FormBase form)
		{
			return Push(GetTopForm(), form);
		}

		/// <summary>
		/// Puts form just above from (on top when from is not on the stack) and initialises it. Pushed
		/// by the current form, it becomes current; more forms pushed by the same form go beneath
		/// it and follow in the order pushed.
		/// </summary>
		public bool Push(FormBase from, FormBase form)
		{
			if (from == GetCurrentForm())
				current_ = form;
			forms_.Insert(forms_.IndexOf(from) < 0 ? forms_.Count : forms_.IndexOf(from) + 1, form);
			return form.Init();
		}

		public bool Pop()
		{
			return Pop(GetTopForm());
		}

		public bool Pop(FormBase form)
		{
			if (!forms_.Remove(form))
				return false;
			if (current_ == form)
				current_ = null;
			form.Finish();
			return true;
		}

		public override void RemoveAllForms()
		{
			current_ = null;
			base.RemoveAllForms();
		}

		public FormBase GetTopForm()
		{
			return forms_.Count == 0 ? null : forms_[forms_.Count - 1];
		}

		public FormBase GetCurrentForm()
		{
			return current_ != null && forms_.Contains(current_) ? current_ : GetTopForm();
		}

		/// <summary>
		/// Makes form the current one: the forms above it are closed, top first.
		/// </summary>
		public void ChangeCurrentForm(FormBase form)
		{
			while (forms_.Contains(form) && GetTopForm() != form)
				Pop(GetTopForm());
			current_ = form;
		}

		public void MoveToTop(FormBase form)
		{
			forms_.Remove(form);
			forms_.Add(form);
			current_ = form;
		}

		/// <summary>
		/// Puts form at the bottom; the top form becomes current.
		/// </summary>
		public void MoveToDown(FormBase form)
		{
			forms_.Remove(form);
			forms_.Insert(0, form);
			current_ = null;
		}

		public void Update()
		{
			if (FepPanel.Current != null)
				return;
			FormBase form = GetCurrentForm();
			if (form != null)
				form.Update();
		}

		/// <summary>
		/// Draws every form bottom to top, then the surface's touch effects and the text-entry
		/// panel. Touch areas are collected anew for each form, so only the top form's stay live.
		/// </summary>
		public void Draw(Graphics g)
		{
			SurfaceManagerBase surface = SurfaceManagerBase.GetInstance();
			foreach (FormBase form in forms_.ToArray())
			{
				if (surface != null)
					surface.ClearComponents();
				form.Draw(g);
			}
			if (surface != null)
				surface.Draw(g);
			if (FepPanel.Current != null)
				FepPanel.Current.Show();
		}

		/// <summary>
		/// A form asks for the whole stack to be redrawn. The engine draws only inside its GUI pass,
		/// where Draw already draws every form each frame, so nothing more is needed.
		/// </summary>
		public void DrawAllForms()
		{
		}
	}
}
