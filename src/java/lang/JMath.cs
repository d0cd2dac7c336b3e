namespace java.lang
{
	/// <summary>
	/// Java's Math.abs: the most negative int or long stays as it is, as in Java.
	/// </summary>
	public static class JMath
	{
		public static int Abs (int value)
		{
			return value < 0 ? -value : value;
		}

		public static long Abs (long value)
		{
			return value < 0 ? -value : value;
		}

		public static float Abs (float value)
		{
			return System.Math.Abs (value);
		}
	}
}
