/*
 * Sells skins through Unity IAP. A persistent manager registers two non-consumable product IDs per
 * skin, starts store initialization, and keeps the controller the store returns in static fields.
 * BuySkin and BuySkinChance start purchases, which finish asynchronously in ProcessPurchase.
 * ProcessPurchase parses the product ID back into a skin and unlocks it through DataManager. The
 * price, purchase and restore methods each check IsInitialized first, because they have no effect
 * until OnInitialized has run.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

public class IAPManager : MonoBehaviour, IStoreListener
{
    private static IAPManager _instance;

    /// <summary>
    /// Static, so the controller set by OnInitialized is shared by every IAPManager. IsInitialized
    /// needs both this field and the extension provider to be set.
    /// </summary>
    private static IStoreController m_StoreController;
    private static IExtensionProvider m_StoreExtensionProvider;

    /// <summary>
    /// Both lists are filled by InitializePurchasing in SkinType loop order, so they have equal
    /// length and matching indexes. They stay null until that method runs.
    /// </summary>
    public static List<string> kProductsIDSkin;
    public static List<string> kProductsIDSkinChance;

    private Dictionary<string, ProductMetadata> _productsDetail;

    public Text Description;

    private bool m_IsGooglePlayStoreSelected;

    public static IAPManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<IAPManager>();
            }
            if (_instance == null)
            {
                GameObject go = new GameObject("IAP Manager");
                _instance = go.AddComponent<IAPManager>();
                _instance.InitializePurchasing();

            }

            return _instance;
        }
    }

    private void Awake()
    {
        // Keeps the manager alive across scene loads, and with it the store listener that
        // UnityPurchasing.Initialize registers.
        DontDestroyOnLoad(this);
        _productsDetail = new Dictionary<string, ProductMetadata>();

    }

    

    // Start is called before the first frame update
    void Start()
    {
        if (m_StoreController == null)
        {
            InitializePurchasing();
        }
    }


    public void InitializePurchasing()
    {
        // Returns early only once the store has answered. Until then, a repeated call rebuilds the
        // ID lists and starts a new initialization.
        if (IsInitialized())
        {
            return;
        }

        var module = StandardPurchasingModule.Instance();

        var builder = ConfigurationBuilder.Instance(module);

        kProductsIDSkin = new List<string>();
        kProductsIDSkinChance = new List<string>();

        builder.Configure<IGooglePlayConfiguration>().SetPublicKey("YOUR_GOOGLE_PLAY_PUBLIC_KEY");

        m_IsGooglePlayStoreSelected = Application.platform == RuntimePlatform.Android && module.androidStore == AndroidStore.GooglePlay;

        for (SkinType i = SkinType.Classic; i < SkinType.Max; i++)
        {
            int buyID = (int)i;
            // The two-digit format pads the enum value: value 3 gives "skin03" and
            // "skindiscount03". ProcessPurchase later parses this layout back.
            string m_SkinID = string.Format("skin{0:00}", buyID);
            string m_SkinChanceID = string.Format("skindiscount{0:00}", buyID);

            kProductsIDSkin.Add(m_SkinID);
            kProductsIDSkinChance.Add(m_SkinChanceID);

            builder.AddProduct(m_SkinID, ProductType.NonConsumable);
            builder.AddProduct(m_SkinChanceID, ProductType.NonConsumable);
        }

        // Initialization is asynchronous, and its result comes back through OnInitialized or
        // OnInitializeFailed on this object.
        UnityPurchasing.Initialize(this, builder);
    }

    public bool IsInitialized()
    {
        return m_StoreController != null && m_StoreExtensionProvider != null;
    }

    // true when the store holds a receipt for any product
    public bool HavePurchased()
    {
        if (!IsInitialized())
        {
            return false;
        }
        return kProductsIDSkin.Exists(id => m_StoreController.products.WithID(id).hasReceipt)
            || kProductsIDSkinChance.Exists(id => m_StoreController.products.WithID(id).hasReceipt);
    }

    public void BuySkin(SkinType argSkinToBuy)
    {
        int skinToBuy = (int)argSkinToBuy;
        // The list index is the enum value minus 1. This matches the build order only if
        // SkinType.Classic, the loop's first value, is 1. A value outside the range throws
        // ArgumentOutOfRangeException from the list indexer.
        skinToBuy -= 1;
        BuyProductID(kProductsIDSkin[skinToBuy]);
    }

    public void BuySkinChance(SkinType argSkinToBuy)
    {
        int skinToBuy = (int)argSkinToBuy;
        skinToBuy -= 1;
        BuyProductID(kProductsIDSkinChance[skinToBuy]);
    }

    public string GetID(SkinType argSkinToBuy,bool isChance = false)
    {
        int skinToBuy = (int)argSkinToBuy;
        skinToBuy -= 1;
        if(isChance)
        {
            return kProductsIDSkinChance[skinToBuy];
        }
        else {
            return kProductsIDSkin[skinToBuy];
        }
    }

    public string GetPrice(string ID)
    {
        if(IsInitialized() && m_StoreController.products.WithID(ID) != null)
        {
            return m_StoreController.products.WithID(ID).metadata.localizedPriceString;
        }
        else {
            // Uses fallback text from DataManager's TextList when the store is not ready or does
            // not know the ID.
            return DataManager.Instance.TextList["TXT0530"];
        }
    }

    private void BuyProductID(string productId)
    {
        if (IsInitialized())
        {
            Product product = m_StoreController.products.WithID(productId);

            // Unknown or unavailable products are ignored with no callback. Otherwise the outcome
            // arrives later in ProcessPurchase or OnPurchaseFailed.
            if (product != null && product.availableToPurchase)
            {
                m_StoreController.InitiatePurchase(product);
            }
        }
    }

    // Restore purchases previously made by this customer. Some platforms automatically restore purchases, like Google. 
    // Apple currently requires explicit purchase restoration for IAP, conditionally displaying a password prompt.
    public void RestorePurchases()
    {
        if (!IsInitialized())
        {
            return;
        }
        if (Application.platform == RuntimePlatform.IPhonePlayer ||
            Application.platform == RuntimePlatform.OSXPlayer)
        {

            IAppleExtensions apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();


            // The callback discards the result. Restored transactions are delivered to
            // ProcessPurchase like new ones, which unlocks their skins again.
            apple.RestoreTransactions((bool result) => {

            });

        }
    }

    // --- IStoreListener

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
       
        m_StoreController = controller;
        m_StoreExtensionProvider = extensions;
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        // Purchasing has failed to initialize. Check InitializationFailureReason for more information
    }

    

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        string productID = args.purchasedProduct.definition.id;

        string type;
        // The ID length picks the product family. "skin07" has 6 characters and yields "skin",
        // while the longer "skindiscount07" yields its first 12 characters, "skindiscount".
        if (productID.Length <= 6)
        {
            type = productID.Substring(0, 4);
        }
        else {
            type = productID.Substring(0, 12);
        }
        SkinType id = SkinType.Default;
        int skinInt = (int)SkinType.Max;

        if (string.Equals("skindiscount", type))
        {
            // The two digits after the prefix are the skin number, so "skindiscount07" gives 7.
            // Numbers from 1 up to one below SkinType.Max unlock that skin; other numbers unlock
            // nothing.
            int skinNumber = int.Parse(productID.Substring(12, 2));
            if(skinNumber > 0 && skinNumber < skinInt)
            {
                id = (SkinType)(skinNumber);

                DataManager.Instance.unlockSkin(id);
            }
        }
        else if (string.Equals("skin", type))
        {
            int skinNumber = int.Parse(productID.Substring(4, 2));
            if (skinNumber > 0 && skinNumber < skinInt)
            {
                id = (SkinType)(skinNumber);
                DataManager.Instance.unlockSkin(id);
            }
        }

        // Complete is returned in every case, so the store treats the transaction as finished even
        // when no skin matched.
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        // A product purchase attempt did not succeed. Check failureReason for more detail. Consider sharing 
        // this reason with the user to guide their troubleshooting actions.
    }
}
