namespace kairo.unity.util
{
	/// <summary>
	/// A long kept in memory masked with a key of its own, so that it can't be found by its value.
	/// </summary>
	public sealed class SecureLong
	{
		private static readonly System.Random random_ = new System.Random ();
		private readonly long key_;
		private readonly long masked_;

		public SecureLong (long value)
		{
			key_ = random_.NextInt64 ();
			masked_ = value ^ key_;
		}

		public long Get ()
		{
			return masked_ ^ key_;
		}
	}
}
