using System.Collections.Generic;

namespace bririlin.unity.form
{
	/// <summary>
	/// The stack of forms, bottom first.
	/// </summary>
	public class FormManagerBase
	{
		protected static FormManagerBase instance_ = null;

		protected List<FormBase> forms_ = new List<FormBase>();

		protected FormManagerBase()
		{
			instance_ = this;
		}

		public int GetFormsNum()
		{
			return forms_.Count;
		}

		public FormBase GetForm(int index)
		{
			return forms_[index];
		}

		/// <summary>
		/// Finishes and removes every form, the top one first.
		/// </summary>
		public virtual void RemoveAllForms()
		{
			while (forms_.Count > 0)
			{
				FormBase form = forms_[forms_.Count - 1];
				forms_.RemoveAt(forms_.Count - 1);
				form.Finish();
			}
		}

		/// <summary>
		/// On Exit every form is finished. Hidden and Resume need nothing here: the app suspends and
		/// resumes each form itself.
		/// </summary>
		public static void ProcessEvent(AppEventType type)
		{
			if (type == AppEventType.Exit && instance_ != null)
				instance_.RemoveAllForms();
		}
	}
}
