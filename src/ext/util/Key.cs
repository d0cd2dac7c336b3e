/*
 * Shifting 1 left by 31 sets only the sign bit, so KEY_USER7 equals int.MinValue.
 */
namespace ext.util
{
	public class Key
	{
		private const int KEYID_USER7 = 31;
		public const int KEY_USER7 = 1 << KEYID_USER7;
	}
}
