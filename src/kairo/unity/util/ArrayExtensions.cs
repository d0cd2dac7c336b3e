namespace kairo.unity.util
{
	public static class ArrayExtensions
	{
		/// <summary>
		/// How many elements equal value.
		/// </summary>
		public static int Count<T> (this T[] source, T value)
		{
			return Count (source, value, 0, source.Length);
		}

		/// <summary>
		/// How many elements from start up to but not including end equal value.
		/// </summary>
		public static int Count<T> (this T[] source, T value, int start, int end)
		{
			var comparer = System.Collections.Generic.EqualityComparer<T>.Default;
			int count = 0;
			for (int i = start; i < end; i++) {
				if (comparer.Equals (source [i], value)) {
					count++;
				}
			}
			return count;
		}
	}
}
