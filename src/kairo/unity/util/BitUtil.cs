/*
 * Tests and sets bit flags held in an int.
 */
namespace kairo.unity.util
{
	public static class BitUtil
	{
		public static bool Check (int value, int flag)
		{
			// True when any bit of flag is set: Check(0b0100, 0b0110) is true.
			return (value & flag) != 0;
		}

		public static int On (int value, int flag)
		{
			return value | flag;
		}
	}
}
