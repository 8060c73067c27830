using System;

namespace bririlin.unity.ui
{
	/// <summary>
	/// The app's message handler (IApplication.GetHandler); the code posts nothing to it.
	/// </summary>
	public class Handler
	{
	}
}
