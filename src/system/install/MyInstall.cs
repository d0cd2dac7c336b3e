namespace system.install
{
	/// <summary>
	/// The campaign for the maker's other applications: when its page (InstallForm) was last
	/// looked at. The main menu marks the entry again on each new day.
	/// </summary>
	public class MyInstall
	{
		private static MyInstall instance_ = new MyInstall();

		/// <summary>Time (AppData.GetTimeMillis) the page was last opened; 0 never.</summary>
		public long lastReceivedTimeMillis_;

		public static MyInstall GetInstance()
		{
			return instance_;
		}
	}
}
