// The engine's part, played here: starts the game's start class (main.App) and calls it frame by
// frame in real time, with the server stand-in on this machine. Commands from standard input,
// run between frames:
//   tap X Y     a touch at game coordinates
//   key NAME    press and release one key of the canvas (ENTER, LEFT, UP, SOFT_RIGHT, 0-9 ...)
//   drag X0 Y0 X1 Y1  a touch down at X0 Y0, moves over a few frames to X1 Y1, and up there
//   pinch SCALE two fingers at the middle of the screen move apart (SCALE > 0) or together
//   text STRING the answer to the next text input panel (no STRING: an empty text)
//   wait N      let N frames pass
//   screen      print the last frame's texts, the sprites drawn in a row (such as the digits of
//               a number) and the touch areas with their values
//   screen all  the same with every item of the display list (rectangles, lines, sprites)
//   quit        end (so does the end of the input)
// What the stand-ins are asked is printed as it comes: platform dialogs, text input panels,
// browser addresses, chat and ranking requests, purchases.
// Option --debug switches Config.DEBUG_CMD on (the debug menu).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using kairo.common.cfg;
using kairo.unity.io;
using kairo.unity.surface;
using kairo.unity.ui;
using surface;
using UnityEngine;

class Program
{
	static readonly BlockingCollection<string> commands_ = new BlockingCollection<string>();

	static void Main(string[] args)
	{
		Console.OutputEncoding = System.Text.Encoding.UTF8;
		Config.DEBUG_CMD = Array.IndexOf(args, "--debug") >= 0;

		// The game's servers: the stand-in on a free port of this machine.
		TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		server.StandInServer.Start("http://127.0.0.1:" + port + "/");
		Http.Server = "http://127.0.0.1:" + port;

		// Resources from res/ (found from the program's folder upwards), saves beside the program.
		Storage.SaveDir = Path.Combine(AppContext.BaseDirectory, "save");
		Console.WriteLine("res: " + Storage.ResDir);
		Console.WriteLine("save: " + Storage.SaveDir);
		Console.WriteLine("server: " + Http.Server);

		Thread reader = new Thread(() => {
			string line;
			while ((line = Console.ReadLine()) != null) {
				commands_.Add(line);
			}
			commands_.CompleteAdding();
		});
		reader.IsBackground = true;
		reader.Start();

		main.App app = new GameObject("App").AddComponent<main.App>();
		app.Start();

		Stopwatch clock = Stopwatch.StartNew();
		double next = 0;
		int frame = 0;
		int waitUntil = 0;
		int releaseKey = -1;
		Queue<Action> touches = new Queue<Action>();
		bool running = true;
		int dialogs = 0;
		int panels = 0;
		int urls = 0;
		while (running) {
			app.Update();
			frame++;
			// The platform's own dialogs (the device stand-in answers them at once).
			while (dialogs < device.Device.shownDialogs.Count) {
				Console.WriteLine("platform dialog: " + device.Device.shownDialogs[dialogs++]);
			}
			while (panels < kfw.panel.MainPanel.shownPanels.Count) {
				Console.WriteLine("text panel: " + kfw.panel.MainPanel.shownPanels[panels++]);
			}
			while (urls < device.Device.openedUrls.Count) {
				Console.WriteLine("browser: " + device.Device.openedUrls[urls++]);
			}
			if (lobi.LobiClient.LastRequest.Length > 0) {
				Console.WriteLine("chat service: " + lobi.LobiClient.LastRequest);
				lobi.LobiClient.LastRequest = string.Empty;
			}
			if (system.billing.BillingStore.LastRequest.Length > 0) {
				Console.WriteLine("billing: " + system.billing.BillingStore.LastRequest);
				system.billing.BillingStore.LastRequest = string.Empty;
			}
			if (kairo.unity.form.FormManager.GetInstance().GetFormsNum() == 0) {
				Console.WriteLine("--- frame " + frame + ": no forms left, the game has closed");
				break;
			}
			if (releaseKey >= 0) {
				Canvas.GetInstance().KeyReleased(releaseKey);
				releaseKey = -1;
			}
			if (touches.Count > 0) {
				touches.Dequeue()();
			}
			while (running && frame >= waitUntil && releaseKey < 0 && touches.Count == 0) {
				string line;
				if (!commands_.TryTake(out line)) {
					if (commands_.IsCompleted) {
						running = false;
					}
					break;
				}
				string[] w = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
				if (w.Length == 0) {
					continue;
				}
				try {
					switch (w[0]) {
					case "tap":
						SurfaceManager.view_.Tap(int.Parse(w[1]), int.Parse(w[2]));
						waitUntil = frame + 1;
						break;
					case "key":
						int id = Canvas.GetKeyId(w[1]);
						if (id < 0) {
							Console.WriteLine("no key " + w[1]);
							break;
						}
						Canvas.GetInstance().KeyPressed(id);
						releaseKey = id;
						break;
					case "drag":
						int x0 = int.Parse(w[1]), y0 = int.Parse(w[2]), x1 = int.Parse(w[3]), y1 = int.Parse(w[4]);
						SurfaceManager.view_.TouchDown(x0, y0);
						for (int i = 1; i <= 8; i++) {
							int mx = x0 + (x1 - x0) * i / 8, my = y0 + (y1 - y0) * i / 8;
							touches.Enqueue(() => SurfaceManager.view_.TouchMove(mx, my));
						}
						touches.Enqueue(() => SurfaceManager.view_.TouchUp(x1, y1));
						break;
					case "pinch":
						GameView view = SurfaceManager.view_;
						view.Pinch(view.GetGameWidth() / 2, view.GetGameHeight() / 2, int.Parse(w[1]));
						waitUntil = frame + 1;
						break;
					case "text":
						string rest = line.TrimStart();
						kfw.panel.MainPanel.nextInput = rest.Length > 4 ? rest.Substring(5) : string.Empty;
						break;
					case "wait":
						waitUntil = frame + int.Parse(w[1]);
						break;
					case "screen":
						PrintScreen(frame, w.Length > 1 && w[1] == "all");
						break;
					case "quit":
						running = false;
						break;
					default:
						Console.WriteLine("commands: tap X Y | key NAME | drag X0 Y0 X1 Y1 | pinch SCALE | text STRING | wait N | screen [all] | quit");
						break;
					}
				} catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException) {
					Console.WriteLine("bad command: " + line);
				}
			}
			int fps = Application.targetFrameRate > 0 ? Application.targetFrameRate : 30;
			next += 1000.0 / fps;
			int sleep = (int)(next - clock.Elapsed.TotalMilliseconds);
			if (sleep > 0) {
				Thread.Sleep(sleep);
			} else if (sleep < -1000) {
				next = clock.Elapsed.TotalMilliseconds;
			}
		}
		server.StandInServer.Stop();
	}

	/// <summary>
	/// The last frame: each text and where it stands and each row of sprites (with all, every item
	/// of the display list: texts, rectangles, lines and sprites), then each touch area that the
	/// top form offers.
	/// </summary>
	static void PrintScreen(int frame, bool all)
	{
		kairo.unity.form.FormManager forms = kairo.unity.form.FormManager.GetInstance();
		string stack = "";
		for (int i = 0; i < forms.GetFormsNum(); i++) {
			kairo.unity.form.FormBase f = forms.GetForm(i);
			stack += " " + f.GetType().Name + (f is form.SubForm ? "(" + ((form.SubForm)f).type_ + ")" : "");
		}
		Console.WriteLine("--- frame " + frame + ", forms:" + stack);
		lock (DisplayList.Items) {
			// Sprites of one set drawn in a row, left to right (as the digits of a number are: frame
			// 0-9 a digit), make one line; a sprite drawn again one pixel to the right (bold) counts once.
			string run = null;
			DisplayItem last = null;
			foreach (DisplayItem item in DisplayList.Items) {
				string[] t = item.Kind == "image" && item.Target == 0 && item.Text != null && item.Text.EndsWith(" layer 0") ? item.Text.Split(' ') : null;
				if (all) {
					Console.WriteLine(item);
					continue;
				}
				if (t != null && run != null && t[1] == last.Text.Split(' ')[1] && item.Y == last.Y && item.X > last.X && item.X <= last.X + last.W + 1) {
					if (item.X != last.X + 1 || t[3] != last.Text.Split(' ')[3]) {
						run += " " + t[3];
					}
					last = item;
					continue;
				}
				if (run != null) {
					Console.WriteLine(run);
					run = null;
				}
				if (t != null) {
					run = "sprites " + item.X + "," + item.Y + " seb " + t[1] + " frames " + t[3];
					last = item;
				} else if (item.Kind == "text") {
					Console.WriteLine("text " + item.X + "," + item.Y + " \"" + item.Text + "\"" + (item.Target != 0 ? " on img " + item.Target : ""));
				}
			}
			if (run != null) {
				Console.WriteLine(run);
			}
		}
		if (SurfaceManager.view_ != null) {
			foreach (TouchComponent c in SurfaceManager.view_.GetTouchComponents()) {
				Console.WriteLine("area " + c.paintX + "," + c.paintY + " " + c.width + "x" + c.height + " id " + c.id + " value 0x" + c.value.ToString("x"));
			}
		}
		Console.WriteLine("---");
	}
}
