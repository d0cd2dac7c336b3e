/*
 * Abstract base holding one SecureLong; SetLong stores a value, and GetLong and ToString read it
 * back through Get.
 */
using kairo.unity.util;


namespace ext.util
{
	/// <summary>
	/// 解読対策済みの数
	/// </summary>
	public abstract class ExSecureNumber
	{
		private SecureLong value_;


		public ExSecureNumber(long value)
		{	
			SetLong(value);
		}

		public override string ToString ()
		{
			return string.Empty + GetLong ();
		}

		internal void SetLong (long value)
		{
			// Every write swaps in a new SecureLong instead of changing the one already held.
			this.value_ = new SecureLong (value);
		}

		internal long GetLong ()
		{
			return this.value_.Get ();
		}

		public override int GetHashCode ()
		{
			return base.GetHashCode ();
		}
	}
}
