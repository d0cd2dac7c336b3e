using System.Collections.Generic;
using System.Threading;
using device;

namespace kairo.unity.ui
{
	/// <summary>
	/// The running application as the game sees it: whether it has the focus, posting work to the
	/// UI (frame) thread, and the screen orientation. The start class creates it.
	/// </summary>
	public class IApplication
	{
		private static IApplication current_;
		private bool focus_ = true;
		private int uiThreadId_;
		private List<ThreadStart> uiTasks_ = new List<ThreadStart>();

		/// <summary>Made on the UI thread, which it remembers; it becomes the current app.</summary>
		public IApplication()
		{
			uiThreadId_ = Thread.CurrentThread.ManagedThreadId;
			current_ = this;
		}

		public static IApplication GetCurrentApp()
		{
			return current_;
		}

		public bool Focus()
		{
			return focus_;
		}

		/// <summary>
		/// Runs task on the UI thread: at once when called there, else at the next frame; with
		/// wait the caller blocks until it has run.
		/// </summary>
		public void RunOnUiThread(ThreadStart task, bool wait)
		{
			if (Thread.CurrentThread.ManagedThreadId == uiThreadId_) {
				task();
				return;
			}
			ManualResetEvent done = new ManualResetEvent(false);
			lock (uiTasks_) {
				uiTasks_.Add(() => {
					try {
						task();
					} finally {
						done.Set();
					}
				});
			}
			if (wait) {
				done.WaitOne();
			}
		}

		/// <summary>Runs the tasks posted from other threads, oldest first; called each frame.</summary>
		public void RunUiThreadTasks()
		{
			ThreadStart[] tasks;
			lock (uiTasks_) {
				tasks = uiTasks_.ToArray();
				uiTasks_.Clear();
			}
			foreach (ThreadStart task in tasks) {
				task();
			}
		}

		/// <summary>Locks the screen to orientation o, or lets it follow the device with -1.</summary>
		public void SetOrientation(int o)
		{
			Device.SetOrientation(o);
		}

		public int GetOrientation()
		{
			return Device.GetOrientation();
		}
	}
}
