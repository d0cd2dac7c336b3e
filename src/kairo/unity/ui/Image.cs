namespace kairo.unity.ui
{
	/// <summary>
	/// A blank image of a size. It holds no pixels: what is drawn into it is recorded in the
	/// display list under its id, and drawing it records its id.
	/// </summary>
	public sealed class Image
	{
		public enum Format
		{
			ARGB8888,
			IMG_RGBA_8888,
			SCREEN_B,
		}

		public enum Filter
		{
			NEAREST,
			ALL,
		}

		private static int lastId_;

		internal readonly int Id;
		internal readonly int Width;
		internal readonly int Height;

		private Image(int width, int height)
		{
			Id = ++lastId_;
			Width = width;
			Height = height;
		}

		/// <summary>A blank image: format and filter change nothing in the display list.</summary>
		public static Image CreateImage(int width, int height, Format format, Filter filter)
		{
			return new Image(width, height);
		}

		internal static Image CreateImage(int width, int height)
		{
			return new Image(width, height);
		}

		/// <summary>A blank image holds nothing to free.</summary>
		public void Dispose()
		{
		}
	}
}
