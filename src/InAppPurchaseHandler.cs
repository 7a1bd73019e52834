// The game's in-app purchase front, written from its callers over OpenIAB (OnePF): the store is opened once, and its
// answers (billing supported or not, purchase succeeded or failed, inventory) are passed on as the events say.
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
	public static bool isReady
	{
		get
		{
			Listen();
			return _billingSupported;
		}
	}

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
		OpenIABEventManager.billingSupportedEvent += () => _billingSupported = true;
		OpenIABEventManager.billingNotSupportedEvent += error => _billingSupported = false;
		OpenIABEventManager.purchaseSucceededEvent += purchase => OnPurchaseProcessSucceded?.Invoke(purchase);
		OpenIABEventManager.purchaseFailedEvent += (code, error) => OnPurchaseProcessFailed?.Invoke(error);
		OpenIABEventManager.queryInventorySucceededEvent += inventory => OnInventoryGottenSucces?.Invoke(inventory);
		OpenIAB.init(new OnePF.Options());
	}
}
