/*
 * Registers six consumable coin products with Unity IAP and keeps the store controller once
 * initialization succeeds. Awake builds the catalog and starts initialization with this object as
 * the listener, and OnInitialized stores the controller. Start loads two UI prefabs from Resources
 * into fields. ProcessPurchase reports every purchase as complete.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;

/// <summary>
/// Buy coins.
/// </summary>
public class BuyCoins : MonoBehaviour, IStoreListener {

    /// <summary>
    /// Pairs a number of coins with a price.
    /// </summary>
    public class AddOn
    {
        public int Coins { get; set; }
        public float Price { get; set; }
    }

    GameObject buySomething;
    GameObject buyCoinsListItem;
    /// <summary>
    /// Stays null until OnInitialized runs. Initialization finishes later through the callback, so
    /// this can still be null after Awake returns.
    /// </summary>
    IStoreController storeController;

	void Start () 
	{
      buySomething = (GameObject)Resources.Load("BuySomething");
      buyCoinsListItem = (GameObject)Resources.Load("MainMenu/BuyCoinsListItem");
	}


	void Update () 
	{
	
	}

    void Awake()
    {
        var module = StandardPurchasingModule.Instance();

        var builder = ConfigurationBuilder.Instance(module);

        // Each product uses the same string as its product id and its store-specific id.
        ProductDefinition[] p = new ProductDefinition[]
        {
            new ProductDefinition ("coins1", "coins1", ProductType.Consumable),
            new ProductDefinition ("coins2", "coins2", ProductType.Consumable),
            new ProductDefinition ("coins3", "coins3", ProductType.Consumable),
            new ProductDefinition ("coins4", "coins4", ProductType.Consumable),
            new ProductDefinition ("coins5", "coins5", ProductType.Consumable),
            new ProductDefinition ("coins6", "coins6", ProductType.Consumable),
        };

        builder.AddProducts(p);

        UnityPurchasing.Initialize(this, builder);
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        storeController = controller;
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
    {
        // Complete tells Unity IAP the purchase is finished, so it is not handed to
        // ProcessPurchase again.
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product item, PurchaseFailureReason r)
    {
    }
}
