namespace java.lang
{
	/// <summary>
	/// Java's System: the clock and array copying.
	/// </summary>
	public static class JSystem
	{
		private static readonly System.DateTime epoch_ = new System.DateTime (1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);

		/// <summary>
		/// Milliseconds since 1970-01-01 UTC.
		/// </summary>
		public static long CurrentTimeMillis ()
		{
			return (long)(System.DateTime.UtcNow - epoch_).TotalMilliseconds;
		}

		public static void Arraycopy (System.Array src, int srcPos, System.Array dest, int destPos, int length)
		{
			System.Array.Copy (src, srcPos, dest, destPos, length);
		}
	}
}
