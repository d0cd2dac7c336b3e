using form;
using kairo.unity.ui;
using kairo.unity.surface;
using data;
using ext.util;
using main;
using surface;
using system.billing;

namespace system.form
{
	/// <summary>
	/// The purchase screens, over the billing stand-in (which answers unpaid).
	/// Type 6 asks the store for the prices before a screen that shows them (coin shop, map
	/// restart, the highspeed mode dialog) and closes. Type 3 buys item_: it asks for
	/// confirmation, asks the store to charge and says whether it was paid; a paid coin pack
	/// gives its coins, a paid highspeed mode opens it. purchased_ tells the screen below.
	/// </summary>
	public class BillingForm : MyFormBase
	{
		public const int TYPE_INIT = 6;

		private const int STEP_CONFIRM = 0;
		private const int STEP_RESULT = 1;

		public int type_;
		public BillingItem item_;
		public bool purchased_;

		private int step_;
		private int select_;
		private string message_;

		public BillingForm(int type) : base(5)
		{
			type_ = type;
		}

		public override bool Init()
		{
			base.Init();
			step_ = STEP_CONFIRM;
			select_ = 0;
			purchased_ = false;
			SetSoftLabel(0, 3);
			if (type_ == TYPE_INIT)
			{
				// 価格を問い合わせておく (高速モードとコインの商品)
				MyBilling billing = MyBilling.GetInstance();
				billing.GetItem(MyBilling.ITEM_HIGHSPEED_MODE);
				foreach (ItemData item in apdat_.itemData_)
				{
					if (item.currency_ == 2)
					{
						billing.GetItem("item_" + item.GetPrice() + "_case0");
					}
				}
			}
			return true;
		}

		public override bool Update()
		{
			base.Update();
			if (type_ == TYPE_INIT)
			{
				return Pop();
			}
			if (item_ == null)
			{
				return Pop();
			}
			if (step_ == STEP_CONFIRM)
			{
				if (canvas_.CheckKeyRepeat(Canvas.KEY_RIGHT) || canvas_.CheckKeyRepeat(Canvas.KEY_LEFT))
				{
					select_ = (select_ + 1) % 2;
				}
				else if (canvas_.CheckKeyPulse(Canvas.KEY_ENTER))
				{
					if (select_ == 1)
					{
						return Pop();
					}
					Buy();
				}
				else if (apdat_.IsPushSoftLabel(3))
				{
					return Pop();
				}
			}
			else if (step_ == STEP_RESULT)
			{
				if (canvas_.CheckKeyPulse(Canvas.KEY_ENTER) || apdat_.IsPushSoftLabel(3))
				{
					return Pop();
				}
			}
			return true;
		}

		/** Asks the store to charge item_, and gives what was bought */
		private void Buy()
		{
			purchased_ = MyBilling.GetInstance().Purchase(item_);
			step_ = STEP_RESULT;
			if (!purchased_)
			{
				message_ = "购买没有完成。";
				return;
			}
			message_ = "购买完成了。";
			// コインの商品
			foreach (ItemData item in apdat_.itemData_)
			{
				if (item.currency_ == 2 && item_.productId_.Equals("item_" + item.GetPrice() + "_case0"))
				{
					apdat_.AddCoin(item.num_);
					apdat_.SaveSystem();
					break;
				}
			}
			if (item_.id_ == MyBilling.ITEM_HIGHSPEED_MODE)
			{
				apdat_.sysSave_.ints[23] = 1;
				apdat_.SaveSystem();
			}
		}

		public override void Draw(Graphics g)
		{
			base.Draw(g);
			if (type_ == TYPE_INIT || item_ == null)
			{
				return;
			}
			int w = AppData.WINDOW_SIZES[3][0];
			int h = AppData.WINDOW_SIZES[3][1];
			// ウィンドウは原点から 120,120 を中心に描かれる。中身はウィンドウの左上から
			g.SetOrigin(view_.GetGameWidth() / 2 - 120, view_.GetGameHeight() / 2 - 120);
			apdat_.DrawWindow(g, w, h, 0, "购买");
			g.SetOrigin((view_.GetGameWidth() - w) / 2, (view_.GetGameHeight() - h) / 2);
			g.SetColor(AppData.ColorBlack);
			if (step_ == STEP_CONFIRM)
			{
				string price = item_.GetPrice();
				if (price.Length == 0)
				{
					price = "￥---";
				}
				Lib.DrawString2(g, MyFormBase.LT("以<0>购买吗？", price), 0, 16, w, 50, 34, 4);
				string[] buttons = { "购买", "取消" };
				for (int i = 0; i < 2; i++)
				{
					int bx = w / 2 - 90 + i * 96;
					int by = h - 34;
					Lib.FillBox(g, bx, by, 84, 24, new int[] { Color(120, 120, 120), AppData.ColorWhite });
					if (i == select_)
					{
						g.SetColor(AppData.DEF_CURSOR_COLOR);
						g.FillRect(bx, by, 84, 24);
					}
					g.SetColor(AppData.ColorBlack);
					g.DrawString(buttons[i], bx + 42, by + 12, 34);
					GameView.AddTouch(g, 3, bx, by, 84, 24, 0x00020000 | i, TouchOption.Create(TouchOption.FLAG_DECIDE));
				}
			}
			else
			{
				Lib.DrawString2(g, message_, 0, 16, w, h - 16, 34, 4);
				GameView.AddTouch(2);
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
