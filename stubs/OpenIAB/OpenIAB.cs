// Stand-in for OpenIAB (namespace OnePF): billing is supported, the store lists no products and every purchase fails as unpaid.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using UnityEngine;

namespace OnePF
{
	public static class OpenIAB_Android
	{
		public const string STORE_GOOGLE = "com.google.play";
	}

	public enum OptionsVerifyMode { VERIFY_SKIP }

	public class Options
	{
		public bool checkInventory;
		public string[] prefferedStoreNames;
		public OptionsVerifyMode verifyMode;
		public Dictionary<string, string> storeKeys = new Dictionary<string, string>();
	}

	public class SkuDetails
	{
		public string Sku { get; internal set; }
		public string Price { get; internal set; }
		public string CurrencyCode { get; internal set; }
		public string PriceValue { get; internal set; }
	}

	public class Purchase
	{
		public string Sku { get; internal set; }
		public string OriginalJson { get; internal set; }
		public string Signature { get; internal set; }
	}

	public class Inventory
	{
		private readonly List<SkuDetails> _skus = new List<SkuDetails>();

		public List<SkuDetails> GetAllAvailableSkus() { return new List<SkuDetails>(_skus); }
	}

	/// <summary>Answers come as events of OpenIABEventManager on a later frame, as from a store.</summary>
	public static class OpenIAB
	{
		private static Options _options;
		private static readonly Dictionary<string, string> _storeSkus = new Dictionary<string, string>();
		private static int _orders;

		public static GameObject EventManager { get; internal set; }

		/// <summary>Stand-in only, set by tests alone: when true a purchase is paid and comes back with a signed receipt.</summary>
		public static bool TestPurchasesPaid { get; set; }

		/// <summary>
		/// The options are kept only to mark billing as started: store keys, preferred stores and
		/// verify mode are ignored. Billing is always reported as supported, while the real library
		/// asks the store and may raise billingNotSupportedEvent.
		/// </summary>
		public static void init(Options options)
		{
			_options = options;
			Later(() => OpenIABEventManager.RaiseBillingSupported());
		}

		public static void mapSku(string sku, string storeName, string storeSku)
		{
			// Only Google Play mappings are kept, while the real call maps a SKU for any store
			// name.
			if (storeName == OpenIAB_Android.STORE_GOOGLE) _storeSkus[sku] = storeSku;
		}

		public static void queryInventory(string[] inAppSkus)
		{
			if (_options == null) { Later(() => OpenIABEventManager.RaiseQueryInventoryFailed("Billing not initialized")); return; }
			// The SKUs asked for are ignored, and the inventory always comes back empty.
			Later(() => OpenIABEventManager.RaiseQueryInventorySucceeded(new Inventory()));
		}

		public static void purchaseProduct(string sku, string developerPayload = "")
		{
			if (_options == null) { Later(() => OpenIABEventManager.RaisePurchaseFailed(-1, "Billing not initialized")); return; }
			if (!TestPurchasesPaid)
			{
				Debug.Log("[OpenIAB] purchase of " + sku + " not paid");
				Later(() => OpenIABEventManager.RaisePurchaseFailed(1, "Purchase not paid"));
				return;
			}
			_orders++;
			string json = JsonConvert.SerializeObject(new Dictionary<string, object>
			{
				{ "orderId", "GPA.STANDIN-" + _orders },
				{ "productId", _storeSkus.TryGetValue(sku, out string storeSku) ? storeSku : sku },
				{ "purchaseTime", DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() },
				{ "purchaseState", 0 },
				{ "developerPayload", developerPayload ?? "" },
				{ "purchaseToken", "token-" + Guid.NewGuid().ToString("N") }
			});
			var purchase = new Purchase { Sku = sku, OriginalJson = json, Signature = StoreReceipt.Sign(json) };
			Later(() => OpenIABEventManager.RaisePurchaseSucceeded(purchase));
		}

		/// <summary>Only a purchase this store signed can be consumed.</summary>
		public static void consumeProduct(Purchase purchase)
		{
			if (purchase != null && StoreReceipt.IsSigned(purchase.OriginalJson, purchase.Signature))
			{
				Later(() => OpenIABEventManager.RaiseConsumePurchaseSucceeded(purchase));
			}
			else
			{
				Later(() => OpenIABEventManager.RaiseConsumePurchaseFailed("Item not owned"));
			}
		}

		private static void Later(Action answer)
		{
			OpenIABEventManager manager = EventManager == null ? null : EventManager.GetComponent<OpenIABEventManager>();
			if (manager == null || !manager.isActiveAndEnabled)
			{
				Debug.LogWarning("[OpenIAB] no event manager: the store's answer is lost");
				return;
			}
			manager.StartCoroutine(NextFrame(answer));
		}

		private static IEnumerator NextFrame(Action answer)
		{
			yield return null;
			answer();
		}
	}

	/// <summary>Stand-in only: the receipt signature is Base64 of the SHA-256 of the receipt's UTF-8 text; the server stand-in checks it.</summary>
	internal static class StoreReceipt
	{
		public static string Sign(string json)
		{
			using (SHA256 sha = SHA256.Create()) return Convert.ToBase64String(sha.ComputeHash(Encoding.UTF8.GetBytes(json ?? "")));
		}

		public static bool IsSigned(string json, string signature) { return json != null && signature == Sign(json); }
	}
}
