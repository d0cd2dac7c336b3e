using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace kairo.unity.io
{
	/// <summary>
	/// Numbered stores of numbered records, each record a block of bytes of a size fixed when it
	/// is added. Store 0 holds the save data, in files under Storage.SaveDir/rs0: the file
	/// "records" lists the records' sizes, one a line, and the file "N" holds what was last
	/// written to record N. Store 1 holds the resources, read only: record N is the file
	/// Storage.ResDir/rs1/N, and record 0 is a zip archive of the files under
	/// Storage.ResDir/tables, made when it is read.
	/// </summary>
	public class RecordStore
	{
		public const int SAVE = 0;
		public const int RESOURCE = 1;

		/// <summary>
		/// The bytes that a store holds in all, its records' data and their bookkeeping.
		/// </summary>
		public const int CAPACITY = 8 * 1024 * 1024;

		/// <summary>
		/// The bookkeeping bytes that each record takes besides its data.
		/// </summary>
		private const int RECORD_INFO_SIZE = 8;

		private const string INDEX_FILE = "records";

		private static readonly object lock_ = new object ();

		private readonly int id_;
		private readonly List<int> sizes_;

		private RecordStore (int id, List<int> sizes)
		{
			id_ = id;
			sizes_ = sizes;
		}

		private static string SaveStoreDir ()
		{
			return Path.Combine (Storage.SaveDir, "rs" + SAVE);
		}

		/// <summary>
		/// Makes the save store anew, with no records; any earlier save data is gone.
		/// </summary>
		public static void CreateRecordStore ()
		{
			lock (lock_) {
				string dir = SaveStoreDir ();
				if (Directory.Exists (dir)) {
					Directory.Delete (dir, true);
				}
				Directory.CreateDirectory (dir);
				File.WriteAllText (Path.Combine (dir, INDEX_FILE), string.Empty);
			}
		}

		/// <summary>
		/// Opens store id; IOException when the save store has not been created.
		/// </summary>
		public static RecordStore OpenRecordStore (int id)
		{
			if (id == RESOURCE) {
				return new RecordStore (id, null);
			}
			if (id != SAVE) {
				throw new IOException ("no record store " + id);
			}
			lock (lock_) {
				string index = Path.Combine (SaveStoreDir (), INDEX_FILE);
				if (!File.Exists (index)) {
					throw new IOException ("record store " + id + " does not exist");
				}
				List<int> sizes = new List<int> ();
				foreach (string line in File.ReadAllLines (index)) {
					if (line.Length > 0) {
						sizes.Add (int.Parse (line));
					}
				}
				return new RecordStore (id, sizes);
			}
		}

		public void CloseRecordStore ()
		{
		}

		public static int GetRecordInfoSize ()
		{
			return RECORD_INFO_SIZE;
		}

		/// <summary>
		/// The bytes still free in the store.
		/// </summary>
		public int GetSizeAvailable ()
		{
			int used = 0;
			foreach (int size in sizes_) {
				used += size + RECORD_INFO_SIZE;
			}
			return CAPACITY - used;
		}

		/// <summary>
		/// Adds a record of size bytes to the save store and gives its number, counted from 0.
		/// </summary>
		public int AddRecord (int size)
		{
			if (size + RECORD_INFO_SIZE > GetSizeAvailable ()) {
				throw new IOException ("record store " + id_ + " is full");
			}
			lock (lock_) {
				sizes_.Add (size);
				File.AppendAllText (Path.Combine (SaveStoreDir (), INDEX_FILE), size + "\n");
				return sizes_.Count - 1;
			}
		}

		/// <summary>
		/// What was last written to record recordId (empty if nothing was), or the resource record.
		/// </summary>
		public byte[] ReadRecord (int recordId)
		{
			if (id_ == RESOURCE) {
				if (recordId == 0) {
					return MakeTableArchive ();
				}
				return File.ReadAllBytes (Path.Combine (Storage.ResDir, "rs" + RESOURCE, recordId.ToString ()));
			}
			CheckRecord (recordId);
			lock (lock_) {
				string file = Path.Combine (SaveStoreDir (), recordId.ToString ());
				return File.Exists (file) ? File.ReadAllBytes (file) : new byte[0];
			}
		}

		/// <summary>
		/// Replaces the content of save record recordId with data, which must fit in its size.
		/// </summary>
		public void WriteRecord (int recordId, byte[] data)
		{
			if (id_ == RESOURCE) {
				throw new IOException ("record store " + id_ + " is read only");
			}
			CheckRecord (recordId);
			if (data.Length > sizes_ [recordId]) {
				throw new IOException ("record " + recordId + " holds " + sizes_ [recordId] + " bytes, not " + data.Length);
			}
			lock (lock_) {
				File.WriteAllBytes (Path.Combine (SaveStoreDir (), recordId.ToString ()), data);
			}
		}

		/// <summary>
		/// Opens store id, reads record recordId and closes the store.
		/// </summary>
		public static byte[] ReadRecord (int id, int recordId)
		{
			RecordStore rs = OpenRecordStore (id);
			try {
				return rs.ReadRecord (recordId);
			} finally {
				rs.CloseRecordStore ();
			}
		}

		/// <summary>
		/// Opens store id, writes data to record recordId and closes the store.
		/// </summary>
		public static void WriteRecord (int id, int recordId, byte[] data)
		{
			RecordStore rs = OpenRecordStore (id);
			try {
				rs.WriteRecord (recordId, data);
			} finally {
				rs.CloseRecordStore ();
			}
		}

		private void CheckRecord (int recordId)
		{
			if (recordId < 0 || recordId >= sizes_.Count) {
				throw new IOException ("no record " + recordId + " in record store " + id_);
			}
		}

		/// <summary>
		/// A zip archive of every file under the tables folder, named by its path there.
		/// </summary>
		private static byte[] MakeTableArchive ()
		{
			string dir = Path.Combine (Storage.ResDir, "tables");
			using (MemoryStream output = new MemoryStream ()) {
				using (ZipArchive archive = new ZipArchive (output, ZipArchiveMode.Create, true)) {
					foreach (string file in Directory.GetFiles (dir, "*", SearchOption.AllDirectories)) {
						string name = Path.GetRelativePath (dir, file).Replace (Path.DirectorySeparatorChar, '/');
						archive.CreateEntryFromFile (file, name);
					}
				}
				return output.ToArray ();
			}
		}
	}
}
