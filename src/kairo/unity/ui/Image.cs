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
		private readonly Format format_;
		private readonly Filter filter_;
		private bool disposed_;

		private Image(int width, int height, Format format, Filter filter)
		{
			Id = ++lastId_;
			Width = width;
			Height = height;
			format_ = format;
			filter_ = filter;
		}

		public static Image CreateImage(int width, int height, Format format, Filter filter)
		{
			return new Image(width, height, format, filter);
		}

		internal static Image CreateImage(int width, int height)
		{
			return new Image(width, height, Format.ARGB8888, Filter.NEAREST);
		}

		internal bool IsDisposed
		{
			get { return disposed_; }
		}

		public void Dispose()
		{
			disposed_ = true;
		}
	}
}
