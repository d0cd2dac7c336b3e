/*
 * Long number kept in a SecureLong via ExSecureNumber, with setters that return this for chaining
 * and an Add that reads, sums and stores again.
 */
using kairo.unity.util;


namespace ext.util
{
	/// <summary>
	/// 解読対策済みのlong
	/// </summary>
	public sealed class ExLong : ExSecureNumber
	{
		public ExLong () : base (0)
		{
		}

		public ExLong (long value) : base (value)
		{
		}

		public ExLong Set (long value)
		{
			this.SetLong (value);
			return this;
		}

		public ExLong Set (ExLong value)
		{
			this.SetLong (value.GetLong ());
			return this;
		}

		public long Get ()
		{
			return this.GetLong ();
		}

		public void Add (long value)
		{
			this.Set (this.Get () + value);
		}
	}
}
