using bririlin.unity.form;
using bririlin.unity.ui;
using bririlin.unity.util;
using form;

namespace main
{
	/// <summary>
	/// The class the engine calls: it loads the game's data, opens the first screen (the save menu)
	/// and runs and draws the forms every frame.
	/// </summary>
	public class Main : IApplication
	{
		private static SoundPlayer jingle_ = null;
		private static int jingleFrames_ = 0;

		public Main()
		{
			Init(this);
		}

		protected override void OnStart()
		{
			AppData.GetInstance();
			FormManager.GetInstance().Push(new SubForm(14));
		}

		protected override void OnUpdate()
		{
			if (jingle_ != null && --jingleFrames_ <= 0)
			{
				jingle_.Stop();
				jingle_ = null;
			}
			FormManager.GetInstance().Update();
		}

		protected override void OnDraw()
		{
			FormManager.GetInstance().Draw(new Graphics());
		}

		public override FormManagerBase GetFormManager()
		{
			return FormManager.GetInstance();
		}

		/// <summary>A jingle plays for the given number of frames, then stops.</summary>
		public static void SetJingle(SoundPlayer sound, int frames)
		{
			jingle_ = sound;
			jingleFrames_ = frames;
		}
	}
}
