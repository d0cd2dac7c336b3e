using System.IO;
using java.util;
using kairo.unity.io;
using kairo.unity.util;
using Xunit;

namespace tests
{
	// Tests that point Storage's folders elsewhere share this collection, so none runs beside another.
	[Collection ("Storage")]
	public class FrameworkJavaTests
	{
		private static string TempDir ()
		{
			string dir = Path.Combine (Path.GetTempPath (), "fwjava-" + System.Guid.NewGuid ().ToString ("N"));
			Directory.CreateDirectory (dir);
			return dir;
		}

		[Fact]
		public void SaveRecordReadsBackAfterReopening ()
		{
			string saveDir = Storage.SaveDir;
			Storage.SaveDir = TempDir ();
			try {
				RecordStore.CreateRecordStore ();
				RecordStore rs = RecordStore.OpenRecordStore (0);
				int system = rs.AddRecord (4 * 1024);
				int slot = rs.AddRecord (512 * 1024);
				rs.WriteRecord (slot, new byte[] { 1, 2, 3 });
				rs.CloseRecordStore ();

				Assert.Equal (new byte[] { 1, 2, 3 }, RecordStore.ReadRecord (0, slot));
				Assert.Empty (RecordStore.ReadRecord (0, system));
				rs = RecordStore.OpenRecordStore (0);
				Assert.Equal (RecordStore.CAPACITY - 4 * 1024 - 512 * 1024 - 2 * RecordStore.GetRecordInfoSize (), rs.GetSizeAvailable ());
				Assert.Throws<IOException> (() => rs.WriteRecord (system, new byte[4 * 1024 + 1]));
			} finally {
				Directory.Delete (Storage.SaveDir, true);
				Storage.SaveDir = saveDir;
			}
		}

		[Fact]
		public void SavedPropertyKeepsItsChineseStrings ()
		{
			Property saved = new Property (1, 0, 1, 0, 0);
			saved.ints [0] = -5;
			saved.strs [0] = "新宿站";
			java.io.ByteArrayOutputStream output = new java.io.ByteArrayOutputStream ();
			saved.Serialize (output);

			Property loaded = new Property (1, 0, 1, 0, 0);
			loaded.Deserialize (new java.io.ByteArrayInputStream (output.ToByteArray ()));
			Assert.Equal (-5, loaded.ints [0]);
			Assert.Equal ("新宿站", loaded.strs [0]);
		}

		[Fact]
		public void TableArchiveGivesTheLinesOfEachTable ()
		{
			string resDir = Storage.ResDir;
			Storage.ResDir = TempDir ();
			try {
				Directory.CreateDirectory (Path.Combine (Storage.ResDir, "tables"));
				File.WriteAllText (Path.Combine (Storage.ResDir, "tables", "scr.inf"), "chip.txt\n");
				File.WriteAllText (Path.Combine (Storage.ResDir, "tables", "chip.txt"), "0\t駅\r\n1\t站\n");

				JarInflater jinf = new JarInflater (RecordStore.ReadRecord (1, 0));
				string[] index = StringUtil.LoadStringArray (jinf, "scr.inf", true);
				Assert.Equal (new[] { "chip.txt" }, index);
				Assert.Equal (new[] { "0\t駅", "1\t站" }, StringUtil.LoadStringArray (jinf, index [0], true));
				jinf.Close ();
			} finally {
				Directory.Delete (Storage.ResDir, true);
				Storage.ResDir = resDir;
			}
		}

		[Fact]
		public void RawVectorSharesTheTypedVectorsElements ()
		{
			Vector<string> typed = new Vector<string> ();
			typed.Add ("a");
			Vector raw = (Vector)typed;
			typed.Add ("b");
			Assert.Equal (2, ((Vector<object>)raw).Size ());
			raw.RemoveElementAt (0);
			Assert.Equal ("b", typed.FirstElement ());
		}

		[Fact]
		public void ReplacePutsTabSeparatedArgumentsInPlaceOfMarks ()
		{
			Assert.Equal ("A的2番线", StringUtil.Replace ("<0>的<1>番线", "A\t2"));
			Assert.Equal ("07", StringUtil.FormatString ("7", 2, '0'));
		}
	}
}
