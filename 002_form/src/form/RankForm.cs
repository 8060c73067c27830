namespace form
{
	/// <summary>
	/// The rank screen's form (form id 3). GameForm only builds one ahead of time; nothing in the
	/// game shows it.
	/// </summary>
	public class RankForm : MyFormBase
	{
		public RankForm() : base(3)
		{
		}
	}
}
