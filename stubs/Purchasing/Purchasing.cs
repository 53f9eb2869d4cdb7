// Stand-in for Unity IAP (UnityEngine.Purchasing; a plain stand-in: the billing service is not
// rebuilt). The store sells the products added whose id ends in a price: "shop_bell_1000" costs
// 1,000 KRW. It answers every purchase unpaid (OnPurchaseFailed) unless a test's own code sets
// UnityPurchasing.StoreAnswersPaid; then it delivers the product with an unsigned receipt
// through ProcessPurchase, where the receipt check still refuses it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable }
    public enum PurchaseProcessingResult { Complete }
    public enum PurchaseFailureReason { PaymentDeclined, ProductUnavailable }
    public enum InitializationFailureReason { NoProductsAvailable }

    public interface IPurchasingModule { }
    public interface IExtensionProvider { }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    public class StandardPurchasingModule : IPurchasingModule
    {
        static readonly StandardPurchasingModule instance = new StandardPurchasingModule();
        StandardPurchasingModule() { }
        public static StandardPurchasingModule Instance() { return instance; }
    }

    public static class GooglePlay
    {
        public const string Name = "GooglePlay";
    }

    /// <summary>Store-specific ids of one product, by store name.</summary>
    public class IDs : IEnumerable
    {
        readonly Dictionary<string, string> byStore = new Dictionary<string, string>();

        public void Add(string id, params string[] stores)
        {
            foreach (string store in stores) byStore[store] = id;
        }

        internal string For(string store) { string id; return byStore.TryGetValue(store, out id) ? id : null; }

        IEnumerator IEnumerable.GetEnumerator() { return byStore.GetEnumerator(); }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> definitions = new List<ProductDefinition>();

        ConfigurationBuilder() { }

        /// <summary>
        /// Both module arguments are ignored here; every call returns a new, empty builder.
        /// </summary>
        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest)
        {
            return new ConfigurationBuilder();
        }

        /// <summary>
        /// Only the GooglePlay entry of storeIDs is read, falling back to id, and the ProductType
        /// argument is ignored.
        /// </summary>
        public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
        {
            string storeId = storeIDs == null ? null : storeIDs.For(GooglePlay.Name);
            definitions.Add(new ProductDefinition(id, storeId ?? id));
            return this;
        }
    }

    public class ProductDefinition
    {
        internal ProductDefinition(string id, string storeSpecificId) { this.id = id; this.storeSpecificId = storeSpecificId; }
        public string id { get; private set; }
        public string storeSpecificId { get; private set; }
    }

    public class ProductMetadata
    {
        /// <summary>
        /// The currency is a fixed value: every price is shown and reported in won, whatever the
        /// device's region.
        /// </summary>
        internal ProductMetadata(decimal price)
        {
            localizedPrice = price;
            localizedPriceString = "₩" + price.ToString("#,0", CultureInfo.InvariantCulture);
            isoCurrencyCode = "KRW";
        }
        public string localizedPriceString { get; private set; }
        public decimal localizedPrice { get; private set; }
        public string isoCurrencyCode { get; private set; }
    }

    public class Product
    {
        internal Product(ProductDefinition definition, decimal price) { this.definition = definition; metadata = new ProductMetadata(price); }
        public ProductDefinition definition { get; private set; }
        public ProductMetadata metadata { get; private set; }
        /// <summary>Null until the store delivers a purchase of this product.</summary>
        public string receipt { get; internal set; }
    }

    public class ProductCollection
    {
        internal ProductCollection(Product[] all) { this.all = all; }
        public Product[] all { get; private set; }
    }

    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product purchasedProduct) { this.purchasedProduct = purchasedProduct; }
        public Product purchasedProduct { get; private set; }
    }

    public static class UnityPurchasing
    {
        const string PricePrefix = "shop_bell_";

        /// <summary>
        /// The store's answer to a purchase. False (unpaid) unless a test's own code sets it; the
        /// game, the host and no setting ever set it.
        /// </summary>
        public static bool StoreAnswersPaid { get; set; }

        /// <summary>
        /// Unlike Unity IAP, which answers asynchronously once the store replies, this calls
        /// OnInitialized or OnInitializeFailed before it returns, and prices come from the id
        /// rather than from a store catalogue.
        /// </summary>
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var products = new List<Product>();
            foreach (ProductDefinition d in builder.definitions)
            {
                decimal price;
                if (d.id.StartsWith(PricePrefix, StringComparison.Ordinal)
                    && decimal.TryParse(d.id.Substring(PricePrefix.Length), NumberStyles.None, CultureInfo.InvariantCulture, out price))
                    products.Add(new Product(d, price));
                else
                    Debug.Log("[IAP] " + d.id + " is not on sale");
            }
            if (products.Count == 0)
            {
                Debug.Log("[IAP] store failed to start: no products");
                listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
                return;
            }
            Debug.Log("[IAP] store ready: " + string.Join(", ", products.Select(p => p.definition.id + " " + p.metadata.localizedPriceString)));
            var store = new Store(listener, products.ToArray());
            listener.OnInitialized(store, store);
        }

        class Store : IStoreController, IExtensionProvider
        {
            readonly IStoreListener listener;

            public Store(IStoreListener listener, Product[] all) { this.listener = listener; products = new ProductCollection(all); }

            public ProductCollection products { get; private set; }

            /// <summary>
            /// The listener hears the outcome before this returns, unlike Unity IAP, where
            /// OnPurchaseFailed or ProcessPurchase arrive later; the value ProcessPurchase returns
            /// is ignored.
            /// </summary>
            public void InitiatePurchase(Product product)
            {
                if (product == null || Array.IndexOf(products.all, product) < 0)
                {
                    Debug.Log("[IAP] purchase refused: product not on sale");
                    listener.OnPurchaseFailed(product, PurchaseFailureReason.ProductUnavailable);
                    return;
                }
                Debug.Log("[IAP] purchase requested: " + product.definition.id + " " + product.metadata.localizedPriceString);
                if (!StoreAnswersPaid)
                {
                    Debug.Log("[IAP] purchase of " + product.definition.id + " unpaid: " + PurchaseFailureReason.PaymentDeclined);
                    listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                    return;
                }
                // Unsigned: this store holds no key, so nothing can sign the payload.
                product.receipt = "{\"Store\":\"" + GooglePlay.Name + "\",\"TransactionID\":\"" + Guid.NewGuid().ToString("N")
                    + "\",\"Payload\":\"\"}";
                Debug.Log("[IAP] purchase of " + product.definition.id + " paid, receipt " + product.receipt);
                listener.ProcessPurchase(new PurchaseEventArgs(product));
            }
        }
    }
}
