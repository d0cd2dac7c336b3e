using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using kairo.unity.form;
using kairo.unity.io;
using kairo.unity.surface;
using kairo.unity.ui;
using surface;
using UnityEngine;
using Xunit;

// The game keeps its state in static singletons (forms, canvas, view, AppData): one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace tests
{
	/// <summary>
	/// Runs the game as the host does: the server stand-in on a free loopback port, the resources
	/// from res/ (or a given folder), the saves in a temp folder (or a given one), the start class
	/// called frame by frame; taps, keys, and the last frame's texts and touch areas.
	/// </summary>
	public sealed class Harness : IDisposable
	{
		private static readonly string repoRes_ = Directory.Exists(Storage.ResDir) ? Storage.ResDir : SourceRes();
		private static readonly string saveDir_ = Storage.SaveDir;
		private static string server_;

		public readonly string SaveDir;
		private readonly bool ownSaveDir_;
		public readonly main.App App;

		/// <summary>A new start of the game over resDir (default res/) and saveDir (default a new temp folder).</summary>
		public Harness(string resDir = null, string saveDir = null)
		{
			if (server_ == null) {
				TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
				probe.Start();
				int port = ((IPEndPoint)probe.LocalEndpoint).Port;
				probe.Stop();
				server.StandInServer.Start("http://127.0.0.1:" + port + "/");
				server_ = "http://127.0.0.1:" + port;
			}
			Http.Server = server_;
			Storage.ResDir = resDir ?? repoRes_;
			ownSaveDir_ = saveDir == null;
			SaveDir = saveDir ?? TempDir();
			Storage.SaveDir = SaveDir;
			// What a new process would not have: the forms and cameras of an earlier start.
			FormManager.GetInstance().RemoveAllForms();
			DisplayList.Clear();
			system.billing.BillingStore.Reset();
			// One AppData a process, as in the game (its classes keep it in static fields): made fresh in place.
			main.AppData data = main.AppData.GetInstance();
			if (data != null) {
				main.AppData fresh = new main.AppData();
				for (Type t = typeof(main.AppData); t != typeof(object); t = t.BaseType) {
					foreach (System.Reflection.FieldInfo f in t.GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly)) {
						f.SetValue(data, f.GetValue(fresh));
					}
				}
				typeof(main.AppData).GetField("instance_", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).SetValue(null, data);
			}
			App = new GameObject("App").AddComponent<main.App>();
			App.Start();
		}

		public static string RepoRes { get { return repoRes_; } }

		/// <summary>res/ beside tests/ in the source tree: the build output may lie outside it (--artifacts-path).</summary>
		private static string SourceRes([System.Runtime.CompilerServices.CallerFilePath] string here = "")
		{
			return Path.Combine(Path.GetDirectoryName(Path.GetDirectoryName(here)), "res");
		}

		public static string TempDir()
		{
			string dir = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			return dir;
		}

		/// <summary>Runs n engine frames, about 10 ms apart (the boot animates in real time).</summary>
		public void Frames(int n)
		{
			for (int i = 0; i < n; i++) {
				App.Update();
				Thread.Sleep(10);
			}
		}

		/// <summary>Runs frames until done holds (true) or timeoutMs passes (false).</summary>
		public bool RunUntil(Func<bool> done, int timeoutMs = 20000)
		{
			DateTime end = DateTime.UtcNow.AddMilliseconds(timeoutMs);
			while (!done()) {
				if (DateTime.UtcNow > end) {
					return false;
				}
				Frames(1);
			}
			return true;
		}

		public FormBase Top { get { return FormManager.GetInstance().GetTopForm(); } }

		/// <summary>Runs the boot until the title is on top.</summary>
		public void ToTitle()
		{
			Assert.True(RunUntil(() => Top is form.TitleForm), "the title did not open; top: " + Top + ", http: " + Http.GetErrorText());
			Frames(1);
		}

		/// <summary>From the title: the first entry (a new game, or the map select when a game was saved) until the game screen (AppData.frmGame_) is on the stack.</summary>
		public void ToNewGame()
		{
			ToTitle();
			TapArea(0x00020000);
			Assert.True(RunUntil(() => FormManager.GetInstance().GetFormsNum() > 0 && FormManager.GetInstance().GetForm(0) == Data.frmGame_ && !(Top is form.SubForm && ((form.SubForm)Top).type_ == 50)), "no game screen; top: " + Top);
			Frames(1);
		}

		public main.AppData Data { get { return main.AppData.GetInstance(); } }

		/// <summary>From the game screen, the clock set a little before the next hour (not midnight) and run past it: each hour play runs the events whose conditions hold.</summary>
		public void NextHour()
		{
			int[] ints = Data.save_.ints;
			int time = (int)data.SaveData.INT.Time, hour = Math.Min(ints[time] / 3600 + 1, 23);
			ints[time] = hour * 3600 - 30;
			Assert.True(RunUntil(() => ints[time] >= hour * 3600, 5000), "the hour did not pass; top: " + Top);
		}

		/// <summary>NextHour in a month (1-12), the talks and events that the hour brings tapped away.</summary>
		public void PlayTo(int month)
		{
			Data.save_.ints[(int)data.SaveData.INT.Month] = month - 1;
			NextHour();
			for (int i = 0; i < 40 && Top != Data.frmGame_; i++) {
				Tap(120, 160);
				Frames(20);
			}
			Assert.True(Top == Data.frmGame_, "no game screen; top: " + Top);
		}

		/// <summary>A touch at game coordinates, taken by the next frame.</summary>
		public void Tap(int x, int y)
		{
			SurfaceManager.view_.Tap(x, y);
			Frames(1);
		}

		/// <summary>Taps the middle of the top form's touch area with this value.</summary>
		public void TapArea(int value)
		{
			TouchComponent c = Areas().Find(a => a.value == value);
			Assert.True(c != null, "no touch area with value 0x" + value.ToString("x"));
			Tap(c.paintX + c.width / 2, c.paintY + c.height / 2);
		}

		/// <summary>Presses one key of the canvas (Canvas key name) for a frame and lets it go.</summary>
		public void Key(string name)
		{
			int id = Canvas.GetKeyId(name);
			Assert.True(id >= 0, "no key " + name);
			Canvas.GetInstance().KeyPressed(id);
			Frames(1);
			Canvas.GetInstance().KeyReleased(id);
			Frames(1);
		}

		/// <summary>The texts of the last frame, on the screen and in the offscreen images.</summary>
		public List<string> Texts()
		{
			List<string> texts = new List<string>();
			lock (DisplayList.Items) {
				foreach (DisplayItem item in DisplayList.Items) {
					if (item.Kind == "text") {
						texts.Add(item.Text);
					}
				}
			}
			return texts;
		}

		/// <summary>True when some text of the last frame holds part.</summary>
		public bool Shows(string part)
		{
			return Texts().Exists(t => t.Contains(part));
		}

		/// <summary>The touch areas that the top form offers now, the one tried first first.</summary>
		public List<TouchComponent> Areas()
		{
			return SurfaceManager.view_.GetTouchComponents();
		}

		public void Dispose()
		{
			FormManager.GetInstance().RemoveAllForms();
			Storage.ResDir = repoRes_;
			Storage.SaveDir = saveDir_;
			if (ownSaveDir_) {
				try {
					Directory.Delete(SaveDir, true);
				} catch (IOException) {
				}
			}
		}
	}
}
