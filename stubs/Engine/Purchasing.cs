// Stand-in for Unity IAP (UnityEngine.Purchasing): the store's types and the store. Initialize answers on the next
// frame with the builder's products, priced from the store's catalogue. The store is billing: every purchase
// answers as unpaid (OnPurchaseFailed, PaymentDeclined); only a test's own call (ApproveNextPurchaseForTest) makes
// the next one pay, and then ProcessPurchase gets the product with its transaction and receipt.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable, Subscription }

    public enum PurchaseProcessingResult { Complete, Pending }

    public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }

    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }

    public class ProductDefinition
    {
        public ProductDefinition(string id, string storeSpecificId, ProductType type)
        {
            this.id = id;
            this.storeSpecificId = storeSpecificId;
            this.type = type;
        }

        public string id { get; private set; }
        public string storeSpecificId { get; private set; }
        public ProductType type { get; private set; }
    }

    public class ProductMetadata
    {
        public string localizedPriceString { get; set; } = string.Empty;
        public decimal localizedPrice { get; set; }
        public string isoCurrencyCode { get; set; } = string.Empty;
    }

    public class Product
    {
        public ProductDefinition definition { get; internal set; }
        public ProductMetadata metadata { get; internal set; } = new ProductMetadata();
        public bool availableToPurchase { get; internal set; } = true;
        public string transactionID { get; internal set; }
        public string receipt { get; internal set; }
    }

    public class ProductCollection
    {
        private readonly Product[] products;
        internal ProductCollection(IEnumerable<Product> products) { this.products = products.ToArray(); }
        public Product[] all { get { return products; } }
        public Product WithID(string id) { return products.FirstOrDefault(p => p.definition.id == id); }
    }

    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product product) { purchasedProduct = product; }
        public Product purchasedProduct { get; private set; }
    }

    public interface IExtensionProvider { }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(string productId);
        void InitiatePurchase(Product product);
        void ConfirmPendingPurchase(Product product);
    }

    public interface IStoreListener
    {
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
    }

    public interface IPurchasingModule { }

    public class StandardPurchasingModule : IPurchasingModule
    {
        public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> products = new List<ProductDefinition>();

        /// <summary>
        /// The modules are ignored; in Unity IAP they pick the store that the builder configures.
        /// </summary>
        public static ConfigurationBuilder Instance(IPurchasingModule module, params IPurchasingModule[] modules) { return new ConfigurationBuilder(); }

        public ConfigurationBuilder AddProducts(IEnumerable<ProductDefinition> definitions)
        {
            products.AddRange(definitions);
            return this;
        }
    }

    public static class UnityPurchasing
    {
        /// <summary>The store's catalogue: the price of each product id it sells, in euros.</summary>
        private static readonly Dictionary<string, decimal> catalogue = new Dictionary<string, decimal>
        {
            { "coins1", 1.99m }, { "coins2", 2.99m }, { "coins3", 4.99m }, { "coins4", 9.99m }, { "coins5", 19.99m }, { "coins6", 49.99m },
            { "coins1_special1", 0.99m }, { "coins2_special1", 1.49m }, { "coins3_special1", 2.49m },
            { "coins4_special1", 4.99m }, { "coins5_special1", 9.99m }, { "coins6_special1", 24.99m },
        };

        private static int approvedPurchases;

        /// <summary>Tests only: the next purchase is paid.</summary>
        public static void ApproveNextPurchaseForTest() { approvedPurchases++; }

        internal static bool TakeApproval()
        {
            if (approvedPurchases == 0)
                return false;
            approvedPurchases--;
            return true;
        }

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var products = builder.products.Select(d => Priced(new Product { definition = d })).ToList();
            World.NextFrame.Add(() =>
            {
                if (products.Any(p => p.availableToPurchase))
                    listener.OnInitialized(new StoreController(listener, new ProductCollection(products)), new ExtensionProvider());
                else
                    listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
            });
        }

        private static Product Priced(Product product)
        {
            decimal price;
            // Prices here are fixed euros from the catalogue, in German number format; Unity IAP
            // fills the metadata from the store, in the player's own currency and locale.
            product.availableToPurchase = catalogue.TryGetValue(product.definition.storeSpecificId, out price);
            if (product.availableToPurchase)
            {
                product.metadata = new ProductMetadata
                {
                    localizedPrice = price,
                    localizedPriceString = price.ToString("0.00", CultureInfo.GetCultureInfo("de-DE")) + " \u20ac",
                    isoCurrencyCode = "EUR",
                };
            }
            return product;
        }

        private class ExtensionProvider : IExtensionProvider { }

        private class StoreController : IStoreController
        {
            private readonly IStoreListener listener;

            public StoreController(IStoreListener listener, ProductCollection products)
            {
                this.listener = listener;
                this.products = products;
            }

            public ProductCollection products { get; private set; }

            public void InitiatePurchase(string productId)
            {
                InitiatePurchase(products.WithID(productId) ?? new Product { definition = new ProductDefinition(productId, productId, ProductType.Consumable), availableToPurchase = false });
            }

            public void InitiatePurchase(Product product)
            {
                World.NextFrame.Add(() =>
                {
                    if (!product.availableToPurchase)
                    {
                        Debug.Log("Store: the product " + product.definition.id + " is not sold here");
                        listener.OnPurchaseFailed(product, PurchaseFailureReason.ProductUnavailable);
                    }
                    else if (!TakeApproval())
                    {
                        Debug.Log("Store: the payment for " + product.definition.id + " was declined");
                        listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                    }
                    else
                    {
                        product.transactionID = System.Guid.NewGuid().ToString("N");
                        // This receipt has no Payload field, unlike Unity IAP's unified receipt,
                        // so receipt validation has nothing from the store to check.
                        product.receipt = "{\"Store\":\"StandIn\",\"TransactionID\":\"" + product.transactionID + "\"}";
                        if (listener.ProcessPurchase(new PurchaseEventArgs(product)) == PurchaseProcessingResult.Complete)
                            Debug.Log("Store: the purchase of " + product.definition.id + " is complete");
                    }
                });
            }

            /// <summary>The game confirms a pending purchase once it has delivered it.</summary>
            public void ConfirmPendingPurchase(Product product)
            {
                // Only logs; Unity IAP would finish the pending transaction with the store, and
                // until then the store would deliver it again on the next start.
                Debug.Log("Store: the purchase of " + product.definition.id + " is complete");
            }
        }
    }
}
