using System;
using System.IO;
using System.Linq;
using data;
using form;
using game;
using kairo.unity.form;
using kairo.unity.ui;
using system.billing;
using system.form;
using Xunit;

namespace tests
{
	/// <summary>Reports, ranking, seasons, settings, the message screens, purchases, stand-ins and the debug menu.</summary>
	[Collection("game")]
	public class MessageTests
	{
		/// <summary>A new game on the game screen, its opening closed and its tutorial done.</summary>
		static Harness Game(string saveDir = null)
		{
			Harness h = new Harness(saveDir: saveDir);
			h.ToNewGame();
			h.Tap(120, 160);
			Assert.True(h.RunUntil(() => h.Top == h.Data.frmGame_), "no game screen; top: " + h.Top);
			h.Data.save_.ints[(int)SaveData.INT.TutorialStep] = h.Data.tutorialData_.Length;
			h.Frames(2);
			return h;
		}

		static int Type(Harness h)
		{
			SubForm f = h.Top as SubForm;
			return f == null ? -1 : f.type_;
		}

		static void Until(Harness h, int type, int ms = 8000)
		{
			Assert.True(h.RunUntil(() => Type(h) == type, ms), "no screen " + type + "; top: " + h.Top + " " + Type(h));
			h.Frames(6);
		}

		static void Back(Harness h, FormBase to)
		{
			Assert.True(h.RunUntil(() => h.Top == to, 8000), "not back; top: " + h.Top + " " + Type(h));
		}

		/// <summary>Main menu tab (by its mini menu button), then the entry.</summary>
		static void Menu(Harness h, int tab, int entry)
		{
			h.TapArea(0x190000 | tab);
			Until(h, 2);
			h.TapArea(0xc0000 | entry);
		}

		static bool OnStack(Harness h, FormBase f)
		{
			FormManager m = FormManager.GetInstance();
			return Enumerable.Range(0, m.GetFormsNum()).Any(i => m.GetForm(i) == f);
		}

		static bool OnStack(Harness h, int type)
		{
			FormManager m = FormManager.GetInstance();
			return Enumerable.Range(0, m.GetFormsNum()).Any(i => m.GetForm(i) is SubForm && ((SubForm)m.GetForm(i)).type_ == type);
		}

		/// <summary>Drags the main menu's entry list up by dy.</summary>
		static void DragList(Harness h, int dy)
		{
			surface.SurfaceManager.view_.TouchDown(130, 130);
			h.Frames(1);
			for (int i = 1; i <= 4; i++) {
				surface.SurfaceManager.view_.TouchMove(130, 130 - dy * i / 4);
				h.Frames(1);
			}
			surface.SurfaceManager.view_.TouchUp(130, 130 - dy);
			h.Frames(20);
		}

		/// <summary>The texts drawn after this label in its row (a report's figure, then its points).</summary>
		static string[] Row(string label)
		{
			lock (UnityEngine.DisplayList.Items) {
				var items = UnityEngine.DisplayList.Items.Where(i => i.Kind == "text").ToList();
				int at = items.FindIndex(i => i.Text == label);
				return items.Skip(at + 1).Where(i => Math.Abs(i.Y - items[at].Y) < 8).Select(i => i.Text).ToArray();
			}
		}

		/// <summary>Points, money, coins (the currencies 0, 1, 2).</summary>
		static long[] Purse(Harness h)
		{
			return new long[]{ h.Data.GetPoint(), h.Data.GetMoney(), h.Data.sysSave_.ints[(int)SystemData.INT.Coin] };
		}

		static void Open(Harness h, FormBase f)
		{
			h.Data.Push(f);
			h.Frames(6);
		}

		/// <summary>Decides (closes) the screens over the one of this type, at most n of them.</summary>
		static void DecideUntil(Harness h, int type, int n = 6)
		{
			for (int i = 0; i < n && Type(h) != type; i++) {
				h.Frames(45);
				h.Key("ENTER");
				h.Frames(5);
			}
			Until(h, type, 1000);
		}

		// ---- jobs

		[Fact]
		public void FaresAndFeesAreBookedInTheirOwnRows()
		{
			using (Harness h = Game()) {
				Map map = h.Data.map_;
				Building kiosk = map.Build(20, 1, 6, 12, false, 2, true, true);
				// The day's fees: a fare at an exit wicket and a use of the kiosk.
				Building wicket = map.exitWickets_.FirstElement();
				wicket.AddReward(7);
				kiosk.AddReward(3);
				long money = h.Data.GetMoney();
				h.Data.CollectReward(1, true);
				BalanceRecordManager b = BalanceRecordManager.GetInstance();
				Assert.Equal(7, b.GetIncome(BalanceRecordPeriod.Daily, BalanceRecordType.Fare));
				Assert.Equal(h.Data.GetMoney() - money - 7, b.GetIncome(BalanceRecordPeriod.Daily, BalanceRecordType.Facility));
			}
		}

		[Fact]
		public void TheYearEndShowsTheYearlyReportTheRankingItsBonusAndANewMap()
		{
			using (Harness h = Game()) {
				// Passengers served by an open kiosk are satisfied, and the year counts it.
				TimeAndSaveTests.SetRoute(h);
				h.Data.map_.Build(20, 1, 8, 12, false, 2, true, true);
				int satisfied = (int)SaveData.INT.SatisfactionYear;
				Assert.True(h.RunUntil(() => {
					if (Type(h) != -1) {
						h.Key("ENTER");
					}
					return h.Data.save_.ints[satisfied] > 0;
				}, 60000), "nobody satisfied");
				// The year's income puts the station first.
				h.Data.AddMoney(50000, true);
				int year = h.Data.GetYear();
				h.Data.save_.ints[(int)SaveData.INT.Month] = 11;
				h.Data.save_.ints[(int)SaveData.INT.Time] = 24 * 60 * 60 - 60;
				Assert.True(h.RunUntil(() => OnStack(h, 43), 20000), "no yearly report");
				Assert.Equal(year + 1, h.Data.GetYear());
				Assert.Equal(0, h.Data.save_.ints[(int)SaveData.INT.Month]);
				// The year's talk, then the map select asks whether to stay on this map: yes.
				DecideUntil(h, 21);
				h.Key("ENTER");
				Until(h, 1);
				Assert.True(h.Shows("继续游戏嘛?"));
				h.Key("RIGHT");
				h.Key("ENTER");
				Until(h, 43);
				int score = h.Data.GetHighScore();
				// The report shows the year's satisfaction and users; the passengers came and were satisfied.
				int satisfaction = int.Parse(Row("合计满足")[0].Replace(",", ""));
				int users = int.Parse(Row("站利用")[0].Replace(",", "").TrimEnd('人'));
				Assert.True(satisfaction > 0 && users > 0, "satisfaction " + satisfaction + ", users " + users);
				// The score: the profit, 1 point a 10 users, a person, 100 satisfaction, 100 of assets, at least 1 each.
				Assert.Equal(50000 + Math.Max(users / 10, 1) + 1 + Math.Max(satisfaction / 100, 1) + Math.Max(h.Data.TotalProperty() / 100, 1), score);
				Assert.True(h.Shows("合计财产"));
				h.Key("ENTER");
				Until(h, 44);
				// Its bar names the player's own station, though the map select named the other maps.
				Assert.Equal(h.Data.GetCurrentStationName(), h.Data.save_.strs[main.AppData.SAVES_NAME]);
				Assert.True(h.Shows(h.Data.save_.strs[main.AppData.SAVES_NAME]));
				// First place: its bonus (56) pays the prizes of the rank the score reached, and the map's car comes with a get event.
				RankingData r = h.Data.GetRankingData(score);
				Assert.Equal(h.Data.rankingData_.Max(d => d.rankPoint_), r.rankPoint_);
				// The rival below it is a station by its name (the rank stands beside it).
				Assert.True(r.name_.EndsWith("站") && h.Shows(r.name_), r.name_);
				int coin = h.Data.sysSave_.ints[(int)SystemData.INT.Coin];
				long money = h.Data.GetMoney();
				// A talk waiting for the game screen shows beside the bonus.
				h.Data.ExecuteScript(new int[] { main.AppData.SCR_TALK, 0 });
				h.Key("SOFT_LEFT");
				Assert.True(OnStack(h, SubForm.TYPE_RANKING_BONUS) && OnStack(h, 0), "top " + Type(h));
				DecideUntil(h, SubForm.TYPE_RANKING_BONUS);
				h.Frames(60);
				h.Key("ENTER");
				Assert.Equal(coin + r.coin_, h.Data.sysSave_.ints[(int)SystemData.INT.Coin]);
				Assert.Equal(money + r.prize_, h.Data.GetMoney());
				Until(h, 3);
				Assert.True(h.Data.map_.GetMapData().rankingBonusGotten_);
				Assert.NotEqual(0, h.Data.carModels_[h.Data.map_.GetMapData().rankingBonusCar_].state_);
				// The rank reached opens the next map at the next hour (the ranking achievement event).
				DecideUntil(h, -1);
				Assert.False(h.Data.mapList_[1].IsOpen());
				h.NextHour();
				Until(h, 3);
				Assert.True(h.Shows(h.Data.mapList_[1].name_));
				Assert.True(h.Data.mapList_[1].IsOpen());
			}
		}

		[Fact]
		public void TheRankingIsLeftByATapOnItsBonusLabel()
		{
			using (Harness h = Game()) {
				Open(h, new SubForm(44));
				// Its only label is 奖励: 返回 would do nothing here.
				Assert.False(h.Shows("返回"));
				h.TapArea(surface.GameView.V_BUTTON | Canvas.KEYID_SOFT_LEFT);
				Back(h, h.Data.frmGame_);
			}
		}

		[Fact]
		public void StationProfitsOpenFromTheMonthlyReportOnceAnotherStationIsPlayed()
		{
			using (Harness h = Game()) {
				// Another station found (as a ranking achievement finds one) and moved to from the year end's map select.
				h.Data.mapList_[2].ChangeState(MapData.STATE_FINDED);
				h.Data.save_.ints[(int)SaveData.INT.Month] = 11;
				h.Data.save_.ints[(int)SaveData.INT.Time] = 24 * 60 * 60 - 60;
				Assert.True(h.RunUntil(() => OnStack(h, 21), 20000), "no map select");
				DecideUntil(h, 21);
				h.Key("LEFT");
				h.Key("ENTER");
				Until(h, 22);
				h.Key("ENTER");
				Assert.True(h.RunUntil(() => h.Data.map_.GetMapData().id_ == 2 && h.Top == h.Data.frmGame_), "not on the other station; top: " + h.Top);
				// Its month end: the monthly report shows the first station's profits; their button opens the list.
				h.Data.save_.ints[(int)SaveData.INT.Time] = 24 * 60 * 60 - 60;
				Assert.True(h.RunUntil(() => h.Shows("详细")), "no profits in the monthly report");
				h.TapArea(0x1e0001);
				Until(h, 57);
				Assert.True(h.Shows("其他站点销售"));
				Assert.True(h.Shows(h.Data.mapList_[0].name_));
				h.Key("SOFT_RIGHT");
				Back(h, h.Data.frmGame_);
			}
		}

		[Fact]
		public void HighscoreSavesAndOpensTheChatServicesRanking()
		{
			using (Harness h = Game()) {
				// November opens the highscore.
				h.PlayTo(11);
				// The best yearly score (as a year end sets it) is shown, and 決定 saves it.
				h.Data.SetHighScore(4321);
				lobi.LobiClient.LastRequest = string.Empty;
				Menu(h, 2, 4);
				Until(h, 49);
				Assert.True(h.Shows("4,321pt"));
				h.Key("ENTER");
				Assert.True(h.RunUntil(() => lobi.LobiClient.LastRequest.StartsWith("ranking"), 5000), "no ranking: " + lobi.LobiClient.LastRequest);
				Assert.True(h.RunUntil(() => h.Shows("保存完毕"), 5000), "no save");
				h.Data.SetHighScore(0);
				Assert.True(h.Data.LoadSystem());
				Assert.Equal(4321, h.Data.GetHighScore());
			}
		}

		[Fact]
		public void SeasonEventSelectComesAtNoonOfTheSeasonsFirstMonthAndItsTrainsBringTheRiders()
		{
			using (Harness h = Game()) {
				h.Data.save_.ints[(int)SaveData.INT.Month] = 5;
				h.Data.save_.ints[(int)SaveData.INT.Season] = 1;
				h.Data.save_.ints[(int)SaveData.INT.Time] = 12 * 60 * 60 - 30;
				Assert.True(h.RunUntil(() => OnStack(h, 58), 20000), "no season event select");
				DecideUntil(h, 58);
				SeasonEventData ev = h.Data.seasonEventData_.First(e => h.Data.GetSeason(e.month_ + 1) == h.Data.save_.ints[(int)SaveData.INT.Season]);
				Assert.True(h.Shows(ev.name_));
				// The first one chosen and held: its cost is paid and it runs in its month.
				ev.state_ = Math.Max(ev.state_, 1);
				h.Data.AddMoney(100000);
				h.Data.AddPoint(100000);
				h.Data.AddCoin(1000);
				long[] purse = Purse(h);
				h.Key("ENTER");
				// Its 決定 button, by touch.
				h.TapArea(surface.GameView.V_BUTTON | Canvas.KEYID_USER2);
				purse[ev.costType_] -= ev.cost_;
				Assert.Equal(purse, Purse(h));
				h.Data.save_.ints[(int)SaveData.INT.Month] = ev.month_;
				Assert.Same(ev, SeasonEventManager.GetInstance().GetCurrentEvent());
				// In its month a train that stops shows all its riders (the debug menu's two rows on), then the special guest.
				TimeAndSaveTests.SetRoute(h);
				h.Data.game_.seasonEventNumMax_ = true;
				h.Data.game_.seasonEventSpecialChara_ = true;
				Assert.True(h.RunUntil(() => { if (Type(h) == 3 || Type(h) == 0) h.Key("ENTER"); return Type(h) == 59; }, 30000), "no season event; top: " + h.Top + " " + Type(h));
				Assert.True(h.RunUntil(() => h.Shows(h.Data.characters_[ev.chara_].name_ + ev.charaNum_ + "人"), 5000));
				h.Frames(80);
				h.Key("ENTER");
				Assert.True(h.RunUntil(() => h.Shows(h.Data.characters_[ev.specialChara_].name_), 5000));
				h.Frames(80);
				h.Key("ENTER");
				Assert.True(h.RunUntil(() => Type(h) != 59, 5000));
				// Two chosen that the money pays each alone but not together: nothing is paid.
				SeasonEventData other = h.Data.seasonEventData_.First(e => e != ev && e.costType_ == ev.costType_);
				other.month_ = ev.month_;
				other.state_ = Math.Max(other.state_, 1);
				SeasonEventManager manager = SeasonEventManager.GetInstance();
				h.Data.save_.lngs[main.AppData.SAVEL_MONEY] = Math.Max(manager.GetCost(ev), manager.GetCost(other));
				purse = Purse(h);
				Open(h, new SubForm(58));
				Assert.True(h.Shows(ev.name_) && h.Shows(other.name_));
				h.Key("ENTER");
				h.TapArea(0x20001);
				h.Frames(2);
				h.Key("ENTER");
				h.TapArea(surface.GameView.V_BUTTON | Canvas.KEYID_USER2);
				Assert.Equal(purse, Purse(h));
			}
		}

		[Fact]
		public void SettingsChangeTheBgmVolumeAndKeepItInTheSystemSave()
		{
			string dir = Harness.TempDir();
			try {
				int volume, se;
				using (Harness h = Game(dir)) {
					Menu(h, 3, 4);
					Until(h, 4);
					// BGM one up by its arrow; SE (the next row) down by the left key held 11 frames: once
					// as it goes down, once more as the repeat interval (10 frames) passes.
					volume = h.Data.sysSave_.ints[3];
					se = h.Data.sysSave_.ints[4] - 2;
					h.TapArea(0x80000 | (volume + 1));
					Assert.Equal(volume + 1, h.Data.sysSave_.ints[3]);
					h.Key("DOWN");
					Canvas.GetInstance().KeyPressed(Canvas.KEYID_LEFT);
					h.Frames(11);
					Canvas.GetInstance().KeyReleased(Canvas.KEYID_LEFT);
					Assert.Equal(se, h.Data.sysSave_.ints[4]);
					h.Key("SOFT_RIGHT");
					Until(h, 2);
				}
				using (Harness h = new Harness(saveDir: dir)) {
					h.ToTitle();
					Assert.Equal(volume + 1, h.Data.sysSave_.ints[3]);
					Assert.Equal(se, h.Data.sysSave_.ints[4]);
				}
			} finally {
				Directory.Delete(dir, true);
			}
		}

		[Fact]
		public void ManualTurnsItsPages()
		{
			using (Harness h = Game()) {
				h.TapArea(0x190003);
				Until(h, 2);
				DragList(h, 60);
				h.TapArea(0xc0005);
				Until(h, 5);
				int n = h.Data.manuals_.Length;
				Assert.True(h.Shows("操作说明 1/" + n));
				h.Key("RIGHT");
				Assert.True(h.Shows("操作说明 2/" + n));
				h.Key("LEFT");
				h.Key("LEFT");
				Assert.True(h.Shows("操作说明 " + n + "/" + n));
				h.Key("ENTER");
				Until(h, 2);
			}
		}

		[Fact]
		public void NewsShowsItsTextThenClosesAndWaitClosesByItself()
		{
			using (Harness h = Game()) {
				Open(h, SubForm.MakeNews(0));
				Assert.True(h.Shows(h.Data.news_[0].title_));
				h.Key("ENTER");
				Assert.Equal(7, Type(h));
				h.Key("ENTER");
				Back(h, h.Data.frmGame_);
				Open(h, new SubForm(8));
				Assert.True(h.Shows("请稍候…"));
				Back(h, h.Data.frmGame_);
			}
		}

		// ---- messages

		[Fact]
		public void TalkShowsEachPageAndCloses()
		{
			using (Harness h = Game()) {
				// Two pages: the first press shows a page at once, the next turns it, the last closes.
				int id = Array.FindIndex(h.Data.talks_, t => t != null && t.text_.Contains("\t"));
				string[] pages = h.Data.talks_[id].text_.Split('\t');
				Open(h, SubForm.MakeTalkForm(id, string.Empty));
				h.Key("ENTER");
				Assert.True(h.Shows(pages[0].Substring(0, 4)));
				h.Key("ENTER");
				h.Key("ENTER");
				Assert.True(h.Shows(pages[1].Substring(0, 4)));
				for (int i = 1; i < pages.Length; i++) {
					h.Key("ENTER");
					h.Key("ENTER");
				}
				Back(h, h.Data.frmGame_);
			}
		}

		[Fact]
		public void ExitDialogNoKeepsTheGameYesClosesIt()
		{
			using (Harness h = Game()) {
				h.TapArea(0x190003);
				Until(h, 2);
				DragList(h, 60);
				h.TapArea(0xc0007);
				Until(h, 1);
				Assert.True(h.Shows("结束游戏"));
				h.Key("ENTER");
				Until(h, 2);
				h.Key("ENTER");
				Until(h, 1);
				h.Key("RIGHT");
				h.Key("ENTER");
				Assert.True(h.RunUntil(() => h.Top == null, 5000), "the game did not close; top: " + h.Top);
			}
		}

		[Fact]
		public void ATapChoosesADialogButtonOrAListRowAndATapOnTheChosenOneDecidesIt()
		{
			using (Harness h = Game()) {
				SubForm dialog = SubForm.MakeDialog("结束游戏", "否\t是", 0, "信息");
				Open(h, dialog);
				h.TapArea(0x20001);
				h.Frames(2);
				Assert.Equal(1, Type(h));
				h.TapArea(0x20001);
				Back(h, h.Data.frmGame_);
				Assert.Equal(1, dialog.GetResult());
				// The route select's rows: the first row chosen by a tap, then decided by a second.
				Open(h, SubForm.CreateRouteSelect(h.Data.map_.platforms_.ElementAt(0)));
				h.TapArea(0x20001);
				h.TapArea(0x20000);
				h.Frames(2);
				Assert.Equal(SubForm.TYPE_ROUTE_SELECT, Type(h));
				h.TapArea(0x20000);
				Until(h, 1);
				Assert.True(h.Shows(MyFormBase.LT("<0>确认这样设定吗？", h.Data.routeData_[0].name_)));
			}
		}

		[Fact]
		public void TheDebugMenusDecideButtonRunsTheChosenRow()
		{
			kairo.common.cfg.Config.DEBUG_CMD = true;
			try {
				using (Harness h = Game()) {
					h.Key("0");
					Assert.True(h.RunUntil(() => h.Top is DebugForm, 3000), "no debug menu; top: " + h.Top);
					Assert.False(h.Data.mapList_.All(m => m.IsOpen()));
					// UP on the first row goes to the last, DOWN back; the row "全发现 地图" by UP and DOWN, then 決定.
					h.Key("UP");
					Assert.True(h.Shows("人捕捉"));
					h.Key("DOWN");
					h.TapArea(0x20009);
					h.Frames(2);
					h.Key("UP");
					h.Key("DOWN");
					h.TapArea(Canvas.KEY_ENTER);
					h.Frames(2);
					Assert.True(h.Data.mapList_.All(m => m.IsOpen()));
				}
			} finally {
				kairo.common.cfg.Config.DEBUG_CMD = false;
			}
		}

		[Fact]
		public void EventScreenShowsEachKindAndAGetEventGivesItsReward()
		{
			using (Harness h = Game()) {
				// The kinds that no other test meets in play, each with what it shows: a normal event
				// and a new customer their texts, a research complete its find on the second page.
				Character c = h.Data.characters_[1];
				string[][] shows = { new[] { c.name_ }, new[] { c.name_ + "开始光临本站了！" }, new[] { "新的设备「拉面屋」发现!" } };
				int[] kinds = { 0, 2, 17 };
				for (int k = 0; k < kinds.Length; k++) {
					Open(h, SubForm.MakeEvent(kinds[k], c.name_, new int[] { kinds[k] == 17 ? 0 : c.id_, 0, 0 }));
					if (kinds[k] == 17) {
						h.Frames(45);
						h.Key("ENTER");
					}
					foreach (string text in shows[k]) {
						Assert.True(h.RunUntil(() => h.Shows(text), 3000), "kind " + kinds[k] + ": no " + text);
					}
					DecideUntil(h, -1);
				}
				// A building that levels up shows its new level.
				ChipModel chip = h.Data.chipModels_.First(m => m != null && m.levelTermChara_ >= 0);
				int level = chip.level_;
				chip.LevelUp();
				Assert.Equal(level + 1, chip.level_);
				Assert.True(h.RunUntil(() => h.Shows(MyFormBase.LT("<0>为LV<1>！", chip.name_ + "\t" + chip.level_)), 3000), "no level up");
				DecideUntil(h, -1);
				int coin = h.Data.sysSave_.ints[(int)SystemData.INT.Coin];
				Open(h, SubForm.MakeGetEvent(EventData.EVENT_TYPE_GET_COIN, -1, 5));
				h.Frames(50);
				h.Key("ENTER");
				Back(h, h.Data.frmGame_);
				Assert.Equal(coin + 5, h.Data.sysSave_.ints[(int)SystemData.INT.Coin]);
			}
		}

		[Fact]
		public void PlayBringsACustomersPresentARemovalRequestAndItsMove()
		{
			using (Harness h = Game()) {
				// A customer reaching level 5 (as its exits do): its present event (3), the item, then its level-up bar.
				Character c = h.Data.characters_[1];
				int stock = h.Data.itemData_[0].GetStock();
				for (int i = 0; i < 4; i++) {
					c.LevelUp(true, true);
				}
				Until(h, 3);
				Assert.True(h.RunUntil(() => h.Shows("收到了" + c.name_ + "送来的礼物。"), 2000), "no present");
				DecideUntil(h, -1);
				Assert.True(h.Data.itemData_[0].GetStock() > stock);
				Assert.True(h.RunUntil(() => h.Shows(c.name_ + " Lv5"), 2000), "no level-up bar");
				// Five facilities: at the next hour a shop asks to leave (4); "決定" pays its fee.
				for (int x = 4; x < 14; x += 2) {
					h.Data.map_.Build(26, 1, x, 12, false, 2, true, true);
				}
				h.NextHour();
				for (int i = 0; i < 10 && !h.Shows("放弃委托"); i++) {
					h.Frames(45);
					h.Key("ENTER");
				}
				Assert.True(h.Shows("放弃委托"));
				long money = h.Data.GetMoney();
				h.Key("ENTER");
				Back(h, h.Data.frmGame_);
				Assert.Equal(money - 100, h.Data.GetMoney());
				// Level 50, its cap raised as the unlocks do: it moves in (16) and wears the resident icon in the customer list.
				for (int i = 0; i < 4; i++) {
					c.UnlockLevel();
				}
				c.level_ = 49;
				c.LevelUp(true, true);
				Until(h, 3);
				Assert.True(h.RunUntil(() => h.Shows("您好"), 2000), "no greeting");
				// The greeting's bubble goes before the move is told.
				Assert.True(h.RunUntil(() => !h.Shows("您好"), 2000), "greeting stays");
				Assert.False(h.Shows("移居了!"));
				Assert.True(h.RunUntil(() => h.Shows(c.name_ + "搬到站前住下了。"), 2000), "no move");
				DecideUntil(h, -1);
				Assert.Equal(1, h.Data.CountResidents());
				Menu(h, 3, 0);
				Until(h, 20);
				for (int i = 0; i < 8 && !h.Shows(c.name_); i++) {
					h.Key("RIGHT");
				}
				lock (UnityEngine.DisplayList.Items) {
					Assert.Contains(UnityEngine.DisplayList.Items, item => item.Kind == "image" && item.Text != null && item.Text.StartsWith("seb 114 "));
				}
			}
		}

		[Fact]
		public void AFoundCarOrFacilityShowsItsEventNewThenAdded()
		{
			using (Harness h = Game()) {
				CarModel car = h.Data.carModels_.First(c => c.state_ == 0);
				ChipModel chip = h.Data.chipModels_.First(c => c != null && c.state_ == 0);
				// Scripts 28 and 29 (as events and research mails give them), twice each.
				foreach (int[] scr in new[] { new int[] { main.AppData.SCR_CAR, car.id_ }, new int[] { main.AppData.SCR_CHIP, chip.id_ } }) {
					foreach (string mark in new[] { "新发现", "追加!" }) {
						h.Data.ExecuteScript(scr);
						string name = scr[0] == main.AppData.SCR_CAR ? car.name_ : chip.name_;
						Assert.True(h.RunUntil(() => Type(h) == 3 && h.Shows(name) && h.Shows(mark), 3000), string.Join("|", h.Texts()));
						h.Frames(45);
						h.Key("ENTER");
						Back(h, h.Data.frmGame_);
					}
				}
			}
		}

		// ---- purchases

		[Fact]
		public void HighspeedModeStaysUnpaidUnlessTheStoreGrantsIt()
		{
			using (Harness h = Game()) {
				string product = MyBilling.GetInstance().GetItem(MyBilling.ITEM_HIGHSPEED_MODE).productId_;
				// The main menu's locked high speed button offers it: rented for 20 coins, 19 pay nothing.
				h.Data.sysSave_.ints[(int)SystemData.INT.Coin] = 19;
				h.TapArea(0x190000);
				Until(h, 2);
				h.TapArea(0x190005);
				Until(h, 1);
				h.Key("ENTER");
				Assert.True(h.RunUntil(() => h.Shows("重启游戏的话"), 3000), "no rental; top: " + h.Top);
				h.Key("ENTER");
				Until(h, 2);
				Assert.False(h.Data.IsHighspeedModeOpen());
				Assert.Equal(19, h.Data.sysSave_.ints[(int)SystemData.INT.Coin]);
				h.Key("SOFT_RIGHT");
				Back(h, h.Data.frmGame_);
				for (int pass = 0; pass < 2; pass++) {
					if (pass == 1) {
						BillingStore.Grant(product);
					}
					// The main menu's locked high speed button offers it: cash purchase.
					h.TapArea(0x190000);
					Until(h, 2);
					h.TapArea(0x190005);
					Until(h, 1);
					h.Key("RIGHT");
					h.Key("ENTER");
					Assert.True(h.RunUntil(() => h.Top is BillingForm, 3000), "no purchase; top: " + h.Top);
					h.Frames(2);
					h.Key("ENTER");
					Assert.True(h.Shows(pass == 0 ? "购买没有完成。" : "购买完成了。"));
					Assert.Equal(pass == 1, h.Data.IsHighspeedModeOpen());
					h.Key("ENTER");
					Until(h, 2);
					h.Key("SOFT_RIGHT");
					Back(h, h.Data.frmGame_);
				}
				// Bought, the mode is on: the game runs three updates a frame; the button switches it.
				Assert.Equal(1, h.Data.sysSave_.ints[23]);
				int t0 = h.Data.save_.ints[(int)SaveData.INT.Time];
				h.Frames(1);
				Assert.Equal(3 * h.Data.GetAddTime(), h.Data.save_.ints[(int)SaveData.INT.Time] - t0);
				h.TapArea(0x190000);
				Until(h, 2);
				h.TapArea(0x190005);
				Assert.Equal(0, h.Data.sysSave_.ints[23]);
			}
		}

		[Fact]
		public void APaidCoinPackGivesItsCoins()
		{
			using (Harness h = Game()) {
				// The coin shop pushes this purchase for a coin pack (currency 2).
				ItemData pack = h.Data.itemData_.First(i => i != null && i.currency_ == 2);
				BillingItem item = MyBilling.GetInstance().GetItem("item_" + pack.GetPrice() + "_case0");
				int coin = h.Data.sysSave_.ints[(int)SystemData.INT.Coin];
				BillingStore.Grant(item.productId_);
				Open(h, new BillingForm(3) { item_ = item });
				h.Key("ENTER");
				Assert.Equal(coin + pack.num_, h.Data.sysSave_.ints[(int)SystemData.INT.Coin]);
			}
		}

		// ---- stand-ins

		[Fact]
		public void ChatOtherAppsAndTheSiteGoToTheirStandIns()
		{
			using (Harness h = Game()) {
				// October opens the chat and the other apps.
				h.PlayTo(10);
				lobi.LobiClient.LastRequest = string.Empty;
				Menu(h, 2, 3);
				Assert.True(h.RunUntil(() => lobi.LobiClient.LastRequest.StartsWith("chat "), 5000), "no chat: " + lobi.LobiClient.LastRequest);
				Until(h, 2);
				h.TapArea(0xc0002);
				Assert.True(h.RunUntil(() => h.Top is system.install.InstallForm, 5000), "no install form; top: " + h.Top);
				h.Key("SOFT_RIGHT");
				Until(h, 2);
				h.TapArea(0x20003);
				device.Device.openedUrls.Clear();
				h.Key("SOFT_LEFT");
				Assert.Contains(kairo.common.cfg.Config.URL_SITE, device.Device.openedUrls);
			}
		}

		[Fact]
		public void BackgroundLoadRaisesTheBackgroundLevel()
		{
			using (Harness h = Game()) {
				// The people for town level 3 at the month end: the level up loads the next background (63) under its screen (42).
				int level = h.Data.map_.backgroundLevel_;
				h.Data.save_.ints[(int)SaveData.INT.TownLv] = 2;
				h.Data.save_.ints[(int)SaveData.INT.Population] = h.Data.popEventData_[1].population_[h.Data.map_.dataId_];
				h.Data.save_.ints[(int)SaveData.INT.Time] = 24 * 60 * 60 - 30;
				Assert.True(h.RunUntil(() => OnStack(h, 63), 20000), "no background load");
				h.Frames(1);
				Assert.True(h.Shows("正在读取中…"));
				DecideUntil(h, -1);
				Assert.Equal(level + 1, h.Data.map_.backgroundLevel_);
				Assert.Equal(3, h.Data.save_.ints[(int)SaveData.INT.TownLv]);
			}
		}

		[Fact]
		public void DebugMenuRunsEachEntry()
		{
			kairo.common.cfg.Config.DEBUG_CMD = true;
			try {
				using (Harness h = Game()) {
					// The 68 rows of DebugForm.GetText, each opened afresh by a tap on it, its index moved by
					// RIGHT (money up, dialog types 3 and 6, event message 6 with chip 126, the map select
					// menu with its third choices, the mails 0 to 3); rows 61 and 62 run the new building and new train events,
					// and row 61 at a null entry (15) runs nothing.
					int[] formOf = { 17, 21, 26, 58, 30, 56, 44, 1, 45, 3, 46, 0, 47, 7, 48, 5, 49, 22, 50, 23, 51, 24, 53, 33, 55, 42, 57, 43, 58, 44, 59, 1 };
					for (int e = 0; e < 68; e++) {
						foreach (int right in e == 10 ? new[] { 1 } : e == 44 ? new[] { 3, 6 } : e == 45 ? new[] { 6 } : e == 49 ? new[] { 2 } : e == 52 ? new[] { 0, 1, 2, 3 } : e == 61 ? new[] { 0, 15 } : new[] { 0 }) {
							for (int i = 0; i < 10 && h.Top != h.Data.frmGame_ && h.Top != null; i++) {
								FormManager.GetInstance().Pop();
								h.Frames(3);
							}
							Assert.True(h.Top == h.Data.frmGame_, "before entry " + e + " no game screen; top: " + h.Top);
							h.Key("0");
							Assert.True(h.RunUntil(() => h.Top is DebugForm, 3000), "no debug menu; top: " + h.Top);
							DebugForm debug = (DebugForm)h.Top;
							debug.SetTouchValue(Canvas.KEY_UP, e);
							long money = h.Data.GetMoney();
							for (int i = 0; i < right; i++) {
								h.Key("RIGHT");
							}
							h.Key("ENTER");
							h.Frames(6);
							int form = Array.IndexOf(formOf, e);
							if (form >= 0 && form % 2 == 0) {
								Assert.True(Type(h) == formOf[form + 1], "entry " + e + " opened " + h.Top + " " + Type(h));
							}
							if (e == 6) {
								Assert.Equal((int)ChipModel.State.Exist, h.Data.chipModels_[126].state_);
							} else if (e == 10) {
								Assert.Equal(money + 10000, h.Data.GetMoney());
							} else if (e == 16) {
								Assert.True(h.Data.IsMenuOpen(21));
							} else if (e == 42) {
								Assert.True(h.Shows(h.Data.characters_[0].name_));
								h.Key("SOFT_RIGHT");
							} else if (e == 45) {
								Assert.True(h.Shows("咖啡店"));
							} else if (e == 49) {
								// 继续 of the map being played: the game screen alone, on map 0.
								h.Key("RIGHT");
								h.Key("ENTER");
								Assert.True(h.RunUntil(() => !OnStack(h, 22) && !OnStack(h, 50), 8000), "no map load; top: " + h.Top);
								Assert.Equal(0, h.Data.map_.GetMapData().id_);
								Assert.True(FormManager.GetInstance().GetForm(0) == h.Data.frmGame_ && !OnStack(h, debug));
							} else if (e == 52) {
								// The research mail opens from the mail box, and its first button runs.
								Assert.Same(h.Data.mailData_[right], MailManager.GetMail(0).mailData_);
								h.TapArea(0x190004);
								Assert.True(h.RunUntil(() => Type(h) == SubForm.TYPE_MAIL_BOX, 2000), "entry 52: no mail box; top: " + h.Top);
								h.Frames(1);
								h.TapArea(0x20000);
								Assert.Equal(SubForm.TYPE_MAIL, Type(h));
								h.Frames(2);
								h.TapArea(0x20000);
								h.Frames(2);
							} else if (e == 53) {
								Assert.True(h.Shows(h.Data.characters_[4].name_));
							} else if (e == 61 && right > 0) {
								Assert.Null(h.Data.chipModels_[right]);
								Assert.True(h.Top is DebugForm);
							} else if (e == 61 || e == 62) {
								// Its event, once the menu is closed.
								string name = e == 61 ? h.Data.chipModels_[0].name_ : h.Data.carModels_[0].name_;
								FormManager.GetInstance().Pop();
								Assert.True(h.RunUntil(() => Type(h) == 3 && h.Shows(name), 3000), "entry " + e + ": no event; top: " + h.Top);
							}
						}
					}
				}
			} finally {
				kairo.common.cfg.Config.DEBUG_CMD = false;
			}
		}
	}
}