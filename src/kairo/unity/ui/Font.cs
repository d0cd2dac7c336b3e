namespace kairo.unity.ui
{
	/// <summary>
	/// A font of one size with a fixed metric: a half-width character (Latin, digits, half-width
	/// kana) is half the size wide, any other character the size; a line is the size high.
	/// </summary>
	public sealed class Font
	{
		private readonly int size_;

		internal Font(int size)
		{
			size_ = size;
		}

		public int GetHeight()
		{
			return size_;
		}

		public int StringWidth(string text)
		{
			return StringWidth(size_, text);
		}

		/// <summary>The width in the format's font size, or in this font's when the format has none.</summary>
		public int StringWidth(TextFormat format, string text)
		{
			int size = format.GetFont();
			return StringWidth(size == -1 ? size_ : size, text);
		}

		internal static int CharWidth(int size, char c)
		{
			if (c < 0x100 || (c >= 0xff61 && c <= 0xff9f))
			{
				return (size + 1) / 2;
			}
			return size;
		}

		internal static int StringWidth(int size, string text)
		{
			if (text == null)
			{
				return 0;
			}
			int w = 0;
			foreach (char c in text)
			{
				w += CharWidth(size, c);
			}
			return w;
		}
	}
}
