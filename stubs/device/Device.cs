// Stand-in for the phone's operating system as the framework reaches it: the screen size and
// orientation, the web browser and the platform's own dialogs. Nothing leaves this machine: an
// opened address is only remembered, and a dialog is answered with its plain answer.
using System.Collections.Generic;

namespace device
{
	public static class Device
	{
		/// <summary>The screen size in game pixels; the host may change it to rotate the screen.</summary>
		public static int screenWidth = 240;
		public static int screenHeight = 320;

		/// <summary>The orientation the device is held in, and the one the app asked for (-1 free).</summary>
		public static int orientation = 0;
		public static int requestedOrientation = -1;

		/// <summary>Addresses that the app asked the browser to open, oldest first.</summary>
		public static readonly List<string> openedUrls = new List<string>();

		/// <summary>Title and text of the platform dialogs shown, oldest first.</summary>
		public static readonly List<string> shownDialogs = new List<string>();

		public static void OpenBrowser(string url)
		{
			openedUrls.Add(url);
		}

		public static void SetOrientation(int o)
		{
			requestedOrientation = o;
		}

		public static int GetOrientation()
		{
			return requestedOrientation != -1 ? requestedOrientation : orientation;
		}

		/// <summary>Shows a dialog: records it and gives plainAnswer.</summary>
		public static int ShowDialog(string title, string text, int plainAnswer)
		{
			shownDialogs.Add(title + ": " + text);
			return plainAnswer;
		}
	}
}
