namespace java.io
{
	/// <summary>
	/// A stream of bytes read one at a time; Read gives -1 at the end.
	/// </summary>
	public abstract class InputStream
	{
		public abstract int Read ();

		public virtual void Close ()
		{
		}
	}

	public class ByteArrayInputStream : InputStream
	{
		private readonly byte[] buf_;
		private int pos_;

		public ByteArrayInputStream (byte[] buf)
		{
			buf_ = buf;
		}

		public override int Read ()
		{
			return pos_ < buf_.Length ? buf_ [pos_++] : -1;
		}
	}
}
