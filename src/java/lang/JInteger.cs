namespace java.lang
{
	/// <summary>
	/// Java's Integer.parseInt: an optional sign and decimal digits, nothing else.
	/// </summary>
	public static class JInteger
	{
		public static int ParseInt (string s)
		{
			return int.Parse (s, System.Globalization.NumberStyles.AllowLeadingSign, System.Globalization.CultureInfo.InvariantCulture);
		}
	}
}
