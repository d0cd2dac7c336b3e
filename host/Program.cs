// The engine's part, played here: starts the game's start class (main.App) and calls it frame by
// frame in real time, with the server stand-in on this machine. Commands from standard input,
// run between frames:
//   tap X Y     a touch at game coordinates
//   key NAME    press and release one key of the canvas (ENTER, LEFT, UP, SOFT_RIGHT, 0-9 ...)
//   wait N      let N frames pass
//   screen      print the last frame's texts and the touch areas with their values
//   screen all  the same with every item of the display list (rectangles, lines, sprites)
//   quit        end (so does the end of the input)
// Option --debug switches Config.DEBUG_CMD on (the debug menu).
using System;
using System.Collections.Concurrent;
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
		bool running = true;
		int dialogs = 0;
		while (running) {
			app.Update();
			frame++;
			// The platform's own dialogs (the device stand-in answers them at once).
			while (dialogs < device.Device.shownDialogs.Count) {
				Console.WriteLine("platform dialog: " + device.Device.shownDialogs[dialogs++]);
			}
			if (kairo.unity.form.FormManager.GetInstance().GetFormsNum() == 0) {
				Console.WriteLine("--- frame " + frame + ": no forms left, the game has closed");
				break;
			}
			if (releaseKey >= 0) {
				Canvas.GetInstance().KeyReleased(releaseKey);
				releaseKey = -1;
			}
			while (running && frame >= waitUntil && releaseKey < 0) {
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
						Console.WriteLine("commands: tap X Y | key NAME | wait N | screen [all] | quit");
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
	/// The last frame: each text and where it stands (with all, every item of the display list:
	/// texts, rectangles, lines and sprites), then each touch area that the top form offers.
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
			foreach (DisplayItem item in DisplayList.Items) {
				if (all) {
					Console.WriteLine(item);
				} else if (item.Kind == "text") {
					Console.WriteLine("text " + item.X + "," + item.Y + " \"" + item.Text + "\"" + (item.Target != 0 ? " on img " + item.Target : ""));
				}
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
