/*
 * Drives the game through a harness from boot. The tests check that boot reaches the title with
 * the server clock and start request correct, and that a new game reaches the game screen. They
 * also save a game, restart it in a second harness on the same save folder and check its values,
 * and check that a deleted table gives the error dialog. Server routes are static, so a test that
 * changes them restores them in finally.
 */
using System;
using System.IO;
using form;
using Xunit;

namespace tests
{
	/// <summary>The start: boot to the title, a new game, a saved game continued, a missing table.</summary>
	[Collection("game")]
	public class StartTests
	{
		private static bool OnGameScreen(Harness h)
		{
			// The game form being the top form is what counts as being on the game screen.
			return h.Top == h.Data.frmGame_;
		}

		private static void BootToTitle(Harness h)
		{
			Assert.IsType<BootForm>(h.Top);
			h.ToTitle();
		}

		[Fact]
		public void BootRegistersTakesTheServerTimeFillsTheGaugeAndOpensTheTitle()
		{
			// The server's clock a day ahead of this machine's, and what the maker's service is sent.
			string start = null;
			server.StandInServer.Route("/time.cgi", q => (DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() + 86400000L).ToString());
			server.StandInServer.Route("/kairo/start", body => { start = body; return "0\n"; });
			try {
				using (Harness h = new Harness()) {
					Assert.IsType<BootForm>(h.Top);
					int gauge = 0;
					// Until the title shows, this keeps the widest width seen among items whose
					// text starts with the gauge marker. The lock stops the list from being read
					// while it changes.
					Assert.True(h.RunUntil(() => {
						lock (UnityEngine.DisplayList.Items) {
							foreach (UnityEngine.DisplayItem item in UnityEngine.DisplayList.Items) {
								if (item.Text != null && item.Text.StartsWith("seb 2 frame 1")) {
									gauge = Math.Max(gauge, item.W);
								}
							}
						}
						return h.Top is TitleForm;
					}), "no title; top: " + h.Top);
					// The gauge must have reached a width of 94 at some point before the title
					// appeared.
					Assert.Equal(94, gauge);
					byte[] key = h.Data.sysSave_.bins[0];
					Assert.NotEmpty(key);
					Assert.Equal(30, h.Data.sysSave_.ints[5]);
					// The start request carries the system save's key as lowercase hex.
					Assert.Contains("key=" + Convert.ToHexString(key).ToLowerInvariant() + "&", start);
					// 86400000 ms is the one-day offset, and the range allows 10000 ms either way
					// for the time the boot took.
					Assert.InRange(game.ClockTime.GetTime() - DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(), 86390000L, 86410000L);
				}
			} finally {
				// Restores the plain routes so later tests see this machine's own time.
				server.StandInServer.Route("/time.cgi", q => DateTimeOffset.UtcNow.ToUnixTimeMilliseconds().ToString());
				server.StandInServer.Route("/kairo/start", body => "0\n");
			}
		}

		[Fact]
		public void ANewGameOpensTheGameScreen()
		{
			using (Harness h = new Harness()) {
				BootToTitle(h);
				Assert.True(h.Shows("开始游戏"));
				Assert.False(h.Shows("继续游戏"));
				h.TapArea(0x00020000);
				// The first game opens with the opening event over the game screen.
				Assert.True(h.RunUntil(() => h.Top is SubForm && ((SubForm)h.Top).type_ == 3), "no opening event; top: " + h.Top);
				// Underneath the opening event, form slot 0 is already the game form.
				Assert.Equal(h.Data.frmGame_, kairo.unity.form.FormManager.GetInstance().GetForm(0));
				h.Tap(120, 160);
				Assert.True(h.RunUntil(() => OnGameScreen(h)), "no game screen; top: " + h.Top);
				Assert.NotNull(h.Data.map_);
				// Starting the game writes a save for the first map at once, and system save
				// ints[6] holds that map's id.
				Assert.True(h.Data.SaveDataExists(h.Data.mapList_[0].id_));
				Assert.Equal(h.Data.mapList_[0].id_, h.Data.sysSave_.ints[6]);
			}
		}

		[Fact]
		public void ASavedGameIsContinuedAfterARestart()
		{
			// Both harnesses share this folder, which is what lets the second one act as a
			// restart.
			string saveDir = Harness.TempDir();
			try {
				int time, route, stock;
				long money;
				string name;
				using (Harness h = new Harness(saveDir: saveDir)) {
					h.ToNewGame();
					// Ads are off on the first start alone.
					Assert.False(kairo.common.cfg.Config.ADMOB_ENABLE);
					h.Tap(120, 160);
					Assert.True(h.RunUntil(() => OnGameScreen(h)));
					h.Frames(60);
					// The changed values make the continued game distinguishable from a fresh one.
					h.Data.save_.lngs[main.AppData.SAVEL_MONEY] += 1234;
					route = TimeAndSaveTests.SetRoute(h).Route;
					// An item's stock is shared by every game (the system save).
					h.Data.itemData_[1].AddStock(3);
					stock = h.Data.itemData_[1].GetStock();
					// The save screen (6), from the menu's save entry.
					h.TapArea(0x190003);
					Assert.True(h.RunUntil(() => h.Top is SubForm && ((SubForm)h.Top).type_ == 2));
					h.TapArea(0xc0003);
					Assert.True(h.RunUntil(() => h.Shows("保存完毕")));
					time = h.Data.save_.ints[(int)data.SaveData.INT.Time];
					Assert.NotEqual(6 * 60 * 60, time);
					money = h.Data.save_.lngs[main.AppData.SAVEL_MONEY];
					name = h.Data.save_.strs[main.AppData.SAVES_NAME];
				}
				// A new process.
				kairo.common.cfg.Config.ADMOB_ENABLE = true;
				using (Harness h = new Harness(saveDir: saveDir)) {
					BootToTitle(h);
					Assert.True(kairo.common.cfg.Config.ADMOB_ENABLE);
					Assert.True(h.Shows("继续游戏"));
					h.TapArea(0x00020001);
					Assert.True(h.RunUntil(() => OnGameScreen(h)), "no game screen; top: " + h.Top);
					Assert.Equal(time, h.Data.save_.ints[(int)data.SaveData.INT.Time]);
					Assert.Equal(money, h.Data.save_.lngs[main.AppData.SAVEL_MONEY]);
					Assert.Equal(name, h.Data.save_.strs[main.AppData.SAVES_NAME]);
					Assert.Equal(route, h.Data.map_.GetPlatform(0).Route);
					Assert.NotNull(game.TrainManager.GetInstance().SearchTrainSet(0));
					Assert.Equal(stock, h.Data.itemData_[1].GetStock());
					// A new game keeps what is shared.
					Assert.True(h.Data.NewGame(h.Data.map_.GetMapData().id_));
					Assert.Equal(stock, h.Data.itemData_[1].GetStock());
				}
			} finally {
				Directory.Delete(saveDir, true);
			}
		}

		[Fact]
		public void AMissingTableGivesTheErrorDialog()
		{
			string res = Harness.TempDir();
			try {
				Copy(Harness.RepoRes, res);
				string tables = Path.Combine(res, "tables");
				string[] index = File.ReadAllLines(Path.Combine(tables, "scr.inf"));
				// Removes the first table named in scr.inf, working on a copy so the repository's
				// resources stay whole.
				File.Delete(Path.Combine(tables, index[0].Trim()));
				using (Harness h = new Harness(resDir: res)) {
					Assert.True(h.RunUntil(() => h.Top is SubForm), "no error dialog; top: " + h.Top);
					Assert.Equal(1, ((SubForm)h.Top).type_);
					// One more frame, so the dialog's text is drawn before it is checked.
					h.Frames(1);
					Assert.True(h.Shows("读取失败。"));
					// Its button closes the dialog, and the boot closes the forms.
					h.Key("ENTER");
					Assert.True(h.RunUntil(() => h.Top == null), "the forms did not close; top: " + h.Top);
				}
			} finally {
				Directory.Delete(res, true);
			}
		}

		private static void Copy(string from, string to)
		{
			foreach (string dir in Directory.GetDirectories(from, "*", SearchOption.AllDirectories)) {
				// Paths are mirrored by replacing the source root with the target root. Folders
				// are created first so every file's folder exists.
				Directory.CreateDirectory(dir.Replace(from, to));
			}
			foreach (string file in Directory.GetFiles(from, "*", SearchOption.AllDirectories)) {
				File.Copy(file, file.Replace(from, to));
			}
		}
	}
}
