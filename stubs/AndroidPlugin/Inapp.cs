// Stand-in for the AndroidPlugin native plugin (not here): Inapp, the store's billing. No store is reached, so a
// purchase answers unpaid: Inapp_onPurchase gets a purchase that is not verified and not purchased, and the game
// gives nothing. Only a test's own code may set testPaid; then a purchase of an added product is verified and
// purchased (purchaseState "1"; the game reads "0" as refunded and "2" as cancelled), and kept until consumed:
// loadPurchaseDetails reports the kept ones (restore). loadProductDetails reports the added products with a
// price and a title.
using System.Collections.Generic;

namespace AndroidPlugin
{
	public static class Inapp
	{
		public class ProductDetails
		{
			public string productId;
			public string price;
			public string title;
		}

		public class PurchaseDetails
		{
			public bool verified;
			public string purchaseState;
			public string productId;
			public string purchaseToken;
		}

		const string NOT_PURCHASED = "0";
		const string PURCHASED = "1";

		/// <summary>Test switch: purchases are paid. Off by default; nothing but a test's own code sets it.</summary>
		public static bool testPaid;

		/// <summary>The price every product is reported with.</summary>
		public const string PRICE = "$0.99";

		public static readonly List<string> products = new List<string>();
		/// <summary>Every purchase reported to the game, paid or not, in order.</summary>
		public static readonly List<PurchaseDetails> purchases = new List<PurchaseDetails>();
		/// <summary>The paid purchases not consumed: what a restore brings back.</summary>
		public static readonly List<PurchaseDetails> owned = new List<PurchaseDetails>();
		public static readonly List<string> consumed = new List<string>();

		static int tokens;

		public static void addProduct(string productId)
		{
			if (!products.Contains(productId))
				products.Add(productId);
		}

		public static void loadProductDetails()
		{
			List<ProductDetails> data = new List<ProductDetails>();
			foreach (string id in products)
			{
				ProductDetails d = new ProductDetails();
				d.productId = id;
				d.price = PRICE;
				d.title = id;
				data.Add(d);
			}
			Core.send(h => h.Inapp_onProductDetails(data));
		}

		public static void purchaseItem(string productId, string developerPayload)
		{
			PurchaseDetails p = new PurchaseDetails();
			p.productId = productId;
			string why = null;
			if (!testPaid)
				why = "not paid";
			else if (!products.Contains(productId))
				why = "unknown product";
			else if (owned.Exists(x => x.productId == productId))
				why = "already owned";
			if (why == null)
			{
				p.verified = true;
				p.purchaseState = PURCHASED;
				p.purchaseToken = "token." + productId + "." + (++tokens);
				owned.Add(p);
			}
			else
			{
				p.verified = false;
				p.purchaseState = NOT_PURCHASED;
			}
			purchases.Add(p);
			Core.print("Inapp.purchaseItem(" + productId + ", " + developerPayload + "): " + (why == null ? "paid" : why));
			Core.send(h => h.Inapp_onPurchase(p));
		}

		public static void loadPurchaseDetails()
		{
			List<PurchaseDetails> data = new List<PurchaseDetails>(owned);
			Core.print("Inapp.loadPurchaseDetails(): " + data.Count + " purchase(s)");
			Core.send(h => h.Inapp_onPurchaseDetails(data));
		}

		public static void consumePurchase(string purchaseToken)
		{
			int i = owned.FindIndex(x => x.purchaseToken == purchaseToken);
			if (i < 0)
			{
				Core.print("Inapp.consumePurchase(" + purchaseToken + "): no such purchase");
				return;
			}
			owned.RemoveAt(i);
			consumed.Add(purchaseToken);
			Core.print("Inapp.consumePurchase(" + purchaseToken + ")");
		}

		internal static void reset()
		{
			testPaid = false;
			products.Clear();
			purchases.Clear();
			owned.Clear();
			consumed.Clear();
			tokens = 0;
		}
	}
}
