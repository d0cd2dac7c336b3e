namespace cfg
{
	/// <summary>
	/// The game's own build settings, as a full release build has them.
	/// </summary>
	public static class MyConfig
	{
		/// <summary>
		/// The game screen's debug display; switched from the debug menu.
		/// </summary>
		public static bool DEBUG_GAME_FORM = false;

		/// <summary>
		/// Ads are shown; the game switches them off for a newly installed app.
		/// </summary>
		public static bool ADMOB_ENABLE = true;

		/// <summary>
		/// The build has root (administrator) rights on the maker's service.
		/// </summary>
		public const bool ROOT = false;
	}
}
