// Stand-in for Unity IAP (UnityEngine.Purchasing): the store's product types.
namespace UnityEngine.Purchasing
{
    public class ProductDefinition
    {
        public string id { get; set; }
        public string storeSpecificId { get; set; }
    }

    public class ProductMetadata
    {
        public string localizedPriceString { get; set; }
        public decimal localizedPrice { get; set; }
        public string localizedTitle { get; set; }
        public string localizedDescription { get; set; }
        public string isoCurrencyCode { get; set; }
    }

    public class Product
    {
        public ProductDefinition definition { get; set; }
        public ProductMetadata metadata { get; set; }
        public bool availableToPurchase { get; set; }
        public string transactionID { get; set; }
        public string receipt { get; set; }
        public bool hasReceipt { get { return !string.IsNullOrEmpty(receipt); } }
    }
}
