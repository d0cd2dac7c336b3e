namespace kairo.unity.util
{
	/// <summary>
	/// The language that the game's text and number formats follow. The texts are written in the
	/// build's own language, so translating leaves them as they are.
	/// </summary>
	public static class Language
	{
		public const int JAPANESE = 0;
		public const int ENGLISH = 1;

		/// <summary>
		/// The current language; the build's own is JAPANESE.
		/// </summary>
		public static int language_ = JAPANESE;

		public static bool Japanese ()
		{
			return language_ == JAPANESE;
		}

		public static bool English ()
		{
			return language_ == ENGLISH;
		}

		/// <summary>
		/// The text in the current language. The build holds no other language's texts, so the
		/// text comes back unchanged.
		/// </summary>
		public static string TranslateText (string text, bool keepIfMissing)
		{
			return text;
		}
	}
}
