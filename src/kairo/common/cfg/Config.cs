namespace kairo.common.cfg
{
	/// <summary>
	/// The framework's build settings, as a full release build has them.
	/// </summary>
	public static class Config
	{
		/// <summary>
		/// Debug build: debug drawing, debug servers and debug touches.
		/// </summary>
		public const bool DEBUG = false;

		/// <summary>
		/// Debug printing of errors and sizes.
		/// </summary>
		public const bool PRINT = false;

		/// <summary>
		/// The debug commands (the debug menu); the start may switch them on.
		/// </summary>
		public static bool DEBUG_CMD = false;

		public const bool TRIAL_VERSION = false;

		/// <summary>
		/// The device registers with the server.
		/// </summary>
		public const bool REGIST_ENABLE = true;

		/// <summary>
		/// Ads are shown; the game switches them off for a newly installed app.
		/// </summary>
		public static bool ADMOB_ENABLE = true;

		/// <summary>
		/// A debug build's speed test.
		/// </summary>
		public const bool PTW = false;

		/// <summary>
		/// Running inside the engine's editor.
		/// </summary>
		public const bool UNITY_EDITOR = false;

		/// <summary>
		/// The maker's site, opened from the menu and the error dialog.
		/// </summary>
		public const string URL_SITE = "https://site.example/";
	}
}
