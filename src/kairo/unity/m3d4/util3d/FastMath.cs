namespace kairo.unity.m3d4.util3d
{
	/// <summary>Sine and cosine of an angle in degrees, from a table of whole degrees.</summary>
	public static class FastMath
	{
		private static readonly float[] sin_ = MakeTable();

		private static float[] MakeTable()
		{
			float[] t = new float[360];
			for (int i = 0; i < 360; i++)
			{
				t[i] = (float)System.Math.Sin(i * System.Math.PI / 180);
			}
			return t;
		}

		public static float Sin(float degrees)
		{
			int d = (int)System.Math.Floor(degrees) % 360;
			return sin_[d < 0 ? d + 360 : d];
		}

		public static float Cos(float degrees)
		{
			return Sin(degrees + 90);
		}
	}
}
