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
			new AppData ().save_ = new SaveData ();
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

		private static ItemData Item (int currency, int shopType, long price, int flag)
		{
			var item = new ItemData ();
			item.Load (new StringArrayStream (string.Join ("\t", new object[] {
				3, "道具", ItemData.CATEGORY_ITEM, ItemData.TYPE_STOCK_RECOVERY, shopType, currency, price, 1, "1,2",
				0, 1, 0, 2, 0, 0, 0, 0, 0, 0, 0, "说明", flag, 1 })));
			return item;
		}

		[Fact]
		public void ItemPriceFollowsCurrencySeasonAndRate ()
		{
			var apdat = AppData.GetInstance ();
			apdat.game_.costRates_ [1] = 80;
			Assert.Equal (120, Item (ItemData.CurrencyBilling, ItemData.ShopTypeItem, 120, 0).GetPrice ());
			var item = Item (ItemData.CurrencyMoney, ItemData.ShopTypeItem, 300, 0);
			Assert.Equal (240, item.GetPrice ());
			apdat.save_.ints [9] = 1;
			Assert.Equal (120, item.GetPrice ());
			apdat.game_.costRates_ [1] = 1;
			Assert.Equal (3, item.GetPrice ());
		}

		[Fact]
		public void StockNeverDropsBelowZeroAndFirstFindCountsOnce ()
		{
			var apdat = AppData.GetInstance ();
			var found = Item (ItemData.CurrencyMoney, ItemData.ShopTypeItem, 300, ItemData.FLAG_INIT_FIND);
			found.NewGame ();
			Assert.Equal (ItemData.STATE_FINDED, found.state_);
			Assert.Equal (0, apdat.save_.ints [35]);

			var item = Item (ItemData.CurrencyMoney, ItemData.ShopTypeItem, 300, 0);
			item.NewGame ();
			Assert.Equal (2, item.GetStock ());
			item.SubStock (5);
			Assert.Equal (0, item.GetStock ());
			Assert.Equal (ItemData.STATE_UNFINDED, item.state_);
			item.AddStock (-1);
			item.AddStock (1);
			Assert.Equal (1, item.GetStock ());
			Assert.True (item.new_);
			Assert.Equal (1, apdat.save_.ints [35]);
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
