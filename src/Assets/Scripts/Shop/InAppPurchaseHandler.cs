// The game's in-app purchase front, written from its callers over OpenIAB (OnePF): Buy asks the store, whose answer
// is passed on. Here the store has no billing, so isReady stays false and every purchase fails.
using OnePF;

public static class InAppPurchaseHandler
{
	public const string SKU_ADS_FREE_UNLIMITED = "ads_free_unlimited";
	public const string SKU_BUSINESS_1 = "business_1";
	public const string SKU_NANO_PACK_AMC = "nano_pack_amc";

	public delegate void PurchaseProcessSuccededDelegate(Purchase purchase);
	public delegate void PurchaseProcessFailedDelegate(string error);
	public delegate void InventoryGottenDelegate(Inventory inventory);

	public static event PurchaseProcessSuccededDelegate OnPurchaseProcessSucceded;
	public static event PurchaseProcessFailedDelegate OnPurchaseProcessFailed;
	public static event InventoryGottenDelegate OnInventoryGottenSucces;

	private static bool _listening;
	private static bool _billingSupported;

	// True once the store said it supports billing.
	public static bool isReady => _billingSupported;

	public static void Buy(string sku)
	{
		Listen();
		OpenIAB.purchaseProduct(sku);
	}

	private static void Listen()
	{
		if (_listening)
		{
			return;
		}
		_listening = true;
		OpenIABEventManager.billingNotSupportedEvent += error => _billingSupported = false;
		OpenIABEventManager.purchaseFailedEvent += (code, error) => OnPurchaseProcessFailed?.Invoke(error);
	}
}
