namespace main
{
	using System.IO;
	using System.IO.Compression;
	using java.io;
	using kairo.unity.io;
	using kairo.unity.util;
	using data;

	/// <summary>
	/// Writes the records of record store 0 and reads them back. Record 0 is the system save
	/// (4 KB), record 1 + N the game of map N (512 KB each). A record holds a marker, the length
	/// of the data and the data deflated; a record never written, or written by something else,
	/// reads as no save.
	/// </summary>
	public abstract class SaveRecorder
	{
		public const int RECORD_STORE = 0;
		public const int RECORD_SYSTEM = 0;

		private const int MARKER = 0x53415645;

		/// <summary>
		/// The shared part of the tables (SerializeShare) as the system save last held it; it is
		/// kept as bytes until the tables are loaded and a game starts.
		/// </summary>
		private byte[] share_ = new byte[0];

		/// <summary>
		/// Set once the tables hold the shared part (NewGameTables); until then the system save
		/// writes share_ as it was read, not the values the tables were loaded with.
		/// </summary>
		private bool tablesShared_;

		/// <summary>
		/// Every data table, in the order that the saves write them (the order of BootForm's
		/// table list); a table not loaded yet is null.
		/// </summary>
		protected abstract BaseData[][] GetDataTables();

		public static int GetGameRecord(int mapDataId)
		{
			return 1 + mapDataId;
		}

		//--------
		//システム

		/// <summary>
		/// Writes the system record: the system property, then the shared part of every table
		/// (or, before a game has given the tables their shared part, that part as it was read).
		/// </summary>
		protected void WriteSystemRecord(Property sysSave)
		{
			if (tablesShared_)
			{
				share_ = SerializeShares();
			}
			ByteArrayOutputStream stream = new ByteArrayOutputStream();
			sysSave.Serialize(stream);
			StreamUtil.WriteArray(stream, share_, 1);
			WriteRecord(RECORD_SYSTEM, stream.ToByteArray());
		}

		/// <summary>
		/// Reads the system record into sysSave; false when there is none.
		/// </summary>
		protected bool ReadSystemRecord(Property sysSave)
		{
			InputStream stream = ReadRecord(RECORD_SYSTEM);
			if (stream == null)
			{
				return false;
			}
			sysSave.Deserialize(stream);
			share_ = StreamUtil.ReadArray<byte[]>(stream, 1) ?? new byte[0];
			return true;
		}

		/// <summary>
		/// Sets every table to the start of a game (NewGame), then gives back the shared part
		/// (as the tables held it in the last game, or as the system save holds it).
		/// </summary>
		protected void NewGameTables()
		{
			if (tablesShared_)
			{
				share_ = SerializeShares();
			}
			foreach (BaseData[] table in GetDataTables())
			{
				foreach (BaseData data in table)
				{
					if (data != null)
					{
						data.NewGame();
					}
				}
			}
			tablesShared_ = true;
			if (share_.Length == 0)
			{
				return;
			}
			ByteArrayInputStream stream = new ByteArrayInputStream(share_);
			foreach (BaseData[] table in GetDataTables())
			{
				foreach (BaseData data in table)
				{
					if (data != null)
					{
						data.DeserializeShare(stream);
					}
				}
			}
		}

		private byte[] SerializeShares()
		{
			ByteArrayOutputStream stream = new ByteArrayOutputStream();
			foreach (BaseData[] table in GetDataTables())
			{
				foreach (BaseData data in table)
				{
					if (data != null)
					{
						data.SerializeShare(stream);
					}
				}
			}
			return stream.ToByteArray();
		}

		//--------
		//ゲーム

		/// <summary>
		/// Writes a game record: the save property, every table's own part (Serialize), then what
		/// writeGame adds.
		/// </summary>
		protected void WriteGameRecord(int mapDataId, Property save, System.Action<OutputStream> writeGame)
		{
			ByteArrayOutputStream stream = new ByteArrayOutputStream();
			save.Serialize(stream);
			foreach (BaseData[] table in GetDataTables())
			{
				foreach (BaseData data in table)
				{
					if (data != null)
					{
						data.Serialize(stream);
					}
				}
			}
			writeGame(stream);
			WriteRecord(GetGameRecord(mapDataId), stream.ToByteArray());
		}

		/// <summary>
		/// Reads a game record written by WriteGameRecord; false when there is none.
		/// </summary>
		protected bool ReadGameRecord(int mapDataId, Property save, System.Action<InputStream> readGame)
		{
			InputStream stream = ReadRecord(GetGameRecord(mapDataId));
			if (stream == null)
			{
				return false;
			}
			save.Deserialize(stream);
			foreach (BaseData[] table in GetDataTables())
			{
				foreach (BaseData data in table)
				{
					if (data != null)
					{
						data.Deserialize(stream);
					}
				}
			}
			readGame(stream);
			return true;
		}

		//--------
		//レコード

		private static void WriteRecord(int record, byte[] data)
		{
			MemoryStream deflated = new MemoryStream();
			using (DeflateStream deflate = new DeflateStream(deflated, CompressionLevel.Optimal, true))
			{
				deflate.Write(data, 0, data.Length);
			}
			ByteArrayOutputStream stream = new ByteArrayOutputStream();
			StreamUtil.WriteInt(stream, MARKER);
			StreamUtil.WriteInt(stream, data.Length);
			byte[] body = deflated.ToArray();
			foreach (byte b in body)
			{
				stream.Write(b);
			}
			RecordStore rs = RecordStore.OpenRecordStore(RECORD_STORE);
			try
			{
				rs.WriteRecord(record, stream.ToByteArray());
			}
			finally
			{
				rs.CloseRecordStore();
			}
		}

		/// <summary>
		/// The data of a record as a stream, or null when the store, the record or its marker is
		/// missing.
		/// </summary>
		private static InputStream ReadRecord(int record)
		{
			byte[] bytes;
			try
			{
				RecordStore rs = RecordStore.OpenRecordStore(RECORD_STORE);
				try
				{
					bytes = rs.ReadRecord(record);
				}
				finally
				{
					rs.CloseRecordStore();
				}
			}
			catch (System.IO.IOException)
			{
				return null;
			}
			if (bytes == null || bytes.Length < 8)
			{
				return null;
			}
			ByteArrayInputStream head = new ByteArrayInputStream(bytes);
			if (StreamUtil.ReadInt(head) != MARKER)
			{
				return null;
			}
			int length = StreamUtil.ReadInt(head);
			byte[] data = new byte[length];
			using (DeflateStream inflate = new DeflateStream(new MemoryStream(bytes, 8, bytes.Length - 8), CompressionMode.Decompress))
			{
				int read = 0;
				while (read < length)
				{
					int n = inflate.Read(data, read, length - read);
					if (n <= 0)
					{
						return null;
					}
					read += n;
				}
			}
			return new ByteArrayInputStream(data);
		}
	}
}
