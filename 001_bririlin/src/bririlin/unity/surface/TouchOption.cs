namespace bririlin.unity.surface
{
	/// <summary>
	/// Extra parameters of a touch area, e.g. {rows, rows shown, value type} of a scroll bar.
	/// </summary>
	public class TouchOption
	{
		public int[] params_;

		public static TouchOption Create(int[] values)
		{
			TouchOption option = new TouchOption();
			option.params_ = values;
			return option;
		}
	}
}
