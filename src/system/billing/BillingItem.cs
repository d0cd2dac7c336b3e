namespace system.billing
{
	/// <summary>
	/// ストアで売る商品1つ。
	/// </summary>
	public class BillingItem
	{
		/// <summary>
		/// ゲームの中での番号 (文字列で引く商品は -1)。
		/// </summary>
		public int id_;

		/// <summary>
		/// ストアの商品ID。
		/// </summary>
		public string productId_;

		/// <summary>
		/// 定期購入か (それ以外は消費型)。
		/// </summary>
		public bool subscription_;

		/// <summary>
		/// ストアが答えた表示用の価格。分からなければ空。
		/// </summary>
		public string price_;

		public BillingItem(int id, string productId, bool subscription)
		{
			id_ = id;
			productId_ = productId;
			subscription_ = subscription;
			price_ = string.Empty;
		}

		/// <summary>
		/// 表示用の価格。ストアから分からなければ空。
		/// </summary>
		public string GetPrice()
		{
			return price_;
		}

		/// <summary>
		/// 定期購入が有効か。消費型の商品は常に false。
		/// </summary>
		public bool CheckProvision()
		{
			return subscription_ && BillingStore.IsPurchased(productId_);
		}
	}
}
