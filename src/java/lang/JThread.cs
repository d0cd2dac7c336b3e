namespace java.lang
{
	/// <summary>
	/// Java's Thread: runs a JRunnable on a thread of its own.
	/// </summary>
	public class JThread
	{
		private readonly System.Threading.Thread thread_;

		public JThread (JRunnable runnable)
		{
			thread_ = new System.Threading.Thread (runnable.Run);
			thread_.IsBackground = true;
		}

		public void Start ()
		{
			thread_.Start ();
		}

		public static void Sleep (long millis)
		{
			System.Threading.Thread.Sleep (System.TimeSpan.FromMilliseconds (millis));
		}
	}
}
