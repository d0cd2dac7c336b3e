namespace kairo.unity.draw
{
	/// <summary>
	/// Named text settings of the debug screens: DEFAULT_PSP is a font size for Graphics.PushFont,
	/// X3_WHITE the placing that Lib.DrawString2 takes (centred in its box).
	/// </summary>
	public static class FONT
	{
		public const int DEFAULT_PSP = 12;
		public const int X3_WHITE = 34;
	}
}
