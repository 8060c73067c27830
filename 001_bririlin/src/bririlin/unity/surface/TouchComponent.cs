namespace bririlin.unity.surface
{
	/// <summary>
	/// A touch area that a form registered while drawing, in surface coordinates. value carries a
	/// tag in its upper 16 bits and an index in the lower ones; paintX/paintY is its centre.
	/// </summary>
	public class TouchComponent
	{
		public int id;
		public int value;
		public int x, y, width, height;
		public int paintX, paintY;
		public TouchOption option;

		public TouchComponent(int id, int x, int y, int width, int height, int value, TouchOption option)
		{
			this.id = id;
			this.x = x;
			this.y = y;
			this.width = width;
			this.height = height;
			this.value = value;
			this.option = option;
			paintX = x + width / 2;
			paintY = y + height / 2;
		}

		public bool Contains(float px, float py)
		{
			return x <= px && px < x + width && y <= py && py < y + height;
		}
	}
}
