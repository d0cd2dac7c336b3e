namespace kairo.unity.ui
{
	/// <summary>
	/// A text format written "size,position,+offset" (for example "10,a,+1"); each field may be
	/// empty. Only the size is used.
	/// </summary>
	public sealed class TextFormat
	{
		private int font_ = -1;

		public static TextFormat Create(string format)
		{
			TextFormat tf = new TextFormat();
			string[] fields = (format ?? string.Empty).Split(',');
			int size;
			if (fields.Length > 0 && int.TryParse(fields[0].Trim(), out size))
			{
				tf.font_ = size;
			}
			return tf;
		}

		/// <summary>The font size, or -1 when the format gives none.</summary>
		public int GetFont()
		{
			return font_;
		}
	}
}
