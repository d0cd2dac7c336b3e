using System.Linq;
using form;
using Xunit;

namespace tests
{
	/// <summary>The main menu and the screens it opens: shops, customers, maps, trains, research, town, mail.</summary>
	[Collection("game")]
	public class MenuTests
	{
		/// <summary>A new game on the game screen, the opening event closed.</summary>
		private static Harness NewGame()
		{
			Harness h = new Harness();
			h.ToNewGame();
			h.Tap(120, 160);
			Assert.True(h.RunUntil(() => h.Top == h.Data.frmGame_), "no game screen; top: " + h.Top);
			h.Frames(2);
			return h;
		}

		private static int TopType(Harness h)
		{
			return h.Top is SubForm ? ((SubForm)h.Top).type_ : -1;
		}

		/// <summary>Taps through talks and events until the game screen is on top.</summary>
		private static void ToGame(Harness h)
		{
			for (int k = 0; k < 10 && h.Top != h.Data.frmGame_; k++) {
				h.Tap(120, 160);
				h.Frames(30);
			}
			Assert.True(h.Top == h.Data.frmGame_, "no game screen; top " + h.Top + " " + TopType(h));
		}

		/// <summary>Taps through talks and events until a screen of this type shows text.</summary>
		private static void TapTo(Harness h, int type, string text)
		{
			for (int k = 0; k < 10 && !(TopType(h) == type && h.Shows(text)); k++) {
				h.Tap(120, 160);
				h.Frames(30);
			}
			Assert.True(TopType(h) == type && h.Shows(text), "no " + text + "; top " + TopType(h));
		}

		/// <summary>Opens the main menu at a tab from the game screen's mini menu.</summary>
		private static void OpenMenu(Harness h, int tab)
		{
			h.TapArea(0x190000 | tab);
			h.Frames(2);
			Assert.Equal(2, TopType(h));
		}

		/// <summary>Drags the top form from (x, y0) to (x, y1) over a few frames.</summary>
		private static void Drag(Harness h, int x, int y0, int y1)
		{
			var v = surface.SurfaceManager.view_;
			v.TouchDown(x, y0);
			h.Frames(1);
			for (int k = 1; k <= 4; k++) {
				v.TouchMove(x, y0 + (y1 - y0) * k / 4);
				h.Frames(1);
			}
			v.TouchUp(x, y1);
			h.Frames(2);
		}

		[Fact]
		public void MainMenuTabsNewMarksTheBalanceReportLockedEntriesAndBackToTitle()
		{
			using (Harness h = NewGame()) {
				// A person in the station, a facility and the day's facility income (321万).
				h.Data.CreateHuman(h.Data.map_, 1);
				game.Building kiosk = h.Data.map_.Build(20, 1, 8, 12, false, 2, true, true);
				h.Data.AddMoney(321, true);
				// The mini menu opens the menu at that tab; a tap on a tab's name (其他) switches the sub-menu.
				OpenMenu(h, 0);
				Assert.True(h.Shows("建设") && h.Shows("? ? ? ?"));
				h.Tap(30, 204);
				h.Frames(1);
				Assert.True(h.Shows("顾客一览") && h.Shows("决算报告"));
				// Its station info shows what the game counts: the people in the station now, the
				// customers' property (万), the facilities' average quality and the month's sales (万).
				var texts = h.Texts();
				Assert.Contains(h.Data.map_.allHumans_.Size() + "人", texts);
				Assert.Contains(main.AppData.Comma(h.Data.TotalProperty()) + "万", texts);
				Assert.Contains("" + kiosk.GetQuality(), texts);
				Assert.Contains("321万", texts);
				// A new mark counts on its tab and goes when the entry is opened.
				h.Data.sysSave_.lngs[11] &= ~(1L << 17);
				int marks = h.Data.GetSubMenuNewNum(3);
				h.Data.sysSave_.lngs[11] |= 1L << 17;
				Assert.Equal(marks + 1, h.Data.GetSubMenuNewNum(3));
				// The balance report (41): the day's facility income, train expense and their total, then the month's with an earlier day's facility expense.
				game.BalanceRecordManager.GetInstance().AddExpense(game.BalanceRecordPeriod.Daily, game.BalanceRecordType.Train, 21);
				game.BalanceRecordManager.GetInstance().AddExpense(game.BalanceRecordPeriod.Monthly, game.BalanceRecordType.Facility, 56);
				h.TapArea(0xc0002);
				Assert.True(h.RunUntil(() => TopType(h) == SubForm.TYPE_BALANCE_REPORT, 2000));
				Assert.Equal(marks, h.Data.GetSubMenuNewNum(3));
				h.Frames(1);
				Assert.True(h.Shows("今日") && h.Shows("321万") && h.Shows("21万") && h.Shows("300万"));
				h.TapArea(surface.GameView.V_BUTTON | kairo.unity.ui.Canvas.KEYID_RIGHT);
				h.Frames(1);
				Assert.True(h.Shows("本月") && h.Shows("321万") && h.Shows("244万"));
				h.TapArea(surface.GameView.V_BUTTON | kairo.unity.ui.Canvas.KEYID_SOFT_RIGHT);
				Assert.True(h.RunUntil(() => TopType(h) == 2, 2000));
				// A locked entry (car picture book) opens nothing; its talk waits for the game screen.
				Assert.False(h.Data.IsMenuOpen(16));
				h.TapArea(0xc0001);
				h.Frames(3);
				Assert.Equal(2, TopType(h));
				// The menu's right soft label shows; a tap on 返回 leaves it.
				Assert.Contains("返回", h.Texts());
				h.TapArea(surface.GameView.V_BUTTON | kairo.unity.ui.Canvas.KEYID_SOFT_RIGHT);
				TapTo(h, 0, "这个菜单还");
				ToGame(h);
				// Back to title.
				OpenMenu(h, 3);
				Drag(h, 130, 120, 20);
				h.TapArea(0xc0006);
				Assert.True(h.RunUntil(() => h.Top is TitleForm), "no title; top " + h.Top);
			}
		}

		[Fact]
		public void TheShopsAndTheItemBox()
		{
			using (Harness h = NewGame()) {
				OpenMenu(h, 2);
				h.TapArea(0xc0001);
				Assert.Equal(SubForm.TYPE_SHOP_SELECT, TopType(h));
				Assert.True(h.Shows("道具商店") && h.Shows("硬币商店"));
				// The coin shop (17) asks the store its prices; the billing stand-in has none.
				h.TapArea(0x20001);
				h.Key("ENTER");
				Assert.True(h.RunUntil(() => TopType(h) == 17 && h.Shows("￥---"), 2000), "top " + TopType(h));
				h.Key("SOFT_RIGHT");
				Assert.True(h.RunUntil(() => TopType(h) == 2, 2000), "top " + TopType(h));
				data.ItemData item = ToItemShop(h);
				// Enough points: paid at once, the item is added to its stock and the item buy (46)
				// shows it; decided, it closes back to the menu.
				h.Data.save_.lngs[main.AppData.SAVEL_POINT] = item.GetPrice() + 5;
				int stock = item.GetStock();
				h.TapArea(0x20000);
				Assert.True(h.RunUntil(() => TopType(h) == SubForm.TYPE_ITEM_BUY && h.Shows(item.name_ + " 购入"), 2000), "top " + TopType(h));
				Assert.Equal(5, h.Data.save_.lngs[main.AppData.SAVEL_POINT]);
				Assert.Equal(stock + item.num_, item.GetStock());
				h.Frames(5);
				h.Key("ENTER");
				Assert.True(h.RunUntil(() => TopType(h) == 2, 2000));
				// The item box: "使用" on the car lottery ticket takes one from its stock and gives a car.
				data.ItemData ticket = h.Data.itemData_.First(i => i.type_ == 8);
				ticket.AddStock(1 - ticket.GetStock());
				h.TapArea(0xc0000);
				Assert.Equal(SubForm.TYPE_ITEM_BOX, TopType(h));
				for (int k = 0; k < 13 && !h.Shows(ticket.name_); k++) {
					h.TapArea(0x20000 | k);
					h.Frames(1);
				}
				h.TapArea(0x10019);
				Assert.True(h.RunUntil(() => TopType(h) == 3, 2000), "no use item event; top " + TopType(h));
				Assert.Equal(0, ticket.GetStock());
			}
		}

		/// <summary>Turns the customer list's pages (RIGHT) until name shows.</summary>
		private static void PageTo(Harness h, string name)
		{
			for (int k = 0; k < 8 && !h.Shows(name); k++) {
				h.Key("RIGHT");
			}
			Assert.True(h.Shows(name), "no page with " + name);
		}

		[Fact]
		public void ATargetCustomerIsPickedFromTheListAndShowsItsInfo()
		{
			using (Harness h = NewGame()) {
				// Two customers found (script 27, as events find them): the next hour opens the target customers.
				h.Data.ExecuteScript(new int[] { 27, 3 });
				h.Data.ExecuteScript(new int[] { 27, 4 });
				h.Frames(2);
				ToGame(h);
				Assert.False(h.Data.IsMenuOpen(10));
				h.PlayTo(4);
				Assert.True(h.Data.IsMenuOpen(10));
				OpenMenu(h, 1);
				h.TapArea(0xc0003);
				Assert.Equal(SubForm.TYPE_TARGET_CUSTOMER_SELECT, TopType(h));
				Assert.True(h.Shows("未设定"));
				Assert.Equal(-1, h.Data.GetTargetCustomerId(2));
				// An empty slot opens the customer list (20); the customer picked becomes its target.
				h.TapArea(0x20002);
				h.Key("ENTER");
				Assert.Equal(20, TopType(h));
				h.Frames(1);
				// A customer that is a target already is refused.
				data.Character taken = h.Data.characters_[h.Data.GetTargetCustomerId(0)];
				PageTo(h, taken.name_);
				h.TapArea(0x20000);
				h.Key("ENTER");
				Assert.Equal(20, TopType(h));
				// A customer found (script 27, as events find them) and not a target is taken.
				data.Character c = h.Data.characters_[5];
				h.Data.ExecuteScript(new int[] { 27, c.id_ });
				Assert.False(h.Data.IsTargetCustomer(c.id_));
				h.Key("SOFT_RIGHT");
				h.TapArea(0x20002);
				h.Key("ENTER");
				PageTo(h, c.name_);
				for (int i = 0; i < 2 && TopType(h) == 20; i++) {
					h.TapArea(0x20000 | i);
					h.Key("ENTER");
				}
				Assert.True(h.RunUntil(() => TopType(h) == SubForm.TYPE_TARGET_CUSTOMER_SELECT, 2000), "top " + TopType(h));
				Assert.Equal(c.id_, h.Data.GetTargetCustomerId(2));
				// A set slot shows the customer's info (19).
				h.Key("ENTER");
				Assert.Equal(19, TopType(h));
				Assert.True(h.RunUntil(() => h.Shows("客人情报") && h.Shows(c.name_), 2000));
			}
		}

		[Fact]
		public void ALevelUnlockPaidInCoinsUnlocksAndTheListThenShowsWhoCameMeanwhile()
		{
			using (Harness h = NewGame()) {
				OpenMenu(h, 3);
				h.TapArea(0xc0000);
				Assert.Equal(20, TopType(h));
				h.Frames(1);
				data.Character c = h.Data.characters_[1];
				PageTo(h, c.name_);
				// A customer of the same page found while the list is open (as events find them).
				data.Character newcomer = h.Data.characters_.First(n => n.type_ == c.type_ && n.generation_ == c.generation_ && n.state_ != 1);
				h.Data.ExecuteScript(new int[] { 27, newcomer.id_ });
				// Its level cap raised with no points: the pay cost offers coins; one short, they pay nothing.
				int limit = c.levelLimit_;
				int proxy = h.Data.GetPointProxyCoin(data.Character.GetLevelUnlockCost(c.level_));
				h.Data.save_.lngs[main.AppData.SAVEL_POINT] = 0;
				h.Data.sysSave_.ints[(int)data.SystemData.INT.Coin] = proxy - 1;
				h.Key("USER1");
				h.Key("ENTER");
				Assert.True(h.RunUntil(() => TopType(h) == 1, 2000), "no coin offer; top " + TopType(h));
				h.Key("ENTER");
				Assert.True(h.RunUntil(() => TopType(h) == 20, 2000), "top " + TopType(h));
				Assert.Equal(proxy - 1, Coins(h));
				Assert.Equal(limit, c.levelLimit_);
				// With enough, they pay it.
				h.Data.sysSave_.ints[(int)data.SystemData.INT.Coin] = proxy;
				h.Key("USER1");
				Assert.Equal(1, TopType(h));
				h.Key("ENTER");
				Assert.True(h.RunUntil(() => TopType(h) == 1, 2000), "no coin offer; top " + TopType(h));
				h.Key("ENTER");
				Assert.True(h.RunUntil(() => h.Shows(c.name_ + "の能力値"), 2000), string.Join("|", h.Texts()));
				Assert.Equal(0, Coins(h));
				Assert.True(c.levelLimit_ > limit);
				// The dialog closed, the list is made again and shows both.
				Assert.False(h.Shows(newcomer.name_));
				h.Key("ENTER");
				Assert.True(h.RunUntil(() => TopType(h) == 20, 2000));
				h.Frames(2);
				Assert.True(h.Shows(c.name_) && h.Shows(newcomer.name_), string.Join("|", h.Texts()));
			}
		}

		[Fact]
		public void TrainPlaceListsOnlyThePlatformsWithARoute()
		{
			using (Harness h = NewGame()) {
				game.Platform platform = h.Data.map_.platforms_.FirstElement();
				game.TrainSet set = game.TrainManager.GetInstance().CreateTrainSet(0, new data.CarModel[] { h.Data.carModels_[0] });
				// Its only platform has no route: nothing to place the set on, and deciding does nothing.
				Assert.Equal(-1, platform.Route);
				h.Data.Push(SubForm.CreateTrainPlace(set));
				h.Frames(3);
				Assert.False(h.Shows("1班线"));
				h.Key("ENTER");
				Assert.Equal(SubForm.TYPE_TRAIN_PLACE, TopType(h));
				Assert.Equal(-1, set.platformNo_);
				h.Key("SOFT_RIGHT");
				// With a route it is listed, and the set goes there.
				platform.Route = 0;
				h.Data.Push(SubForm.CreateTrainPlace(set));
				h.Frames(3);
				Assert.True(h.Shows("1班线"));
				h.Key("ENTER");
				Assert.Equal(platform.platformNo_, set.platformNo_);
			}
		}

		[Fact]
		public void ATrainSetIsMadeWithABoughtCarAndRoutesAreListed()
		{
			using (Harness h = NewGame()) {
				// June: the train sets (May) and the routes are open.
				h.PlayTo(6);
				OpenMenu(h, 1);
				h.TapArea(0xc0001);
				Assert.Equal(23, TopType(h));
				Assert.True(h.Shows("新的车辆编成"));
				h.TapArea(0x20000);
				Assert.True(h.RunUntil(() => TopType(h) == 24, 2000));
				h.Frames(1);
				Assert.True(h.Shows("编成完了"));
				// The first car of the list has no stock: the confirm (25) buys it with money.
				data.CarModel car = h.Data.carModels_.First(c => !c.Check(1) && c.state_ != 0);
				Assert.Equal(0, car.GetStock());
				long money = h.Data.save_.lngs[main.AppData.SAVEL_MONEY];
				game.BalanceRecordManager b = game.BalanceRecordManager.GetInstance();
				long facility = b.GetExpense(game.BalanceRecordPeriod.Daily, game.BalanceRecordType.Facility);
				h.TapArea(0xc0000);
				Assert.Equal(25, TopType(h));
				h.Key("ENTER");
				Assert.True(h.RunUntil(() => TopType(h) == 24, 2000));
				Assert.Equal(money - car.GetPrice(), h.Data.save_.lngs[main.AppData.SAVEL_MONEY]);
				// It is booked as a train expense, not a facility one.
				Assert.Equal(car.GetPrice(), b.GetExpense(game.BalanceRecordPeriod.Daily, game.BalanceRecordType.Train));
				Assert.Equal(facility, b.GetExpense(game.BalanceRecordPeriod.Daily, game.BalanceRecordType.Facility));
				// "编成完了" makes the train set in slot 0 and shows the apply screen (52).
				h.TapArea(0x10019);
				Assert.Equal(SubForm.TYPE_TRAIN_SET_APPLY, TopType(h));
				game.TrainSet set = game.TrainManager.GetInstance().GetTrainSet(0);
				Assert.NotNull(set);
				Assert.Equal(car.id_, set.ToArray()[0].id_);
				h.Frames(5);
				h.Key("ENTER");
				Assert.True(h.RunUntil(() => TopType(h) == 23, 2000), "top " + TopType(h));
				// The route select (27) lists the routes with their fares.
				h.Key("SOFT_RIGHT");
				Assert.True(h.RunUntil(() => TopType(h) == 2, 2000), "top " + TopType(h));
				h.TapArea(0xc0002);
				Assert.Equal(SubForm.TYPE_ROUTE_SELECT, TopType(h));
				Assert.True(h.Shows(h.Data.routeData_[0].name_) && h.Shows("运费"));
			}
		}

		[Fact]
		public void MailsAreReadFromTheMailBox()
		{
			using (Harness h = NewGame()) {
				// September brings the news mail.
				h.PlayTo(9);
				Assert.Equal(1, game.MailManager.GetAllMailsNum());
				game.Mail news = game.MailManager.GetMail(0);
				Assert.Same(h.Data.mailData_[4], news.mailData_);
				game.Mail report = game.MailManager.AddMail(h.Data.mailData_[3], 0, "青叶公园", h.Data.researchData_[4]);
				h.TapArea(0x190004);
				Assert.True(h.RunUntil(() => TopType(h) == SubForm.TYPE_MAIL_BOX, 2000));
				h.Frames(1);
				// A news mail is listed under its news' title; read in the box, its script queues its news and its money.
				Assert.True(h.Shows(h.Data.news_[1].title_) && h.Shows(report.mailData_.name_));
				int n = game.MailManager.GetMail(0) == news ? 0 : 1;
				long money = h.Data.save_.lngs[main.AppData.SAVEL_MONEY];
				h.TapArea(0x20000 | n);
				h.Key("ENTER");
				Assert.True(news.read_);
				Assert.Equal(SubForm.TYPE_MAIL_BOX, TopType(h));
				Assert.Equal(money, h.Data.save_.lngs[main.AppData.SAVEL_MONEY]);
				// Read again, it shows its news again but queues its money only once.
				h.TapArea(0x20000 | n);
				h.Key("ENTER");
				// Another mail opens (32) with its text; read, it stays until its button is used.
				Assert.False(report.read_);
				h.TapArea(0x20000 | (1 - n));
				h.Key("ENTER");
				Assert.Equal(SubForm.TYPE_MAIL, TopType(h));
				Assert.True(report.read_);
				Assert.True(h.RunUntil(() => h.Shows("青叶公园完成了。"), 2000));
				h.Key("SOFT_RIGHT");
				Assert.True(h.RunUntil(() => TopType(h) == SubForm.TYPE_MAIL_BOX, 2000));
				Assert.Equal(2, game.MailManager.GetAllMailsNum());
				// Back on the game screen (after the mail box's talk) the news mail's news (7) shows.
				h.Key("SOFT_RIGHT");
				TapTo(h, 7, h.Data.news_[1].title_);
				// Then the money's get event: closed, it gives the money, once.
				TapTo(h, 3, "得到了50万元！");
				Assert.True(h.RunUntil(() => { if (h.Top != h.Data.frmGame_) { h.Tap(120, 160); h.Frames(30); } return h.Top == h.Data.frmGame_; }, 8000), "top " + TopType(h));
				Assert.Equal(money + 50, h.Data.save_.lngs[main.AppData.SAVEL_MONEY]);
			}
		}

		/// <summary>
		/// From a new game with a kiosk open: the research screen (28), a researcher recruited into
		/// slot 0 through the recruit select (45), his welcome box opened, the research menu (29) open.
		/// </summary>
		private static void ToResearchMenu(Harness h)
		{
			// May without a facility: the research stays closed (its recruiting needs one).
			h.PlayTo(5);
			Assert.False(h.Data.IsMenuOpen(7));
			h.Data.map_.Build(20, 1, 8, 12, false, 0, false, true);
			Assert.True(h.RunUntil(() => !h.Data.map_.facilities_.IsEmpty(), 10000), "the kiosk did not open");
			ToGame(h);
			// A facility open: the next hour opens the research, and the schoolgirl brings the engineer (the recruit event).
			data.Character r = h.Data.characters_[7];
			h.NextHour();
			TapTo(h, 3, r.name_ + "想加入研究所！");
			ToGame(h);
			OpenMenu(h, 1);
			h.TapArea(0xc0000);
			Assert.Equal(SubForm.TYPE_RESEARCH, TopType(h));
			// The empty slot opens the recruit select.
			h.TapArea(0x20000);
			Assert.Equal(SubForm.TYPE_RECRUIT_SELECT, TopType(h));
			h.Frames(1);
			Assert.True(h.Shows(r.name_));
			long money = h.Data.save_.lngs[main.AppData.SAVEL_MONEY];
			h.Key("ENTER");
			Assert.True(h.RunUntil(() => TopType(h) == SubForm.TYPE_RESEARCH, 5000), "top " + TopType(h));
			Assert.Equal(money - r.recruitCost_, h.Data.save_.lngs[main.AppData.SAVEL_MONEY]);
			Assert.Equal(r.id_, game.ResearchManager.GetInstance().GetResearcher(0).GetCharacter().id_);
			// The recruit's welcome box opens at the next decide on the list (a use item event).
			h.TapArea(0x20000);
			Assert.True(h.RunUntil(() => TopType(h) == 3 && h.Shows("使用了研究员欢迎礼盒。"), 2000));
			for (int k = 0; k < 10 && TopType(h) != SubForm.TYPE_RESEARCH; k++) {
				h.Tap(120, 160);
				h.Frames(20);
			}
			Assert.Equal(SubForm.TYPE_RESEARCH, TopType(h));
			// What 15:00 does each day: the researches whose terms hold unlock.
			game.ResearchManager.GetInstance().UpdateResearchList(true);
			// The slot: the first decide greets the new researcher, the next opens the research menu.
			h.TapArea(0x20000);
			h.Key("ENTER");
			Assert.Equal(SubForm.TYPE_RESEARCH_MENU, TopType(h));
		}

		[Fact]
		public void AResearcherIsRecruitedAndStartsACarDevelopment()
		{
			using (Harness h = NewGame()) {
				ToResearchMenu(h);
				// LV提升 opens the researcher level up (33).
				h.TapArea(0x20003);
				h.TapArea(0x20003);
				Assert.Equal(SubForm.TYPE_RESEARCHER_LEVEL_UP, TopType(h));
				// With items in stock the researcher asks for one.
				h.Frames(8);
				Assert.True(h.Shows("用道具能提升我的等级") || h.Shows("请选择要用的道具吧"));
				// Six drinks in two uses, the exp that Lv 2 needs, lift the researcher one level.
				game.Researcher lr = game.ResearchManager.GetInstance().GetResearcher(0);
				data.ItemData drink = h.Data.itemData_[7];
				Assert.Equal(lr.GetLevelExp(), 6 * drink.exp_);
				drink.AddStock(6);
				int row = System.Array.IndexOf(h.Data.MakeItemList(false).ToArray(), drink);
				int decide = surface.GameView.V_BUTTON | kairo.unity.ui.Canvas.KEYID_USER1;
				foreach (int n in new[] { 5, 1 }) {
					Assert.True(h.RunUntil(() => h.Areas().Exists(a => a.value == 0x20000), 3000));
					h.TapArea(0x20000);
					// The first tap picks the drinks' row, each next one puts a drink in a slot.
					for (int k = 0; k <= n; k++) {
						h.TapArea(0xc0000 | row);
					}
					h.TapArea(decide);
					h.TapArea(decide);
				}
				Assert.True(h.RunUntil(() => h.Shows("我会更加努力的"), 3000));
				Assert.Equal(2, lr.GetLevel());
				h.Frames(12);
				h.TapArea(decide);
				Assert.True(h.RunUntil(() => h.Areas().Exists(a => a.value == 0x20000), 3000));
				// A tap on 返回 leaves it.
				h.TapArea(surface.GameView.V_BUTTON | kairo.unity.ui.Canvas.KEYID_SOFT_RIGHT);
				Assert.Equal(SubForm.TYPE_RESEARCH_MENU, TopType(h));
				// Train develop (34): the express, its confirm (35), paid in money, and the research runs.
				data.ResearchData rd = h.Data.researchData_[2];
				h.TapArea(0x20000);
				h.TapArea(0x20000);
				Assert.Equal(34, TopType(h));
				h.Frames(1);
				Assert.True(h.Shows(h.Data.carModels_[rd.dataId_].name_));
				h.TapArea(0x20000);
				Assert.Equal(SubForm.TYPE_TRAIN_DEVELOP_CONFIRM, TopType(h));
				// "決定" pays the research in points (its currency) and starts it in the researcher's slot.
				Assert.Equal(data.ItemData.CurrencyPoint, rd.currency_);
				h.Data.save_.lngs[main.AppData.SAVEL_POINT] = rd.cost_ + 1;
				h.Key("ENTER");
				Assert.Equal(1, TopType(h));
				h.Key("ENTER");
				Assert.True(h.RunUntil(() => TopType(h) == SubForm.TYPE_MESSAGE_BOX, 2000), "top " + TopType(h));
				Assert.Equal(1, h.Data.save_.lngs[main.AppData.SAVEL_POINT]);
				Assert.True(game.ResearchManager.GetInstance().GetResearcher(0).IsRunning());
				Assert.Equal((int)data.ResearchData.State.Under, rd.state_);
			}
		}

		[Fact]
		public void ATownDevelopmentIsPaidCompletedAndItsMailGrowsTheTown()
		{
			using (Harness h = NewGame()) {
				ToResearchMenu(h);
				data.ResearchData rd = h.Data.researchData_[4];
				h.TapArea(0x20002);
				h.Key("ENTER");
				Assert.Equal(SubForm.TYPE_TOWN_DEVELOP, TopType(h));
				h.Frames(1);
				Assert.True(h.Shows(rd.name_));
				h.TapArea(0x20000);
				Assert.Equal(SubForm.TYPE_TOWN_DEVELOP_CONFIRM, TopType(h));
				long money = h.Data.save_.lngs[main.AppData.SAVEL_MONEY];
				// Its "決定" button takes a tap in its margin, 5 left of it.
				kairo.unity.surface.TouchComponent decide = h.Areas().Find(a => a.value == (surface.GameView.V_BUTTON | kairo.unity.ui.Canvas.KEYID_ENTER));
				h.Tap(decide.paintX - 5, decide.paintY + decide.height / 2);
				Assert.Equal(1, TopType(h));
				h.Key("ENTER");
				Assert.True(h.RunUntil(() => TopType(h) == SubForm.TYPE_MESSAGE_BOX, 2000), "top " + TopType(h));
				Assert.Equal(money - rd.cost_, h.Data.save_.lngs[main.AppData.SAVEL_MONEY]);
				Assert.Equal((int)data.ResearchData.State.Under, rd.state_);
				// Short of the people for level 2, the month end leaves the town as it is.
				Assert.True(h.Data.save_.ints[(int)data.SaveData.INT.Population] < h.Data.popEventData_[0].population_[h.Data.map_.dataId_]);
				h.Data.LevelTownUp();
				Assert.Equal(1, h.Data.save_.ints[(int)data.SaveData.INT.TownLv]);
				// Completed, its mail comes; the mail's button opens the town develop complete (61).
				game.ResearchManager.GetInstance().CompleteResearch(0);
				Assert.Equal((int)data.ResearchData.State.Complete, rd.state_);
				Assert.Equal(1, game.MailManager.GetAllMailsNum());
				int population = h.Data.save_.ints[(int)data.SaveData.INT.Population];
				for (int k = 0; k < 6 && h.Top != h.Data.frmGame_; k++) {
					h.Key(TopType(h) == SubForm.TYPE_MESSAGE_BOX ? "ENTER" : "SOFT_RIGHT");
					h.Frames(3);
				}
				ToGame(h);
				h.TapArea(0x190004);
				h.TapArea(0x20000);
				Assert.Equal(SubForm.TYPE_MAIL, TopType(h));
				// The mail's "研究开发" button: the bonus people come, the mail goes, the research
				// screen opens over the town develop complete (61).
				h.TapArea(0x20001);
				h.Key("ENTER");
				Assert.Equal(SubForm.TYPE_RESEARCH, TopType(h));
				Assert.Equal(population + rd.bonusValues_[6], h.Data.save_.ints[(int)data.SaveData.INT.Population]);
				Assert.Equal(0, game.MailManager.GetAllMailsNum());
				h.Key("SOFT_RIGHT");
				Assert.True(h.RunUntil(() => TopType(h) == SubForm.TYPE_TOWN_DEVELOP_COMPLETE, 2000), "top " + TopType(h));
				// It shows the people before and after the bonus.
				string before = main.AppData.Comma(population) + "人", after = main.AppData.Comma(population + rd.bonusValues_[6]) + "人";
				Assert.True(h.RunUntil(() => h.Shows(before) && h.Shows(after), 2000), string.Join("|", h.Texts()));
				// The town has the people for level 2: the month end raises it and shows the map level up (42).
				Assert.True(h.Data.save_.ints[(int)data.SaveData.INT.Population] >= h.Data.popEventData_[0].population_[h.Data.map_.dataId_]);
				h.Data.LevelTownUp();
				Assert.Equal(2, h.Data.save_.ints[(int)data.SaveData.INT.TownLv]);
				Assert.True(h.RunUntil(() => TopType(h) == SubForm.TYPE_MAP_LEVEL_UP, 2000), "top " + TopType(h));
			}
		}

		[Theory]
		[InlineData(false)]
		[InlineData(true)]
		public void ABuildInvestIsStartedOrFinishedAtOnceForFiveCoins(bool now)
		{
			using (Harness h = NewGame()) {
				game.ResearchManager rm = game.ResearchManager.GetInstance();
				rm.AddResearcher(0, 7);
				data.ResearchData rd = h.Data.researchData_[0];
				rm.UnlockResearch(rd);
				h.Data.Push(SubForm.CreateBuildInvest(0));
				h.Frames(3);
				Assert.Equal(data.ItemData.CurrencyPoint, rd.currency_);
				h.Data.save_.lngs[main.AppData.SAVEL_POINT] = rd.cost_;
				h.Data.sysSave_.ints[(int)data.SystemData.INT.Coin] = 5;
				// "決定" starts the research in the researcher's slot; "[c5]完成" also finishes it for five coins.
				h.Key("ENTER");
				Assert.Equal(1, TopType(h));
				h.TapArea(0x20000 | (now ? 1 : 0));
				h.Key("ENTER");
				h.Frames(3);
				Assert.Equal(0, h.Data.save_.lngs[main.AppData.SAVEL_POINT]);
				Assert.Equal(now ? 0 : 5, Coins(h));
				Assert.Equal(now ? (int)data.ResearchData.State.Complete : (int)data.ResearchData.State.Under, rd.state_);
				Assert.Equal(!now, rm.GetResearcher(0).IsRunning());
			}
		}

		[Fact]
		public void AnEmptyPageDecidesNothingAndAnUnlockRefillsTheScreensOwnList()
		{
			using (Harness h = NewGame()) {
				game.ResearchManager rm = game.ResearchManager.GetInstance();
				h.Data.sysSave_.ints[(int)data.SystemData.INT.Coin] = 100;
				// The lists as the research screen (28) makes them: nothing unlocked in a new game.
				rm.UpdateResearchList(false);
				// Train develop (34), build invest (30) and town develop (36), research types 0 to 2.
				SubForm[] screens = { SubForm.CreateTrainDevelop(0), SubForm.CreateBuildInvest(0), SubForm.CreateTownDevelop(0) };
				int[] decided = { SubForm.TYPE_TRAIN_DEVELOP_CONFIRM, 1, SubForm.TYPE_TOWN_DEVELOP_CONFIRM };
				for (int type = 0; type < 3; type++) {
					Assert.True(rm.GetUnlockedResearchList(type).IsEmpty());
					data.ResearchData rd = rm.GetLockedResearchList(type).ElementAt(0);
					h.Data.Push(screens[type]);
					h.Frames(3);
					int screen = TopType(h);
					// Nothing on the 实施可能 page: deciding opens nothing.
					h.Key("ENTER");
					Assert.Equal(screen, TopType(h));
					// On the 查看条件 page its first research is unlocked for coins...
					h.Key("USER2");
					h.Key("ENTER");
					h.Key("ENTER");
					Assert.True(h.RunUntil(() => TopType(h) == SubForm.TYPE_MESSAGE_BOX, 2000), "top " + TopType(h));
					h.Frames(10);
					h.Key("ENTER");
					Assert.True(h.RunUntil(() => TopType(h) == screen, 2000), "top " + TopType(h));
					// ...and the 实施可能 page of the same screen offers it.
					h.Key("USER1");
					h.Key("ENTER");
					Assert.Equal(decided[type], TopType(h));
					Assert.True(h.RunUntil(() => h.Shows(rd.name_), 2000), rd.name_ + ": " + string.Join("|", h.Texts()));
					h.Data.PopAllSubForms();
					h.Frames(3);
				}
				// The platform select (55) with no platform on a route (as the route select opens it): deciding picks nothing.
				h.Data.Push(new SubForm(SubForm.TYPE_PLATFORM_SELECT));
				h.Frames(3);
				h.Key("ENTER");
				Assert.Equal(SubForm.TYPE_PLATFORM_SELECT, TopType(h));
			}
		}

		[Fact]
		public void AResearchMailGivesTheFacilityItDeveloped()
		{
			using (Harness h = NewGame()) {
				data.ResearchData rd = h.Data.researchData_[0];
				data.ChipModel chip = h.Data.chipModels_[rd.dataId_];
				Assert.NotEqual(rd.id_, rd.dataId_);
				// Its big success mail.
				data.MailData big = h.Data.mailData_[rd.bigSuccessMail_];
				int coin = h.Data.sysSave_.ints[(int)data.SystemData.INT.Coin];
				game.MailManager.AddMail(big, 7, rd.name_, rd);
				h.TapArea(0x190004);
				Assert.True(h.RunUntil(() => TopType(h) == SubForm.TYPE_MAIL_BOX, 2000));
				h.Frames(1);
				h.TapArea(0x20000);
				Assert.Equal(SubForm.TYPE_MAIL, TopType(h));
				// "确定": the facility of the research is found, and its event shows on the game screen.
				h.TapArea(0x20000);
				h.Key("SOFT_RIGHT");
				// After the mail box's talk.
				Assert.True(h.RunUntil(() => { if (TopType(h) == 0) h.Key("ENTER"); return TopType(h) == 3 && h.Shows(chip.name_); }, 5000), "top " + TopType(h) + ": " + string.Join("|", h.Texts()));
				// Coins come as the mail says.
				Assert.Equal(big.text_.Contains("金币"), h.Data.sysSave_.ints[(int)data.SystemData.INT.Coin] > coin);
			}
		}

		[Fact]
		public void TheMapSelectRenamesAStationAndContinuesTheSavedOne()
		{
			string saveDir = Harness.TempDir();
			try {
				long money;
				using (Harness h = new Harness(saveDir: saveDir)) {
					h.ToNewGame();
					h.Data.save_.lngs[main.AppData.SAVEL_MONEY] += 1234;
					money = h.Data.GetMoney();
					h.Data.OnSaveGame(true);
				}
				// With a saved game the title's first entry is the map select (21).
				using (Harness h = new Harness(saveDir: saveDir)) {
					h.ToTitle();
					h.TapArea(0x00020000);
					Assert.True(h.RunUntil(() => TopType(h) == 21, 3000), "no map select; top " + h.Top);
					h.Frames(1);
					// Station name input (the text panel stand-in answers with the new name).
					data.MapData first = h.Data.mapList_[0], next = h.Data.mapList_[1];
					kfw.panel.MainPanel.nextInput = "新站";
					h.Key("USER1");
					h.Frames(1);
					Assert.Equal("新站", h.Data.GetStationName(first.id_));
					Assert.True(h.Shows("新站"));
					// A map not yet found opens nothing; once found, its menu (22) offers to start it.
					Assert.False(next.IsOpen());
					h.TapArea(0x20001);
					h.Key("ENTER");
					Assert.Equal(21, TopType(h));
					h.Data.GetSysGame(next.id_).ints[0] = data.MapData.STATE_FINDED;
					h.Key("ENTER");
					Assert.Equal(22, TopType(h));
					h.Frames(1);
					Assert.True(h.Shows(h.Data.GetStationName(next.id_)));
					// Its tiles: the station and 开始 first (menu 5 starts), then 更改 (menu 4 renames); no name doubles 站.
					System.Collections.Generic.List<string> tiles = h.Texts();
					Assert.True(tiles.IndexOf("开始") >= 0 && tiles.IndexOf("开始") < tiles.IndexOf("更改"), string.Join("|", tiles));
					Assert.DoesNotContain(tiles, t => t.Contains("站站"));
					// Back in the map select, the saved station's menu continues it (chosen first).
					h.Key("SOFT_RIGHT");
					Assert.Equal(21, TopType(h));
					h.TapArea(0x20000);
					h.Key("ENTER");
					Assert.Equal(22, TopType(h));
					h.Key("ENTER");
					Assert.True(h.RunUntil(() => h.Top == h.Data.frmGame_), "top " + h.Top);
					Assert.Equal(first.id_, h.Data.map_.dataId_);
					Assert.Equal(money, h.Data.GetMoney());
					Assert.Equal("新站", h.Data.save_.strs[main.AppData.SAVES_NAME]);
				}
			} finally {
				System.IO.Directory.Delete(saveDir, true);
			}
		}

		private static int Coins(Harness h)
		{
			return h.Data.sysSave_.ints[(int)data.SystemData.INT.Coin];
		}

		/// <summary>From the game screen or the shop tab of the menu: the item shop (16) through the shop select (54).</summary>
		private static data.ItemData ToItemShop(Harness h)
		{
			if (TopType(h) != 2) {
				OpenMenu(h, 2);
			}
			h.TapArea(0xc0001);
			h.TapArea(0x20000);
			Assert.True(h.RunUntil(() => TopType(h) == 16, 2000));
			h.Frames(1);
			return h.Data.itemData_.First(i => h.Shows(i.name_));
		}

		// ---- the rules under these screens

		[Fact]
		public void LeavingTheTrainSetUndoesItAndRefundsTheCarBought()
		{
			using (Harness h = NewGame()) {
				h.PlayTo(5);
				OpenMenu(h, 1);
				h.TapArea(0xc0001);
				h.TapArea(0x20000);
				Assert.True(h.RunUntil(() => TopType(h) == 24, 2000));
				data.CarModel car = h.Data.carModels_.First(c => !c.Check(1) && c.state_ != 0);
				long money = h.Data.save_.lngs[main.AppData.SAVEL_MONEY];
				h.TapArea(0xc0000);
				h.Key("ENTER");
				Assert.True(h.RunUntil(() => TopType(h) == 24, 2000));
				Assert.Equal(money - car.GetPrice(), h.Data.save_.lngs[main.AppData.SAVEL_MONEY]);
				// "复原" asks "要返回变更以前吗？"; "是" gives the money back and makes no train set.
				h.Key("SOFT_LEFT");
				Assert.Equal(1, TopType(h));
				h.TapArea(0x20001);
				h.Key("ENTER");
				Assert.True(h.RunUntil(() => TopType(h) == 23, 2000), "top " + TopType(h));
				Assert.Equal(money, h.Data.save_.lngs[main.AppData.SAVEL_MONEY]);
				Assert.Equal(0, car.GetStock());
				Assert.Null(game.TrainManager.GetInstance().GetTrainSet(0));
			}
		}

		[Theory]
		[InlineData(4)]
		[InlineData(5)]
		public void AResearchIsFinishedAtOnceOnlyForFiveCoins(int coins)
		{
			using (Harness h = NewGame()) {
				ToResearchMenu(h);
				data.ResearchData rd = h.Data.researchData_[2];
				h.TapArea(0x20000);
				h.TapArea(0x20000);
				Assert.Equal(SubForm.TYPE_TRAIN_DEVELOP_CONFIRM, TopType(h));
				h.Data.save_.lngs[main.AppData.SAVEL_POINT] = rd.cost_;
				h.Data.sysSave_.ints[(int)data.SystemData.INT.Coin] = coins;
				// "[c5]完成": paid and finished with five coins; with fewer nothing is paid or started.
				h.Key("ENTER");
				h.TapArea(0x20001);
				h.Key("ENTER");
				h.Frames(3);
				bool paid = coins >= 5;
				Assert.Equal(paid ? 0 : rd.cost_, h.Data.save_.lngs[main.AppData.SAVEL_POINT]);
				Assert.Equal(paid ? 0 : coins, Coins(h));
				Assert.Equal(paid ? (int)data.ResearchData.State.Complete : (int)data.ResearchData.State.Unlock, rd.state_);
				Assert.False(game.ResearchManager.GetInstance().GetResearcher(0).IsRunning());
			}
		}
	}
}
