// Stand-in for OpenIAB's OpenIABEventManager (namespace OnePF): the object the store answers through, and the events it raises.
using System;
using UnityEngine;

namespace OnePF
{
	public class OpenIABEventManager : MonoBehaviour
	{
		public static event Action billingSupportedEvent;
		public static event Action<string> billingNotSupportedEvent;
		public static event Action<Inventory> queryInventorySucceededEvent;
		public static event Action<string> queryInventoryFailedEvent;
		public static event Action<Purchase> purchaseSucceededEvent;
		public static event Action<int, string> purchaseFailedEvent;
		public static event Action<Purchase> consumePurchaseSucceededEvent;
		public static event Action<string> consumePurchaseFailedEvent;
		/// <summary>
		/// Nothing in this stub raises the restore events or billingNotSupportedEvent, while the
		/// real manager raises them from the store's native messages.
		/// </summary>
		public static event Action restoreSucceededEvent;
		public static event Action<string> restoreFailedEvent;
		public static event Action<string> transactionRestoredEvent;

		private void Awake()
		{
			gameObject.name = "OpenIABEventManager";
			OpenIAB.EventManager = gameObject;
			DontDestroyOnLoad(gameObject);
		}

		/// <summary>The manager lives as long as the game; when the game is torn down its listeners go with it.</summary>
		private void OnDestroy()
		{
			if (OpenIAB.EventManager != (object)gameObject) return;
			OpenIAB.EventManager = null;
			billingSupportedEvent = null;
			billingNotSupportedEvent = null;
			queryInventorySucceededEvent = null;
			queryInventoryFailedEvent = null;
			purchaseSucceededEvent = null;
			purchaseFailedEvent = null;
			consumePurchaseSucceededEvent = null;
			consumePurchaseFailedEvent = null;
			restoreSucceededEvent = null;
			restoreFailedEvent = null;
			transactionRestoredEvent = null;
		}

		internal static void RaiseBillingSupported() { billingSupportedEvent?.Invoke(); }
		internal static void RaiseQueryInventorySucceeded(Inventory inventory) { queryInventorySucceededEvent?.Invoke(inventory); }
		internal static void RaiseQueryInventoryFailed(string error) { queryInventoryFailedEvent?.Invoke(error); }
		internal static void RaisePurchaseSucceeded(Purchase purchase) { purchaseSucceededEvent?.Invoke(purchase); }
		internal static void RaisePurchaseFailed(int code, string error) { purchaseFailedEvent?.Invoke(code, error); }
		internal static void RaiseConsumePurchaseSucceeded(Purchase purchase) { consumePurchaseSucceededEvent?.Invoke(purchase); }
		internal static void RaiseConsumePurchaseFailed(string error) { consumePurchaseFailedEvent?.Invoke(error); }
	}
}
