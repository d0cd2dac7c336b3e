namespace ext.util
{
	/// <summary>How a ScrollList runs: LANDSCAPE lists rows from top to bottom (1: columns from left to right).</summary>
	public static class Orientation
	{
		public const int LANDSCAPE = 0;
	}
}
