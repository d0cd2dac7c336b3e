namespace kairo.unity.util
{
	/// <summary>
	/// The framework's log: lines go to the standard error stream, apart from the program's
	/// output.
	/// </summary>
	public static class Log
	{
		public static void Println (string message)
		{
			System.Console.Error.WriteLine (message);
		}

		/// <summary>
		/// Writes a message, or an exception with its stack trace.
		/// </summary>
		public static void Info (object message)
		{
			System.Console.Error.WriteLine (message);
		}

		public static void Info (string message, System.Exception e)
		{
			System.Console.Error.WriteLine (message);
			if (e != null) {
				System.Console.Error.WriteLine (e);
			}
		}
	}
}
