namespace form
{
	public partial class GameForm : MyFormBase
	{
		/// <summary>
		/// The game screen is form id 2: the sub forms keep their own size over it (SubForm.Draw).
		/// </summary>
		public GameForm() : base(2)
		{
		}
	}
}
