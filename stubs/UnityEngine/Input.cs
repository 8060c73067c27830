// Stand-in for the engine's input (UnityEngine): the state is set by the host through Host.
namespace UnityEngine
{
	public enum KeyCode
	{
		None, Backspace, Tab, Return, Escape, Space,
		Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		UpArrow, DownArrow, RightArrow, LeftArrow,
		F1, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12
	}

	public static class Input
	{
		public static bool GetKey(KeyCode k)
		{
			return Host.keys_.Contains(k);
		}

		public static bool GetMouseButtonUp(int b)
		{
			return b == 0 && !Host.mouse_ && Host.prevMouse_;
		}

		// Pixels, origin bottom-left as in the engine.
		public static Vector3 mousePosition
		{
			get { return new Vector3(Host.mouseX_, Screen.height - Host.mouseY_, 0f); }
		}
	}
}
