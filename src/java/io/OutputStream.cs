using System.IO;

namespace java.io
{
	/// <summary>
	/// A stream of bytes written one at a time.
	/// </summary>
	public abstract class OutputStream
	{
		public abstract void Write (int b);

		public virtual void Close ()
		{
		}
	}

	public class ByteArrayOutputStream : OutputStream
	{
		private readonly MemoryStream buf_ = new MemoryStream ();

		public override void Write (int b)
		{
			buf_.WriteByte ((byte)b);
		}

		public byte[] ToByteArray ()
		{
			return buf_.ToArray ();
		}
	}
}
