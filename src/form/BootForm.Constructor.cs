using kairo.common.cfg;
using kairo.unity.ui;
using main;

namespace form
{
	/// <summary>
	/// The start form: made by the start class after AppData, it also makes the title and game
	/// forms that AppData holds for the rest of the run.
	/// </summary>
	public partial class BootForm : MyFormBase
	{
		public BootForm() : base(0)
		{
			AppData dat = AppData.GetInstance();
			if (dat.frmTitle_ == null)
			{
				dat.frmTitle_ = new TitleForm();
			}
			if (dat.frmGame_ == null)
			{
				dat.frmGame_ = new GameForm();
			}
		}

		/// <summary>
		/// With Config.DEBUG on, lists how long each resource took to load (RecordLoadTime) in the
		/// top left corner.
		/// </summary>
		private void DrawLoadTime(Graphics g)
		{
			if (!Config.DEBUG || loadElapsedTimeStrs_ == null)
			{
				return;
			}
			g.PushFont(10);
			g.SetColor(AppData.ColorWhite);
			for (int i = 0; i < loadElapsedTimeStrs_.Size(); i++)
			{
				string[] strs = loadElapsedTimeStrs_.ElementAt(i);
				g.DrawStringBold(strs[0] + " " + strs[1], 2, 2 + i * 12, AppData.ColorBlack, 0);
			}
			g.PopFont();
		}
	}
}
