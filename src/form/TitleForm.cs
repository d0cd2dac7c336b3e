/*
 * Shows the title menu and turns the player's choice into the next screen. Init reads the
 * last-played station once. Update and Draw both recheck CanContinue every frame, so the second
 * entry appears only while that station's save exists. The touch hooks at the bottom let a tap
 * write the same select_ that the arrow keys move.
 */
using kairo.unity.ui;
using kairo.unity.surface;
using ext.util;
using main;
using surface;

namespace form
{
	/// <summary>
	/// The title screen (AppData.frmTitle_): "开始游戏" picks a station to start (straight into
	/// the first map when no game was ever saved), "继续游戏" loads the station played last
	/// (sysSave_.ints[6]); both go to the game screen through SubForm.CreateMapLoad (50).
	/// </summary>
	public class TitleForm : MyFormBase
	{
		private static readonly string[] MENU_STRS = { "开始游戏", "继续游戏" };
		private const int MENU_W = 120;
		private const int MENU_H = 26;

		private int select_;
		private int frame_;
		private int lastMap_;

		public TitleForm() : base(1)
		{
		}

		public override bool Init()
		{
			base.Init();
			SetSoftLabel(0, 0);
			frame_ = 0;
			lastMap_ = apdat_.sysSave_.ints[6];
			// Pre-selects the continue entry (index 1) whenever it will be shown; otherwise the
			// start entry is selected.
			select_ = CanContinue() ? 1 : 0;
			return true;
		}

		/** The station played last still has its save */
		private bool CanContinue()
		{
			return lastMap_ >= 0 && apdat_.SaveDataExists(lastMap_);
		}

		/** Some station has a save */
		private bool HasAnySave()
		{
			foreach (data.MapData map in apdat_.mapList_)
			{
				if (apdat_.SaveDataExists(map.id_))
				{
					return true;
				}
			}
			return false;
		}

		public override bool Update()
		{
			base.Update();
			// Wraps to 0 one step before overflow: when frame_ is int.MaxValue - 1 the sum is
			// int.MaxValue and the modulo gives 0. The counter keeps running even while another
			// form is on top.
			frame_ = (frame_ + 1) % int.MaxValue;
			if (formMan_.GetTopForm() != this)
			{
				return true;
			}
			// With no continuable save only the start entry exists, so the modulo pins select_ at
			// 0. With two entries, down from 1 gives (1 + 1) % 2 = 0 and up from 0 gives (0 - 1 +
			// 2) % 2 = 1.
			int menuCount = CanContinue() ? MENU_STRS.Length : 1;
			if (canvas_.CheckKeyRepeat(Canvas.KEY_DOWN))
			{
				select_ = (select_ + 1) % menuCount;
			}
			else if (canvas_.CheckKeyRepeat(Canvas.KEY_UP))
			{
				select_ = (select_ - 1 + menuCount) % menuCount;
			}
			else if (canvas_.CheckKeyPulse(Canvas.KEY_ENTER))
			{
				if (select_ == 1 && CanContinue())
				{
					return Push(SubForm.CreateMapLoad(lastMap_, false, false, false));
				}
				if (!HasAnySave())
				{
					// 初めてのゲームは最初のマップで始める
					return Push(SubForm.CreateMapLoad(apdat_.mapList_[0].id_, false, true, true));
				}
				// Reaching here means at least one station has a save, so start opens the station
				// picker.
				return Push(SubForm.CreateMapSelect(false, false));
			}
			return true;
		}

		public override void Draw(Graphics g)
		{
			base.Draw(g);
			int w = view_.GetGameWidth();
			int h = view_.GetGameHeight();
			Lib.FillBox(g, 0, 0, w, h, new int[] { Color(120, 200, 255), Color(230, 246, 255) });
			g.SetOrigin((w - 240) / 2, (h - 240) / 2);

			int menuCount = CanContinue() ? MENU_STRS.Length : 1;
			for (int i = 0; i < menuCount; i++)
			{
				int x = 120 - MENU_W / 2;
				// Entries sit in a 240-wide area centred by SetOrigin, at x = 60 and y = 130 and
				// 164 (26 high plus an 8 px gap).
				int y = 130 + i * (MENU_H + 8);
				Lib.FillBox(g, x, y, MENU_W, MENU_H, new int[] { Color(90, 90, 90), AppData.ColorWhite });
				if (i == select_)
				{
					g.SetColor(AppData.DEF_CURSOR_COLOR);
					g.FillRect(x, y, MENU_W, MENU_H);
				}
				g.SetColor(AppData.ColorBlack);
				g.DrawString(MENU_STRS[i], 120, y + MENU_H / 2, 34);
				// The touch id keeps 0x00020000 in its high 16 bits and the entry index in the low
				// bits. GetTouchValue and SetTouchValue recognise it by that high half.
				GameView.AddTouch(g, 3, x, y, MENU_W, MENU_H, 0x00020000 | i, TouchOption.Create(TouchOption.FLAG_DECIDE));
			}
			// Blinks in 10-frame halves: drawn on frames 0-9, hidden on 10-19, and so on.
			if (frame_ / 10 % 2 == 0)
			{
				g.PushFont(10);
				g.SetColor(AppData.ColorBlack);
				g.DrawString("请选择", 120, 220, 34);
				g.PopFont();
			}
			g.SetOrigin(0, 0);
		}

		public override int GetTouchValue(int type, int index)
		{
			if ((type & 0xFFFF0000) == 0x00020000)
			{
				return select_;
			}
			return base.GetTouchValue(type, index);
		}

		public override void SetTouchValue(int type, int value)
		{
			if ((type & 0xFFFF0000) == 0x00020000)
			{
				select_ = value;
				return;
			}
			base.SetTouchValue(type, value);
		}
	}
}
