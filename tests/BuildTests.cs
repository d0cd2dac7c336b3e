using System;
using System.Linq;
using form;
using game;
using kairo.unity.ui;
using Xunit;

namespace tests
{
	/// <summary>Jobs 6-9: build, expand, facility info and rent, fever, missions and popups; then the rules under them.</summary>
	[Collection("game")]
	public class BuildTests
	{
		/// <summary>Holds the arrow keys until the game's cursor stands over cell (xi, yi) of floor f.</summary>
		private static void CursorTo(Harness h, int f, int xi, int yi)
		{
			int[] c = h.Data.GetCellCenter(xi, yi);
			int tx = c[0], ty = c[1] - 12 - Map.GetFloorHeight(f);
			foreach (bool xAxis in new[] { true, false }) {
				for (int n = 0; n < 400; n++) {
					int d = xAxis ? tx - h.Data.save_.ints[1] : ty - h.Data.save_.ints[2];
					if (Math.Abs(d) <= 6) {
						break;
					}
					int key = Canvas.GetKeyId(xAxis ? (d > 0 ? "RIGHT" : "LEFT") : (d > 0 ? "DOWN" : "UP"));
					Canvas.GetInstance().KeyPressed(key);
					h.Frames(1);
					Canvas.GetInstance().KeyReleased(key);
				}
			}
			h.Frames(1);
		}

		private static GameForm Game(Harness h)
		{
			return h.Data.frmGame_;
		}

		/// <summary>A new game on the game screen (the opening event closed).</summary>
		private static void NewGame(Harness h)
		{
			h.ToNewGame();
			h.Tap(120, 160);
			Assert.True(h.RunUntil(() => h.Top == Game(h)), "no game screen; top: " + h.Top);
		}

		/// <summary>Taps the talks and events away until the game screen is on top again.</summary>
		private static void CloseTalks(Harness h)
		{
			for (int i = 0; i < 40 && h.Top != Game(h); i++) {
				if (i % 2 == 0) {
					h.Tap(120, 160);
				} else {
					h.Key("ENTER");
				}
				h.Frames(3);
			}
			Assert.True(h.Top == Game(h), "still on top: " + (h.Top is SubForm ? ((SubForm)h.Top).type_ + " " + string.Join("|", h.Texts()) : "" + h.Top));
		}

		private static Building BuildingAt(Harness h, int xi, int yi)
		{
			MapChip mc = h.Data.map_.GetMapChipAt(1, xi, yi);
			return mc.building_;
		}

		[Fact]
		public void AFacilityIsBuiltFromTheBuildMenuMovedAndTakenDown()
		{
			using (Harness h = new Harness()) {
				NewGame(h);
				long money = h.Data.save_.lngs[main.AppData.SAVEL_MONEY];
				data.ChipModel kiosk = h.Data.chipModels_[20];
				// The tutorial waits for a look around (a drag, a pinch or the arrow keys), then asks for a kiosk until one is built.
				h.Frames(5);
				Assert.True(h.Shows("先看看周围吧。"));
				h.Key("RIGHT");
				Assert.True(h.Shows("打开菜单，建造一个报刊亭吧。"));
				// Menu, its first entry (build), the shop tab, the kiosk.
				h.Key("SOFT_RIGHT");
				h.Key("ENTER");
				Assert.Equal(12, ((SubForm)h.Top).type_);
				h.TapArea(0x20001);
				Assert.True(h.Shows("报刊亭"));
				h.TapArea(0xc0000);
				Assert.Equal(GameForm.STATE_BUILD, Game(h).state_);
				Assert.True(h.Shows(kiosk.explain_));
				// Not on the wall; on the concourse floor.
				CursorTo(h, 1, 1, 2);
				h.Key("ENTER");
				Assert.True(h.Shows("无法建在那里"));
				Assert.Null(BuildingAt(h, 1, 2));
				CursorTo(h, 1, 8, 12);
				h.Key("ENTER");
				Building b = BuildingAt(h, 8, 12);
				Assert.Equal(20, b.model_.id_);
				Assert.True(b.IsConstructing());
				Assert.Equal(money - kiosk.GetPrice(), h.Data.save_.lngs[main.AppData.SAVEL_MONEY]);
				// Out of build mode, the talk closed: the construction runs until the kiosk opens.
				h.Key("SOFT_LEFT");
				CloseTalks(h);
				Assert.Equal(GameForm.STATE_MAIN, Game(h).state_);
				Assert.True(h.RunUntil(() => !b.IsConstructing(), 10000), "still under construction");
				Assert.True(h.Data.map_.facilities_.Contains(b));
				// Then it waits for the floor button.
				h.Frames(5);
				Assert.True(h.Shows("用楼层按钮切换显示的楼层。"));
				h.TapArea(0x170001);
				Assert.True(h.Shows("让客人乘车吧。"));
				// Tapped, it shows its panel; its move key (replace mode) takes it to the next cell.
				CursorTo(h, 1, 8, 12);
				h.Key("ENTER");
				Assert.True(h.Shows("报刊亭"));
				h.Key("USER1");
				Assert.Equal(GameForm.STATE_REPLACE, Game(h).state_);
				CursorTo(h, 1, 10, 12);
				h.Key("ENTER");
				Assert.Equal(GameForm.STATE_MAIN, Game(h).state_);
				Assert.Null(BuildingAt(h, 8, 12));
				Building moved = BuildingAt(h, 10, 12);
				Assert.Equal(20, moved.model_.id_);
				Assert.False(moved.IsConstructing());
				Assert.Equal(money - kiosk.GetPrice(), h.Data.save_.lngs[main.AppData.SAVEL_MONEY]);
				// Destruct mode from the build menu's first tab takes it down.
				CloseTalks(h);
				h.Key("SOFT_RIGHT");
				h.Key("ENTER");
				h.TapArea(0x20000);
				Assert.True(h.Shows("拆除"));
				h.TapArea(0xc0000);
				Assert.Equal(GameForm.STATE_DESTRUCT, Game(h).state_);
				CursorTo(h, 1, 10, 12);
				h.Key("ENTER");
				Assert.Null(BuildingAt(h, 10, 12));
				Assert.False(h.Data.map_.facilities_.Contains(moved));
			}
		}

		[Fact]
		public void APlatformIsExpandedAndAnotherAddedFromTheMenu()
		{
			using (Harness h = new Harness()) {
				NewGame(h);
				Map map = h.Data.map_;
				Platform first = map.platforms_.ElementAt(0);
				int width = first.width_;
				// Three facilities in July: the next hour opens the expansion.
				map.Build(20, 1, 8, 12, false, 2, true, true);
				map.Build(26, 1, 6, 12, false, 2, true, true);
				map.Build(26, 1, 10, 12, false, 2, true, true);
				h.Data.save_.ints[(int)data.SaveData.INT.Month] = 6;
				h.NextHour();
				CloseTalks(h);
				Assert.True(h.Data.IsMenuOpen(5));
				Assert.False(h.Data.IsMenuOpen(6));
				Assert.Equal(2, map.GetExpandableAreaNum());
				// Expand (14 is the menu's second entry): the strip right of the platform.
				h.Key("SOFT_RIGHT");
				h.TapArea(0xc0001);
				Assert.Equal(GameForm.STATE_EXPAND, Game(h).state_);
				long money = h.Data.save_.lngs[main.AppData.SAVEL_MONEY] - map.GetExpandCost();
				CursorTo(h, 1, 14, 8);
				h.Key("ENTER");
				Assert.True(h.Shows("站点延长推广工作"));
				h.Key("ENTER");
				h.Frames(3);
				Assert.Equal(money, h.Data.save_.lngs[main.AppData.SAVEL_MONEY]);
				Assert.Equal(1, map.constructAreas_.Size());
				// Its gauge's button ends the work for 10 coins.
				CloseTalks(h);
				h.Data.AddCoin(10);
				h.TapArea(0x1001d);
				Assert.True(h.Shows("要结束工程吗?"));
				h.Key("ENTER");
				h.Frames(3);
				Assert.Equal(0, map.constructAreas_.Size());
				Assert.Equal(width + 1, first.width_);
				Assert.Equal(ModelType.PLATFORM, map.GetMapChipAt(1, 14, 8).GetModelType());
				// Expanded once, the next hour opens adding an area (the third entry): the youngest band,
				// a platform on it (14, then platform mode).
				CloseTalks(h);
				h.NextHour();
				CloseTalks(h);
				Assert.True(h.Data.IsMenuOpen(6));
				Area band = map.GetYoungestAddableArea();
				h.Key("SOFT_RIGHT");
				h.TapArea(0xc0002);
				CloseTalks(h);
				Assert.Equal(GameForm.STATE_EXPAND, Game(h).state_);
				CursorTo(h, band.floor_, band.rect_.x - 1, band.rect_.y - 1);
				h.Key("ENTER");
				Assert.Equal(14, ((SubForm)h.Top).type_);
				h.Key("ENTER");
				Assert.Equal(GameForm.STATE_PLATFORM, Game(h).state_);
				h.Key("ENTER");
				Assert.True(h.Shows("家具追加费用"));
				int platforms = map.platforms_.Size();
				h.Key("ENTER");
				h.Frames(3);
				Assert.Equal(1, map.constructAreas_.Size());
				ConstructArea c = map.constructAreas_.ElementAt(0);
				Assert.Equal(band.id_, c.areaId_);
				CloseTalks(h);
				h.Data.AddCoin(10);
				h.TapArea(0x1001d);
				h.Key("ENTER");
				h.Frames(3);
				Assert.Equal(platforms + 1, map.platforms_.Size());
			}
		}

		[Fact]
		public void AFacilityShowsItsInfoPaysItsRentAndAWantedShopTakesATrader()
		{
			using (Harness h = new Harness()) {
				NewGame(h);
				Map map = h.Data.map_;
				int season = (int)data.SaveData.INT.Season;
				// Nothing to collect: no money, and the popup says so.
				long money = h.Data.save_.lngs[main.AppData.SAVEL_MONEY];
				h.Data.CollectRent();
				Assert.Equal(money, h.Data.save_.lngs[main.AppData.SAVEL_MONEY]);
				Assert.True(h.RunUntil(() => h.Shows("今日的租金无法回收"), 2000), "no popup");
				// An open kiosk (moved there: no construction) and a wanted convenience store.
				Building kiosk = map.Build(20, 1, 8, 12, false, 2, true, true);
				Building store = map.Build(21, 1, 12, 12, false, 2, false, true);
				Assert.True(store.IsWanted());
				// Tapped, the panel; its info key opens the facility info (18).
				CursorTo(h, 1, 8, 12);
				h.Key("ENTER");
				h.Key("USER2");
				Assert.Equal(18, ((SubForm)h.Top).type_);
				h.Frames(1);
				Assert.True(h.Shows("报刊亭"));
				h.Key("SOFT_RIGHT");
				CloseTalks(h);
				// 23:00 collects the rent, with spring's rent bonus (120%).
				int rent = kiosk.GetRent();
				Assert.True(rent > 0);
				money = h.Data.save_.lngs[main.AppData.SAVEL_MONEY];
				h.Data.save_.ints[(int)data.SaveData.INT.Time] = 23 * 3600 - 30;
				Assert.True(h.RunUntil(() => h.Data.save_.lngs[main.AppData.SAVEL_MONEY] != money, 5000), "no rent");
				Assert.Equal(money + rent + rent * 20 / 100, h.Data.save_.lngs[main.AppData.SAVEL_MONEY]);
				CloseTalks(h);
				Assert.True(h.RunUntil(() => h.Shows("回收了"), 3000), "no rent popup");
				// Summer has no rent bonus; the rent is booked in its own row of the balance.
				BalanceRecordManager b = BalanceRecordManager.GetInstance();
				long booked = b.GetIncome(BalanceRecordPeriod.Daily, BalanceRecordType.Rent);
				money = h.Data.save_.lngs[main.AppData.SAVEL_MONEY];
				h.Data.save_.ints[season] = 1;
				h.Data.CollectRent();
				Assert.Equal(money + rent, h.Data.save_.lngs[main.AppData.SAVEL_MONEY]);
				Assert.Equal(booked + rent, b.GetIncome(BalanceRecordPeriod.Daily, BalanceRecordType.Rent));
				// Over the limit of spring's bonus, none.
				h.Data.SearchSeasonBonus(0, 0).effectLimit_ = rent - 1;
				money = h.Data.save_.lngs[main.AppData.SAVEL_MONEY];
				h.Data.save_.ints[season] = 0;
				h.Data.CollectRent();
				Assert.Equal(money + rent, h.Data.save_.lngs[main.AppData.SAVEL_MONEY]);
				// A trader that applied is chosen from the store (51), which waited for one: its construction starts.
				Assert.False(store.IsConstructing());
				store.appliedTraders_.Add(0);
				CloseTalks(h);
				CursorTo(h, 1, 12, 12);
				h.Key("ENTER");
				Assert.Equal(SubForm.TYPE_TRADER_SELECT, ((SubForm)h.Top).type_);
				CloseTalks51(h);
				h.Key("ENTER");
				Assert.Equal(0, store.trader_.id_);
				Assert.False(store.IsWanted());
				Assert.True(store.IsConstructing());
				// Open, its fare widens the station's fare range: the fare-up bar.
				CloseTalks(h);
				Assert.True(h.RunUntil(() => !store.IsConstructing(), 10000), "still under construction");
				Assert.True(h.RunUntil(() => h.Shows("运费范围扩大了1站！(1站)"), 3000), "no fare-up bar");
			}
		}

		[Fact]
		public void TwoKiosksInJuneFindTheConvenienceStore()
		{
			using (Harness h = new Harness()) {
				NewGame(h);
				// Two kiosks built (counted as the build mode counts them) in June: the next hour finds the store.
				h.Data.map_.Build(20, 1, 8, 12, false, 2, true, true);
				h.Data.map_.Build(20, 1, 6, 12, false, 2, true, true);
				h.Data.chipModels_[20].AddBuildNum(2);
				Assert.Equal(0, h.Data.chipModels_[21].state_);
				h.Data.save_.ints[(int)data.SaveData.INT.Month] = 5;
				h.NextHour();
				Assert.Equal(1, h.Data.chipModels_[21].state_);
			}
		}

		[Fact]
		public void TheAddFloorMailOpensTheSecondFloor()
		{
			using (Harness h = new Harness()) {
				NewGame(h);
				Map map = h.Data.map_;
				int second = map.GetGroundFloorIndex() + 1;
				// Three facilities in August: the next hour brings the add-floor mail.
				map.Build(20, 1, 8, 12, false, 2, true, true);
				map.Build(26, 1, 6, 12, false, 2, true, true);
				map.Build(26, 1, 10, 12, false, 2, true, true);
				h.PlayTo(8);
				Assert.Equal(1, MailManager.GetAllMailsNum());
				// Its "楼层增加" opens the add floor (15): the second floor, a platform on it, paid.
				h.TapArea(0x190004);
				h.TapArea(0x20000);
				h.TapArea(0x20001);
				h.Key("ENTER");
				Assert.Equal(15, ((SubForm)h.Top).type_);
				Assert.Equal(1, map.GetFloorState(second));
				// A floor that can be added is chosen at first.
				Assert.Equal(1, map.GetFloorState(map.GetFloorsMaxNum() - 1 - ((SubForm)h.Top).select_));
				h.TapArea(0x20001);
				h.Key("ENTER");
				h.Key("ENTER");
				h.Frames(3);
				Assert.Equal(14, ((SubForm)h.Top).type_);
				h.Key("ENTER");
				h.Frames(3);
				Assert.Equal(GameForm.STATE_PLATFORM, Game(h).state_);
				h.Key("ENTER");
				h.Frames(3);
				// The dialog asks for the floor's cost with the platform's, as it is paid.
				Assert.True(h.Shows("费用 " + main.AppData.Comma(map.GetAddAreaCost() + map.GetAddFloorCost()) + "万"));
				h.Key("ENTER");
				h.Frames(3);
				// The floor opens, the mail goes, and the camera shows the new floor with its talk.
				Assert.Equal(2, map.GetFloorState(second));
				Assert.Equal(0, MailManager.GetAllMailsNum());
				for (int i = 0; i < 20 && !h.Shows("新的楼层完成了！"); i++) {
					h.Tap(120, 160);
					h.Frames(20);
				}
				Assert.True(h.Shows("新的楼层完成了！"));
			}
		}

		/// <summary>Taps away the talk that the trader select opens with.</summary>
		private static void CloseTalks51(Harness h)
		{
			for (int i = 0; i < 10 && !(h.Top is SubForm && ((SubForm)h.Top).type_ == SubForm.TYPE_TRADER_SELECT); i++) {
				h.Tap(120, 160);
				h.Frames(3);
			}
		}

		[Fact]
		public void FeverMissionAndPopupsOnTheGameScreen()
		{
			using (Harness h = new Harness()) {
				NewGame(h);
				main.AppData d = h.Data;
				int time = (int)data.SaveData.INT.Time;
				// A full gauge gives the fever button only in a rush hour; tapped, the fever runs.
				d.game_.AddFeverGauge(game.Game.FEVER_GAUGE_MAX);
				d.save_.ints[time] = 12 * 3600;
				h.Frames(2);
				Assert.DoesNotContain(h.Areas(), a => a.value == 0x1D0000);
				d.save_.ints[time] = 7 * 3600 + 1800;
				h.Frames(2);
				h.TapArea(0x1D0000);
				Assert.True(d.game_.IsFever());
				h.Frames(1);
				Assert.True(h.Shows("FEVER!"));
				// A present over a facility, picked up by a tap on it: the item in stock, its name rising.
				Building kiosk = d.map_.Build(20, 1, 8, 12, false, 2, true, true);
				kiosk.present_ = 0;
				int stock = d.itemData_[0].GetStock();
				CursorTo(h, 1, 8, 12);
				h.TapArea(0x1C0000);
				Assert.Equal(stock + 1, d.itemData_[0].GetStock());
				CloseTalks(h);
				Assert.True(h.RunUntil(() => h.Shows(d.itemData_[0].name_), 2000), "no present popup");
				// A customer's level up shows its bar.
				data.Character c = d.characters_[0];
				d.AddCustomerLevelUpPopup(c);
				h.Frames(2);
				Assert.True(h.Shows(c.name_ + " Lv"));
				// The mission (its menu open from August on): started by the mission box's button, its frame shows.
				d.save_.ints[(int)data.SaveData.INT.Month] = 7;
				h.NextHour();
				CloseTalks(h);
				Assert.True(d.IsMenuOpen(24));
				h.TapArea(0x190002);
				h.Frames(2);
				h.TapArea(surface.GameView.V_BUTTON | Canvas.KEYID_USER1);
				Assert.True(MissionManager.GetInstance().IsChallenging());
				h.Key("SOFT_RIGHT");
				CloseTalks(h);
				h.Frames(1);
				Assert.True(h.Shows(MissionManager.GetInstance().MakeTodayMissionTermText()));
			}
		}

		// ---- the rules under the jobs -------------------------------------------------------

		[Fact]
		public void ThePlatformModesDirectionAndOkAreTakenByTaps()
		{
			using (Harness h = new Harness()) {
				NewGame(h);
				main.AppData d = h.Data;
				// Platform mode: a tap on the other direction chooses it, its OK button decides.
				Area band = d.map_.GetYoungestAddableArea();
				Game(h).PlatformMode(band.id_, band.floor_, false);
				h.Frames(3);
				h.TapArea(0x1A0000);
				Assert.Equal(0, Game(h).GetTouchValue(0x1A0000, 0));
				Assert.Equal(GameForm.STATE_PLATFORM, Game(h).state_);
				h.Frames(3);
				h.TapArea(surface.GameView.V_BUTTON | Canvas.KEYID_ENTER);
				Assert.True(h.RunUntil(() => h.Shows("家具追加费用"), 2000), "no confirm");
			}
		}

		[Fact]
		public void TheBestFacilityIsANeighbourOfTheLastOneElseOneOfTheCandidates()
		{
			using (Harness h = new Harness()) {
				NewGame(h);
				main.AppData d = h.Data;
				Map map = d.map_;
				data.Character chara = d.characters_[0];
				Assert.Null(d.ChooseBestFacility(new java.util.Vector<Building>(), chara, null));
				Building a = map.Build(20, 1, 3, 11, false, 2, true, true);
				Building near = map.Build(22, 1, 4, 12, false, 2, true, true);
				Building far = map.Build(26, 1, 12, 12, false, 2, true, true);
				java.util.Vector<Building> all = new java.util.Vector<Building>();
				all.Add(a);
				all.Add(near);
				all.Add(far);
				// From a, the only other candidate within two cells; with no last one, the best score: far's
				// quality (20, to a's 30 and near's 40) never wins.
				System.Collections.Generic.HashSet<Building> chosen = new System.Collections.Generic.HashSet<Building>();
				for (int i = 0; i < 60; i++) {
					Assert.Same(near, d.ChooseBestFacility(all, chara, a));
					chosen.Add(d.ChooseBestFacility(all, chara, null));
				}
				Assert.Contains(near, chosen);
				Assert.DoesNotContain(far, chosen);
				// With no candidate around the last one, the best among all, the last one too.
				java.util.Vector<Building> two = new java.util.Vector<Building>();
				two.Add(a);
				two.Add(far);
				for (int i = 0; i < 40; i++) {
					Assert.Same(a, d.ChooseBestFacility(two, chara, a));
				}
			}
		}

		[Fact]
		public void ConstructionsCountDownAndOpen()
		{
			using (Harness h = new Harness()) {
				NewGame(h);
				Map map = h.Data.map_;
				// A facility: its build time, then it opens with a full stock.
				Building b = map.Build(20, 1, 8, 12, false, 2, false, true);
				Assert.Equal(b.model_.buildWait_, b.buildWait_);
				b.stock_ = 0;
				for (int i = 1; i < b.model_.buildWait_; i++) {
					b.Update();
				}
				Assert.True(b.IsConstructing());
				b.Update();
				Assert.False(b.IsConstructing());
				Assert.Equal(b.GetStockMax(), b.stock_);
				Assert.True(map.invalidBuildings_.Contains(b));
				// An area's work ends after Map.CONSTRUCT_FRAME updates.
				Platform p = map.platforms_.ElementAt(0);
				int width = p.width_;
				ConstructArea c = map.ExpandArea(p, 1);
				Assert.Null(map.ExpandArea(p, 1));
				for (int i = 1; i < Map.CONSTRUCT_FRAME; i++) {
					map.UpdateExpandConstruct();
				}
				Assert.Equal(width, p.width_);
				map.UpdateExpandConstruct();
				Assert.False(map.constructAreas_.Contains(c));
				Assert.True(p.width_ > width);
			}
		}

		[Fact]
		public void AResearchRunsItsPeriodWithItsDelayThenCompletes()
		{
			using (Harness h = new Harness()) {
				NewGame(h);
				ResearchManager rm = ResearchManager.GetInstance();
				data.ResearchData rd = h.Data.researchData_[0];
				rm.AddResearcher(0, 6);
				Researcher r = rm.GetResearcher(0);
				Assert.False(r.IsRunning());
				rd.delayRatio_ = 100;
				rm.StartResearch(0, rd.id_);
				Assert.True(r.IsRunning());
				Assert.Equal((int)data.ResearchData.State.Under, rd.state_);
				int period = r.GetRemainingTime();
				Assert.Equal(rd.periodHour_ * 3600 * 100 / rm.GetResearchSpeedRate(rd.type_), period);
				// A second start on a busy researcher changes nothing.
				rm.StartResearch(0, 1);
				Assert.Same(rd, r.GetResearch());
				int elapsed = 0;
				int delayedAt = -1;
				while (r.IsRunning()) {
					rm.ProgressAllResearches(600);
					elapsed += 600;
					if (delayedAt < 0 && r.IsDelay()) {
						delayedAt = elapsed;
					}
				}
				// The delay (certain at a delay ratio of 100) strikes at half the way, the researcher's speed
				// counted, and adds its hours once.
				Assert.InRange(delayedAt - period / 2, 0, 599);
				Assert.InRange(elapsed - period - rd.delayPeriodHour_ * 3600, 0, 599);
				Assert.Equal((int)data.ResearchData.State.Complete, rd.state_);
			}
		}
	}
}
