using java.io;

namespace kairo.unity.util
{
	/// <summary>
	/// A record of save values: ints, longs, strings, byte blocks and nested records, each kept
	/// in a fixed number of slots and written to a stream in that order.
	/// </summary>
	public class Property
	{
		public int[] ints;
		public long[] lngs;
		public string[] strs;
		public byte[][] bins;
		public Property[] pros;

		public Property (int intNum, int lngNum, int strNum, int binNum, int proNum)
		{
			ints = new int[intNum];
			lngs = new long[lngNum];
			strs = new string[strNum];
			bins = new byte[binNum][];
			pros = new Property[proNum];
		}

		public void Serialize (OutputStream stream)
		{
			StreamUtil.WriteArray (stream, ints, 4);
			StreamUtil.WriteArray (stream, lngs, 8);
			StreamUtil.WriteInt (stream, strs.Length);
			foreach (string s in strs) {
				StreamUtil.WriteArray (stream, s == null ? null : System.Text.Encoding.UTF8.GetBytes (s), 1);
			}
			StreamUtil.WriteInt (stream, bins.Length);
			foreach (byte[] b in bins) {
				StreamUtil.WriteArray (stream, b, 1);
			}
			StreamUtil.WriteInt (stream, pros.Length);
			foreach (Property p in pros) {
				StreamUtil.WriteBoolean (stream, p != null);
				if (p != null) {
					p.Serialize (stream);
				}
			}
		}

		/// <summary>
		/// Reads what Serialize wrote; slots that the stream lacks keep their values, and slots
		/// beyond this record's sizes are skipped, so a save from an older size still loads.
		/// </summary>
		public void Deserialize (InputStream stream)
		{
			CopyInto (StreamUtil.ReadArray<int[]> (stream, 4), ints);
			CopyInto (StreamUtil.ReadArray<long[]> (stream, 8), lngs);
			int num = StreamUtil.ReadInt (stream);
			for (int i = 0; i < num; i++) {
				byte[] s = StreamUtil.ReadArray<byte[]> (stream, 1);
				if (i < strs.Length) {
					strs [i] = s == null ? null : System.Text.Encoding.UTF8.GetString (s);
				}
			}
			num = StreamUtil.ReadInt (stream);
			for (int i = 0; i < num; i++) {
				byte[] b = StreamUtil.ReadArray<byte[]> (stream, 1);
				if (i < bins.Length) {
					bins [i] = b;
				}
			}
			num = StreamUtil.ReadInt (stream);
			for (int i = 0; i < num; i++) {
				if (!StreamUtil.ReadBoolean (stream)) {
					continue;
				}
				Property p = i < pros.Length && pros [i] != null ? pros [i] : new Property (0, 0, 0, 0, 0);
				p.Deserialize (stream);
			}
		}

		private static void CopyInto<T> (T[] src, T[] dst)
		{
			if (src != null) {
				System.Array.Copy (src, dst, System.Math.Min (src.Length, dst.Length));
			}
		}
	}
}
