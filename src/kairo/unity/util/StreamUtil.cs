using System;
using java.io;

namespace kairo.unity.util
{
	/// <summary>
	/// Big-endian reading and writing of the values that save data holds.
	/// </summary>
	public static class StreamUtil
	{
		public static void WriteNumber (OutputStream stream, long value, int size)
		{
			for (int i = size - 1; i >= 0; i--) {
				stream.Write ((int)(value >> (i * 8)) & 0xff);
			}
		}

		public static long ReadNumber (InputStream stream, int size)
		{
			long value = 0;
			for (int i = 0; i < size; i++) {
				int b = stream.Read ();
				if (b < 0) {
					throw new System.IO.EndOfStreamException ();
				}
				value = (value << 8) | (long)b;
			}
			// 符号拡張
			int shift = 64 - size * 8;
			return (value << shift) >> shift;
		}

		public static void WriteInt (OutputStream stream, int value)
		{
			WriteNumber (stream, value, 4);
		}

		public static int ReadInt (InputStream stream)
		{
			return (int)ReadNumber (stream, 4);
		}

		public static void WriteBoolean (OutputStream stream, bool value)
		{
			stream.Write (value ? 1 : 0);
		}

		public static bool ReadBoolean (InputStream stream)
		{
			return ReadNumber (stream, 1) != 0;
		}

		/// <summary>
		/// Writes the length, then each element in size bytes; a null array is written as -1.
		/// </summary>
		public static void WriteArray (OutputStream stream, Array array, int size)
		{
			WriteInt (stream, array == null ? -1 : array.Length);
			if (array == null) {
				return;
			}
			foreach (object value in array) {
				WriteNumber (stream, Convert.ToInt64 (value), size);
			}
		}

		public static T ReadArray<T> (InputStream stream, int size) where T : class
		{
			int length = ReadInt (stream);
			if (length < 0) {
				return null;
			}
			Type type = typeof(T).GetElementType ();
			Array array = Array.CreateInstance (type, length);
			for (int i = 0; i < length; i++) {
				long value = ReadNumber (stream, size);
				// byte is unsigned: its values 128..255 come back sign-extended from one byte.
				if (type == typeof(byte)) {
					value &= 0xff;
				}
				array.SetValue (Convert.ChangeType (value, type), i);
			}
			return array as T;
		}
	}
}
