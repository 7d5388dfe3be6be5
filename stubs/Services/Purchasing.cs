// Stand-in for the engine's in-app purchasing (UnityEngine.Purchasing): initialises with the products the code
// configures and a price; every purchase is answered unpaid (OnPurchaseFailed). Only a test's own call to
// StoreStandIn.CompletePurchase completes one.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable, Subscription }
    public enum AndroidStore { GooglePlay, AmazonAppStore, NotSpecified }
    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }
    public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }
    public enum PurchaseProcessingResult { Complete, Pending }

    public interface IStoreConfiguration { }
    public interface IGooglePlayConfiguration : IStoreConfiguration { void SetPublicKey(string key); }
    public interface IStoreExtension { }
    public interface IAppleExtensions : IStoreExtension { void RestoreTransactions(Action<bool> callback); }

    public interface IExtensionProvider { T GetExtension<T>() where T : IStoreExtension; }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason);
    }

    public class ProductDefinition
    {
        public string id { get; }
        public ProductType type { get; }
        public ProductDefinition(string id, ProductType type) { this.id = id; this.type = type; }
    }

    public class ProductMetadata
    {
        public string localizedPriceString { get; }
        public ProductMetadata(string priceString) { localizedPriceString = priceString; }
    }

    public class Product
    {
        public ProductDefinition definition { get; }
        public ProductMetadata metadata { get; }
        /// <summary>
        /// Always true here; in the engine it reflects whether the store offered the product.
        /// </summary>
        public bool availableToPurchase { get { return true; } }
        public bool hasReceipt { get; internal set; }
        internal Product(ProductDefinition definition, ProductMetadata metadata) { this.definition = definition; this.metadata = metadata; }
    }

    public class ProductCollection
    {
        private readonly Product[] _all;
        internal ProductCollection(IEnumerable<Product> products) { _all = products.ToArray(); }
        public Product WithID(string id) { return _all.FirstOrDefault(p => p.definition.id == id); }
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; }
        internal PurchaseEventArgs(Product product) { purchasedProduct = product; }
    }

    public class StandardPurchasingModule
    {
        /// <summary>
        /// Fixed to Google Play; the engine reports the store the build targets.
        /// </summary>
        public AndroidStore androidStore { get { return AndroidStore.GooglePlay; } }
        public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); }
    }

    public class ConfigurationBuilder : IGooglePlayConfiguration
    {
        internal readonly List<ProductDefinition> Products = new List<ProductDefinition>();
        public static ConfigurationBuilder Instance(StandardPurchasingModule module) { return new ConfigurationBuilder(); }
        public T Configure<T>() where T : IStoreConfiguration { return (T)(object)this; }
        /// <summary>
        /// The key is ignored; the engine uses it to check Google Play receipt signatures.
        /// </summary>
        public void SetPublicKey(string key) { }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            Products.Add(new ProductDefinition(id, type));
            return this;
        }
    }

    public static class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            StoreStandIn.Controller = new StoreStandIn(listener, builder.Products);
            Debug.Log("Store: initialised with " + builder.Products.Count + " products at " + StoreStandIn.Price);
            // OnInitialized is called at once, inside Initialize, with every configured product;
            // the engine answers later from the store and may call OnInitializeFailed instead.
            listener.OnInitialized(StoreStandIn.Controller, StoreStandIn.Controller);
        }
    }

    // The store (stand-in only).
    public class StoreStandIn : IStoreController, IExtensionProvider, IAppleExtensions
    {
        // The price the store gives every product.
        public static string Price = "$0.99";
        internal static StoreStandIn Controller;

        private readonly IStoreListener _listener;

        public ProductCollection products { get; }

        internal StoreStandIn(IStoreListener listener, IEnumerable<ProductDefinition> definitions)
        {
            _listener = listener;
            products = new ProductCollection(definitions.Select(d => new Product(d, new ProductMetadata(Price))));
        }

        public void InitiatePurchase(Product product)
        {
            Debug.Log("Store: purchase of " + product.definition.id + " not paid");
            _listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
        }

        public T GetExtension<T>() where T : IStoreExtension { return (T)(object)this; }

        /// <summary>
        /// Reports success at once and restores nothing; the engine asks the App Store and replays
        /// purchases through ProcessPurchase.
        /// </summary>
        public void RestoreTransactions(Action<bool> callback) { callback(true); }

        // A test's own call: the player paid for productId; the listener's ProcessPurchase gets it.
        public static PurchaseProcessingResult CompletePurchase(string productId)
        {
            if (Controller == null) throw new InvalidOperationException("the store is not initialised");
            Product product = Controller.products.WithID(productId);
            if (product == null) throw new ArgumentException("no product " + productId);
            product.hasReceipt = true;
            Debug.Log("Store: purchase of " + productId + " completed by a test");
            return Controller._listener.ProcessPurchase(new PurchaseEventArgs(product));
        }
    }
}
