// Stand-in for the platform's billing store (the app store's in-app purchase service). It knows
// no prices and answers every purchase as unpaid; only a test's own call to Grant may make the
// next purchase of a product succeed. It keeps the last purchase asked for (the host prints it).
using System.Collections.Generic;

namespace system.billing
{
	public static class BillingStore
	{
		private static readonly HashSet<string> granted_ = new HashSet<string>();
		private static readonly HashSet<string> subscribed_ = new HashSet<string>();

		/// <summary>
		/// The last purchase asked for: "purchase ID" or "subscribe ID".
		/// </summary>
		public static string LastRequest = string.Empty;

		/// <summary>
		/// The store's price text for a product: none is known, so empty.
		/// </summary>
		public static string GetPrice(string productId)
		{
			return string.Empty;
		}

		/// <summary>
		/// Buys a product: unpaid unless a test granted it. A paid subscription stays active.
		/// </summary>
		public static bool Purchase(string productId, bool subscription)
		{
			LastRequest = (subscription ? "subscribe " : "purchase ") + productId;
			if (!granted_.Remove(productId)) {
				return false;
			}
			if (subscription) {
				subscribed_.Add(productId);
			}
			return true;
		}

		/// <summary>
		/// Whether a subscription is active.
		/// </summary>
		public static bool IsPurchased(string productId)
		{
			return subscribed_.Contains(productId);
		}

		/// <summary>
		/// For tests only: the next purchase of this product is paid.
		/// </summary>
		public static void Grant(string productId)
		{
			granted_.Add(productId);
		}

		/// <summary>
		/// For tests only: forgets all grants and subscriptions.
		/// </summary>
		public static void Reset()
		{
			granted_.Clear();
			subscribed_.Clear();
		}
	}
}
