/*
 * Caches store items under two keys. A numbered lookup builds the product id from the number, and
 * a product-id lookup registers a consumable with no number. Each new item asks the store for its
 * price once.
 */
using System.Collections.Generic;

namespace system.billing
{
	/// <summary>
	/// ゲームの課金。商品を番号か商品IDで引き、価格をストアに問い合わせ、購入をストアに頼む。
	/// 番号 1 は高速モードの定期購入、10 + n はマップのやり直し (MapData.restartCostBilling_ が n)。
	/// 商品IDで引くのはコインの商品 ("item_" + 価格 + "_case0")。
	/// </summary>
	public class MyBilling
	{
		public const int ITEM_HIGHSPEED_MODE = 1;
		public const int ITEM_MAP_RESTART = 10;

		private static MyBilling instance_;

		/// <summary>
		/// Numbered items are in both maps; product-only items (id -1) are only in the second.
		/// </summary>
		private Dictionary<int, BillingItem> itemsById_;
		private Dictionary<string, BillingItem> itemsByProduct_;

		static MyBilling()
		{
			instance_ = new MyBilling();
		}

		private MyBilling()
		{
			itemsById_ = new Dictionary<int, BillingItem>();
			itemsByProduct_ = new Dictionary<string, BillingItem>();
		}

		public static MyBilling GetInstance()
		{
			return instance_;
		}

		/// <summary>
		/// 番号の商品。無い番号なら null。
		/// </summary>
		public BillingItem GetItem(int id)
		{
			BillingItem item;
			if (itemsById_.TryGetValue(id, out item)) {
				return item;
			}
			if (id == ITEM_HIGHSPEED_MODE) {
				item = Register(id, "highspeed_mode", true);
			} else if (id >= ITEM_MAP_RESTART) {
				// Id 12 gives product restart_case2. Ids not matched here, such as 2 to 9, stay
				// null and are not cached.
				item = Register(id, "restart_case" + (id - ITEM_MAP_RESTART), false);
			}
			return item;
		}

		/// <summary>
		/// 商品IDの消費型の商品。
		/// </summary>
		public BillingItem GetItem(string productId)
		{
			BillingItem item;
			if (itemsByProduct_.TryGetValue(productId, out item)) {
				return item;
			}
			return Register(-1, productId, false);
		}

		private BillingItem Register(int id, string productId, bool subscription)
		{
			BillingItem item = new BillingItem(id, productId, subscription);
			// A missing price is kept as an empty string and is never fetched again.
			item.price_ = BillingStore.GetPrice(productId) ?? string.Empty;
			if (id != -1) {
				itemsById_[id] = item;
			}
			itemsByProduct_[productId] = item;
			return item;
		}

		/// <summary>
		/// 商品の購入をストアに頼む。
		/// </summary>
		/// <returns>支払われたか。</returns>
		public bool Purchase(BillingItem item)
		{
			return BillingStore.Purchase(item.productId_, item.subscription_);
		}
	}
}
