using form;
using kairo.common.cfg;
using kairo.unity.api;
using kairo.unity.native;
using kairo.unity.ui;
using ext.util;
using main;
using surface;

namespace system.install
{
	/// <summary>
	/// The page of the maker's other applications (main menu, type 0). Opening it counts as
	/// today's look (MyInstall). It says whether the club application is installed (asked of
	/// the device stand-in); the decide key opens the site to get it, the back key closes.
	/// </summary>
	public class InstallForm : MyFormBase
	{
		public int type_;
		private bool installed_;

		public InstallForm(int type) : base(6)
		{
			type_ = type;
		}

		public override bool Init()
		{
			base.Init();
			SetSoftLabel(11, 3);
			installed_ = KairoPlugin.IsInstalledApplication(KairoClub.PACKAGE_NAME);
			MyInstall.GetInstance().lastReceivedTimeMillis_ = AppData.GetTimeMillis();
			return true;
		}

		public override bool Update()
		{
			base.Update();
			if (canvas_.CheckKeyPulse(Canvas.KEY_ENTER) || apdat_.IsPushSoftLabel(11))
			{
				Canvas.OpenBrowser(Config.URL_SITE);
				return true;
			}
			if (apdat_.IsPushSoftLabel(3))
			{
				return Pop();
			}
			return true;
		}

		public override void Draw(Graphics g)
		{
			base.Draw(g);
			int w = AppData.WINDOW_SIZES[1][0];
			int h = AppData.WINDOW_SIZES[1][1];
			// ウィンドウは原点から 120,120 を中心に描かれる。中身はウィンドウの左上から
			g.SetOrigin(view_.GetGameWidth() / 2 - 120, view_.GetGameHeight() / 2 - 120);
			apdat_.DrawWindow(g, w, h, 0, "其他应用");
			g.SetOrigin((view_.GetGameWidth() - w) / 2, (view_.GetGameHeight() - h) / 2);
			g.SetColor(AppData.ColorBlack);
			string text = installed_ ? "已经安装了。\n谢谢您的使用。" : "还没有安装。\n点击打开网站。";
			Lib.DrawString2(g, text, 0, 20, w, h - 60, 34, 4);
			int bx = w / 2 - 47;
			int by = h - 34;
			Lib.FillBox(g, bx, by, 94, 24, new int[] { Color(120, 120, 120), AppData.ColorWhite });
			g.SetColor(AppData.ColorBlack);
			g.DrawString("打开网站", bx + 47, by + 12, 34);
			GameView.AddTouch(g, 5, bx, by, 94, 24, 0);
			g.SetOrigin(0, 0);
		}
	}
}
