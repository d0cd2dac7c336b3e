using data;
using ext.util;
using java.io;
using main;
using Xunit;

namespace tests
{
	public class DataTests
	{
		public DataTests ()
		{
			new AppData ();
		}

		[Fact]
		public void MailRowIsReadInColumnOrder ()
		{
			var mail = new MailData ();
			mail.Load (new StringArrayStream ("7\t开业\t2\t3\t5\t1,2/3\t第一行\\n第二行\t\t1\t1"));
			Assert.Equal (7, mail.id_);
			Assert.Equal ("开业", mail.name_);
			Assert.Equal (MailData.TypeNews, mail.type_);
			Assert.Equal (new[] { new[] { 1, 2 }, new[] { 3 } }, mail.script_);
			Assert.Equal ("第一行\n第二行", mail.text_);
			Assert.True (mail.Check (MailData.FLAG_READ_DELETE));
			Assert.True (mail.share_);
		}

		[Fact]
		public void EventCountsGoToTheirOwnStreamOnly ()
		{
			var shared = new EventData ();
			shared.Load (new StringArrayStream ("1\t1\t\t\t1"));
			var own = new EventData ();
			own.Load (new StringArrayStream ("2\t0\t\t\t0"));
			shared.execNum_ = 3;
			own.execNum_ = 5;

			var save = new ByteArrayOutputStream ();
			var share = new ByteArrayOutputStream ();
			foreach (var e in new[] { shared, own }) {
				e.Serialize (save);
				e.SerializeShare (share);
			}
			shared.NewGame ();
			own.NewGame ();
			var saveIn = new ByteArrayInputStream (save.ToByteArray ());
			var shareIn = new ByteArrayInputStream (share.ToByteArray ());
			foreach (var e in new[] { shared, own }) {
				e.Deserialize (saveIn);
				e.DeserializeShare (shareIn);
			}

			Assert.Equal (3, shared.execNum_);
			Assert.Equal (5, own.execNum_);
			Assert.Equal (-1, saveIn.Read ());
			Assert.Equal (-1, shareIn.Read ());
		}
	}
}
