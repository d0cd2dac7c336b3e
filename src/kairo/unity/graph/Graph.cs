namespace kairo.unity.graph
{
	public static class Graph
	{
		/// <summary>
		/// The value from start to end at frame of duration (frame clamped to 0..duration). rate
		/// bends the curve: 0 is even, 100 starts fast and slows down, -100 starts slow and speeds up.
		/// </summary>
		public static int Easing(int start, int end, int duration, int frame, int rate = 0)
		{
			if (duration <= 0 || frame >= duration)
			{
				return end;
			}
			if (frame <= 0)
			{
				return start;
			}
			double t = (double)frame / duration;
			double p = t + rate / 100.0 * t * (1 - t);
			return start + (int)((end - start) * p);
		}
	}
}
