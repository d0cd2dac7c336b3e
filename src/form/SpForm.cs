using System;
using kairo.unity.form;
using kairo.unity.ui;
using ext.util;
using main;
using surface;

namespace form
{
	/// <summary>
	/// The support screen BootForm shows in place of every form when loading failed and the
	/// user held key 2048 on the error dialog: it shows the exception for the support desk
	/// (the same text AppData.AddErrorLog keeps); the decide key ends the game.
	/// </summary>
	public class SpForm : MyFormBase
	{
		private Exception e_;
		private TextLayout textLay_;

		public SpForm(Exception e) : base(3)
		{
			e_ = e;
		}

		/// <summary>
		/// Replaces all forms with the support screen for e.
		/// </summary>
		public static bool Show(Exception e)
		{
			FormManager fm = FormManager.GetInstance();
			fm.RemoveAllForms();
			return fm.Push(new SpForm(e));
		}

		public override bool Init()
		{
			base.Init();
			SetSoftLabel(0, 16);
			textLay_ = new TextLayout();
			textLay_.SetSize(228, 200);
			textLay_.SetFontSize(10);
			textLay_.SetColor(AppData.ColorWhite);
			textLay_.SetText("e:" + e_);
			textLay_.Flush();
			return true;
		}

		public override bool Update()
		{
			base.Update();
			if (canvas_.CheckKeyPulse(Canvas.KEY_ENTER) || apdat_.IsPushSoftLabel(16))
			{
				return formMan_.RemoveAllForms();
			}
			return true;
		}

		public override void Draw(Graphics g)
		{
			base.Draw(g);
			int w = view_.GetGameWidth();
			int h = view_.GetGameHeight();
			Lib.FillBox(g, 0, 0, w, h, new int[] { AppData.ColorBlack });
			g.SetColor(AppData.ColorWhite);
			g.DrawString("错误", 6, 6);
			textLay_.Draw(g, 6, 24);
			GameView.AddTouch(2);
		}
	}
}
