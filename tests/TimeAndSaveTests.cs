using System;
using System.IO;
using data;
using form;
using game;
using kairo.unity.form;
using kairo.unity.surface;
using surface;
using Xunit;

namespace tests
{
	/// <summary>Jobs 4 and 5 (time, camera) and the rules of elevators, trains and saves under them.</summary>
	[Collection("game")]
	public class TimeAndSaveTests
	{
		private static void ToGameScreen(Harness h)
		{
			h.ToNewGame();
			h.Tap(120, 160);
			Assert.True(h.RunUntil(() => h.Top == h.Data.frmGame_), "no game screen; top: " + h.Top);
		}

		/// <summary>Runs n game frames at full speed; whatever opens over the game screen is closed with the decide key.</summary>
		private static void Play(Harness h, int n)
		{
			for (int i = 0; i < n; i++) {
				if (h.Top != h.Data.frmGame_) {
					h.Key("ENTER");
				} else {
					h.App.Update();
				}
			}
		}

		/// <summary>Gives platform 0 a route and a train set of car model 0, as the route select's confirm does.</summary>
		internal static Platform SetRoute(Harness h)
		{
			Platform p = h.Data.map_.GetPlatform(0);
			p.Route = h.Data.routeData_[0].id_;
			TrainManager tm = TrainManager.GetInstance();
			tm.CreateTrainSet(tm.SearchEmptyTrainSetSlot(), new CarModel[] { h.Data.carModels_[0] }).BindPlatform(p);
			h.Data.UpdateFareRange();
			return p;
		}

		private static byte[] GameRecord(Harness h)
		{
			return File.ReadAllBytes(Path.Combine(h.SaveDir, "rs0", main.SaveRecorder.GetGameRecord(h.Data.map_.GetMapData().id_).ToString()));
		}

		private static bool IsSub(Harness h, int type)
		{
			return h.Top is SubForm && ((SubForm)h.Top).type_ == type;
		}

		// ---- 4 Time runs

		[Fact]
		public void TimeRunsPassengersComeAndBoardTheTrainAndMoneyComesIn()
		{
			using (Harness h = new Harness()) {
				ToGameScreen(h);
				SetRoute(h);
				// The tutorial's last row: "让客人乘车吧。", five riders on a train.
				h.Data.save_.ints[(int)SaveData.INT.TutorialStep] = 3;
				int t = h.Data.save_.ints[(int)SaveData.INT.Time];
				h.App.Update();
				Assert.Equal(t + h.Data.GetAddTime(), h.Data.save_.ints[(int)SaveData.INT.Time]);
				long money = h.Data.GetMoney();
				int most = 0;
				bool boarded = false;
				// From 6:00 to past 15:00, when the rewards are collected.
				while (h.Data.save_.ints[(int)SaveData.INT.Time] < 15 * 3600 + 60) {
					Play(h, 1);
					int n = h.Data.map_.allHumans_.Size();
					boarded |= n < most - 5;
					most = Math.Max(most, n);
				}
				Assert.True(most > 5, "no passengers came");
				Assert.True(boarded, "nobody boarded a train");
				Assert.Equal(4, h.Data.save_.ints[(int)SaveData.INT.TutorialStep]);
				Assert.True(h.Data.GetMoney() > money, "no money came in");
			}
		}

		[Fact]
		public void AWaitInAScriptRunsTheRestLater()
		{
			using (Harness h = new Harness()) {
				ToGameScreen(h);
				h.Data.ExecuteScript(new int[][] { new int[] { main.AppData.SCR_WAIT, 30 }, new int[] { main.AppData.SCR_MONEY, 5 } }, null, 0, string.Empty, -1);
				for (int i = 0; i < 29; i++) {
					h.App.Update();
				}
				Assert.Equal(h.Data.frmGame_, h.Top);
				// The money line runs on the 30th update; its get event shows then.
				h.App.Update();
				Assert.True(h.RunUntil(() => h.Shows("得到了5万元！"), 2000));
				Assert.Equal(0, h.Data.delayEvents_.Size());
			}
		}

		[Fact]
		public void TheMonthEndOpensTheMonthlyReport()
		{
			using (Harness h = new Harness()) {
				ToGameScreen(h);
				int month = h.Data.save_.ints[(int)SaveData.INT.Month];
				h.Data.save_.ints[(int)SaveData.INT.Time] = 24 * 3600 - h.Data.GetAddTime();
				h.Frames(2);
				Assert.Equal(month + 1, h.Data.save_.ints[(int)SaveData.INT.Month]);
				Assert.True(h.RunUntil(() => h.Shows("销售")), "no monthly report");
				Assert.True(h.Shows(MyFormBase.LT("<0>月", (long)(month + 1))));
			}
		}

		// ---- 5 Camera

		[Fact]
		public void DragPinchCameraMoveAndFloorButtonsChangeTheView()
		{
			using (Harness h = new Harness()) {
				ToGameScreen(h);
				GameForm g = h.Data.frmGame_;
				GameView v = SurfaceManager.view_;
				// A touch on the middle of the view puts the cursor there.
				h.Tap(120, 160);
				int x = h.Data.save_.ints[1], y = h.Data.save_.ints[2];
				v.TouchDown(120, 160);
				h.Frames(1);
				v.TouchMove(100, 150);
				h.Frames(1);
				// While dragging, the cursor stays in the middle of the view.
				Assert.Equal(x + 20, h.Data.save_.ints[1]);
				Assert.Equal(y + 10, h.Data.save_.ints[2]);
				v.TouchUp(100, 150);
				h.Frames(1);
				// Pinching out past 100 first fills the dead band of 40.
				v.Pinch(120, 200, 30);
				h.Frames(1);
				Assert.Equal(110, g.scale_);
				v.Pinch(120, 200, -60);
				h.Frames(1);
				Assert.Equal(90, g.scale_);
				h.Data.Push(SubForm.CreateCameraMove(x + 100, y + 50));
				Assert.True(h.RunUntil(() => IsSub(h, 39)));
				Assert.True(h.RunUntil(() => h.Top == g));
				Assert.Equal(x + 100, h.Data.save_.ints[1]);
				Assert.Equal(y + 50, h.Data.save_.ints[2]);
				// A floor button shows or hides its floor; the last floor shown stays.
				h.Data.OpenFloor(2);
				h.Frames(1);
				Assert.False(g.visibleFloor_[2]);
				h.TapArea(0x170002);
				Assert.True(g.visibleFloor_[2]);
				Play(h, 2);
				h.TapArea(0x170001);
				Assert.False(g.visibleFloor_[1]);
				Play(h, 2);
				h.TapArea(0x170002);
				Assert.True(g.visibleFloor_[2]);
			}
		}

		// ---- The rules under them: the save round trip, shared state, elevators, trains

		[Fact]
		public void AGameRecordReadsBackIntoTheSameRecord()
		{
			using (Harness h = new Harness()) {
				ToGameScreen(h);
				SetRoute(h);
				Play(h, 1000);
				// A kiosk going up on the first floor chip of the opened floor.
				MapChip floor = null;
				foreach (MapChip[] row in h.Data.map_.floor_[1].mapchips_) {
					floor = floor ?? Array.Find(row, c => c.GetModelId() == 3);
				}
				Assert.NotNull(h.Data.map_.Build(20, 1, floor.xi_, floor.yi_, false, 0, false, true));
				Play(h, 10);
				MailManager.AddMail(h.Data.mailData_[0], 0, string.Empty, null);
				h.Data.ExecuteScript(new int[][] { new int[] { main.AppData.SCR_WAIT, 300 }, new int[] { main.AppData.SCR_MONEY, 5 } }, new int[] { 7 }, 0, string.Empty, -1);
				h.Data.OnSaveGame(false);
				byte[] saved = GameRecord(h);
				// The debug switch "保存后读取": every save is read back at once.
				h.Data.loadAfterSave_ = true;
				h.Data.OnSaveGame(false);
				h.Data.loadAfterSave_ = false;
				Assert.Equal(1, MailManager.GetAllMailsNum());
				Assert.Equal(1, h.Data.delayEvents_.Size());
				h.Data.OnSaveGame(false);
				Assert.Equal(saved, GameRecord(h));
			}
		}

		private static void Update(Elevator e, int n)
		{
			for (int i = 0; i < n; i++) {
				e.Update();
			}
		}

		[Fact]
		public void AnElevatorServesEachRequestedFloorOnceInTurn()
		{
			using (Harness h = new Harness()) {
				ToGameScreen(h);
				Elevator e = new Elevator(h.Data.map_, 1, 1, 1);
				e.OnRequest(3);
				e.OnRequest(3);
				e.OnRequest(1);
				e.Update();
				Assert.Equal(Elevator.STATE_MOVE, e.GetState());
				Update(e, 2);
				Assert.Equal(1, e.GetCurrentFloor());
				Update(e, 1);
				Assert.Equal(Elevator.STATE_OPEN, e.GetState());
				Assert.Equal(3, e.GetCurrentFloor());
				Update(e, 3);
				Assert.Equal(Elevator.STATE_WAIT, e.GetState());
				Update(e, 20 + 3);
				// Floor 3 was asked twice but is served once: the cabin goes down to 1 next.
				Assert.Equal(Elevator.STATE_MOVE, e.GetState());
				Update(e, 3 + 3 + 20 + 3);
				Assert.Equal(1, e.GetCurrentFloor());
				Assert.Equal(Elevator.STATE_STAY, e.GetState());
				// A rider whose way goes on down a stair from floor 2 (to a building on floor 1) gets off at floor 2.
				Building b = h.Data.map_.buildings_.FirstElement();
				Human rider = new Human(h.Data.map_, 0);
				rider.stairRoute_.Add(new StairNode(new Stair(h.Data.map_, b), 1));
				rider.targetFloor_ = b.mapchip_.floor_;
				rider.targetXi_ = b.mapchip_.xi_;
				rider.targetYi_ = b.mapchip_.yi_;
				rider.targetModel_ = b.model_;
				rider.floor_ = 2;
				rider.queueXi_ = 1;
				rider.queueYi_ = 1;
				e.OnRequest(2);
				Update(e, 1 + 3 + 3);
				Assert.True(e.TakeHuman(rider));
				Update(e, 20 + 3 + 3);
				Assert.Equal(2, e.GetCurrentFloor());
				Assert.False(e.IsRiding(rider));
			}
		}

		[Fact]
		public void ATrainComesInStopsAtThePlatformEndAndLeaves()
		{
			using (Harness h = new Harness()) {
				ToGameScreen(h);
				Platform p = SetRoute(h);
				Train t = new Train(h.Data.map_, p, TrainManager.GetInstance().SearchTrainSet(p.platformNo_));
				Car car = t.cars_.ElementAt(0);
				float x = car.x_;
				int frames = 0;
				while (t.state_ == Train.STATE_ENTER && frames++ < 10000) {
					Assert.True(t.Update());
				}
				Assert.Equal(Train.STATE_STOP, t.state_);
				Assert.True(car.x_ > x, "the car did not move in");
				x = car.x_;
				for (int i = 0; i < 240; i++) {
					t.Update();
				}
				Assert.Equal(x, car.x_);
				Assert.Equal(Train.STATE_LEAVE, t.state_);
				while (t.Update() && frames++ < 20000) {
				}
				Assert.Equal(Train.STATE_END, t.state_);
				Assert.True(car.x_ > x, "the car did not leave");
			}
		}

		[Theory]
		[InlineData(0, DIR.DOWN, false, Car.FRONT)]
		[InlineData(0, DIR.UP, false, Car.REAR)]
		[InlineData(2, DIR.DOWN, false, Car.REAR)]
		[InlineData(2, DIR.UP, false, Car.FRONT)]
		[InlineData(2, DIR.DOWN, true, Car.MIDDLE)]
		public void ACarsPlaceInItsSetTurnsWithTheDirection(int index, int dir, bool pull, int place)
		{
			// Car keeps the AppData of its first use: there must be one, as in the game (no boot).
			if (main.AppData.GetInstance() == null) {
				new main.AppData();
			}
			Assert.Equal(place, Car.GetPlaceInTrainSet(index, 3, dir, pull));
		}
	}
}
