namespace java.lang
{
	/// <summary>
	/// Java's String constructors and valueOf.
	/// </summary>
	public static class JString
	{
		public static string ValueOf (int value)
		{
			return value.ToString ();
		}

		public static string ValueOf (long value)
		{
			return value.ToString ();
		}

		/// <summary>
		/// "null" for null, as Java gives.
		/// </summary>
		public static string ValueOf (object value)
		{
			return value == null ? "null" : value.ToString ();
		}

		/// <summary>
		/// The text that UTF-8 bytes spell.
		/// </summary>
		public static string New (byte[] bytes)
		{
			return System.Text.Encoding.UTF8.GetString (bytes);
		}
	}
}
