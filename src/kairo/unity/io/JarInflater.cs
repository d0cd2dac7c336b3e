using System.IO;
using System.IO.Compression;

namespace kairo.unity.io
{
	/// <summary>
	/// Opens a zip (jar) archive held in memory and gives the bytes of its files by name.
	/// </summary>
	public class JarInflater
	{
		private ZipArchive archive_;

		public JarInflater (byte[] data)
		{
			archive_ = new ZipArchive (new MemoryStream (data), ZipArchiveMode.Read);
		}

		/// <summary>
		/// The unpacked bytes of the file name; FileNotFoundException when the archive has none.
		/// </summary>
		public byte[] GetBytes (string name)
		{
			ZipArchiveEntry entry = archive_.GetEntry (name);
			if (entry == null) {
				throw new FileNotFoundException ("not in archive: " + name);
			}
			using (Stream input = entry.Open ())
			using (MemoryStream output = new MemoryStream ()) {
				input.CopyTo (output);
				return output.ToArray ();
			}
		}

		public void Close ()
		{
			archive_.Dispose ();
		}
	}
}
