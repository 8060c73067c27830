namespace bririlin.unity.surface
{
	/// <summary>
	/// A touch on a component. type: 1 down, 2 move, 3 up, 5 click (released on the component it
	/// was pressed on). x, y is the point in surface coordinates.
	/// </summary>
	public class TouchEvent
	{
		public int type;
		public TouchComponent component;
		public float x, y;

		public TouchEvent(int type, TouchComponent component, float x, float y)
		{
			this.type = type;
			this.component = component;
			this.x = x;
			this.y = y;
		}
	}
}
