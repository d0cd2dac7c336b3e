namespace java.lang
{
	/// <summary>
	/// Java's String methods over a C# string.
	/// </summary>
	public static class StringEx
	{
		public static int Length (string str)
		{
			return str.Length;
		}

		public static char CharAt (string str, int index)
		{
			return str [index];
		}

		/// <summary>
		/// Java's substring(begin, end): the characters from begin up to but not including end.
		/// </summary>
		public static string SubstringJ (string str, int beginIndex, int endIndex)
		{
			return str.Substring (beginIndex, endIndex - beginIndex);
		}
	}
}
