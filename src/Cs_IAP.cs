/*
 * Sells nine consumable currency packs through Unity IAP and credits the player once a purchase
 * has been checked. Start runs once for the first instance and registers every id in m_productIds
 * with the store. OnInitialized then stores the controller and reads the local prices.
 * RequestBuyItem starts a purchase by index. The store answers through ProcessPurchase, which
 * validates the receipt, finds the product's index and calls PurchaseComplete. PurchaseComplete
 * adds currency, refreshes the labels, saves and logs the event. The position of an id in
 * m_productIds is the index used everywhere.
 */
using System;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;
using Firebase.Analytics;
using UnityEngine.Analytics;

public class Cs_IAP : MonoBehaviour, IStoreListener
{
    /// <summary>
    /// 상품
    /// </summary>
    #region 
    public static string[] m_productIds = { "shop_bell_1000", "shop_bell_3000", "shop_bell_6000", "shop_bell_9000", "shop_bell_12000", "shop_bell_15000", "shop_bell_20000", "shop_bell_35000", "shop_bell_50000" };
    #endregion

    /// <summary>
    /// Singleton set by the first instance's Start; other instances never set it or start the
    /// store.
    /// </summary>
    public static Cs_IAP me = null;

    //상품 정보
    public static Product[] m_List_Product = new Product[0];

    /// <summary>
    /// Localized price strings, one per entry in m_productIds, filled in OnInitialized.
    /// </summary>
    public string[] munit;

    //구매 상품 인덱스
    public static int cur_product_id = -1;

    public static IStoreController m_StoreController;   //유니티 구매 시스템
    public static IExtensionProvider m_ExtensionProvider;   //구글 구매 시스템

    /// <summary>
    /// 구입 요청
    /// </summary>
    /// <param name="index"></param>
    /// <returns></returns>
    public static bool RequestBuyItem(int index)
    {
        // Returns true once the purchase has started, not once it has succeeded. The result
        // arrives later in ProcessPurchase or OnPurchaseFailed. A null controller or an
        // out-of-range index throws, is logged, and gives false.
        cur_product_id = index;

        try
        {
            m_StoreController.InitiatePurchase(m_List_Product[index]);
            return true;
        }
        catch (Exception e)
        {
            Debug.Log(e.ToString());
        }
        return false;
    }
    
    
    /// <summary>
    /// 인앱 구매 성공
    /// </summary>
    public void PurchaseComplete()
    {
        // Maps the product index to a currency amount; for example, index 3 (shop_bell_9000) adds
        // 216. An index outside 0 to 8 adds nothing, but the labels, the save and the log below
        // still run.
        switch (cur_product_id)
        {
            case 0: Cs_Main.instance.inDia += 20; break;
            case 1: Cs_Main.instance.inDia += 60; break;
            case 2: Cs_Main.instance.inDia += 120; break;
            case 3: Cs_Main.instance.inDia += 216; break;
            case 4: Cs_Main.instance.inDia += 300; break;
            case 5: Cs_Main.instance.inDia += 390; break;
            case 6: Cs_Main.instance.inDia += 540; break;
            case 7: Cs_Main.instance.inDia += 980; break;
            case 8: Cs_Main.instance.inDia += 1500; break;
        }

        // The same total is written to the labels of all six screens, so each of those singletons
        // must exist.
        Cs_Main.instance.lbDia.text = Cs_Main.instance.inDia.ToString("n0");
        Cs_Shop.instance.lbShopDia.text = Cs_Main.instance.inDia.ToString("n0");
        Cs_Auto.instance.lbDia_Auto.text = Cs_Main.instance.inDia.ToString("n0");
        Cs_Stage2.instance.lbDia.text = Cs_Main.instance.inDia.ToString("n0");
        DS_Shop.instance.lbShopDia.text = Cs_Main.instance.inDia.ToString("n0");
        DS_Auto.instance.lbDia_Auto.text = Cs_Main.instance.inDia.ToString("n0");

        // The total is stored under the key "di" and saved right away, so it survives a restart.
        PlayerPrefs.SetInt("di", Cs_Main.instance.inDia);
        PlayerPrefs.Save();

        Send_FireBase(cur_product_id);
    }

    private void Send_FireBase(int i)
    {
        FirebaseAnalytics.LogEvent("IAP_SUC_" + m_productIds[i]);
    }

    public void Start()
    {
        // Only the first instance starts the store and is kept alive across scene loads.
        if (me == null)    //맨 처음 생성 했을때만 해줌
        {
            me = this;
            InitializeShop();
            DontDestroyOnLoad(gameObject);  //이 오브젝트를 파괴하지 않음
        }
    }

    //초기화 확인
    private bool IsInitialized()
    {
        return m_StoreController != null && m_ExtensionProvider != null;
    }

    /// <summary>
    /// 유니티 초기화 설정
    /// </summary>
    private void InitializeShop()
    {
        // Skips a second setup once both the controller and the extensions are set.
        if (IsInitialized())
        {
            return;
        }

        StandardPurchasingModule module = StandardPurchasingModule.Instance();

        ConfigurationBuilder builder = null;

        try
        {
            builder = ConfigurationBuilder.Instance(module, new IPurchasingModule[0]);
            for (int i = 0; i < m_productIds.Length; i++)
            {
                #region 
                // Each id is registered as Consumable and uses the same id on Google Play.
                builder.AddProduct(m_productIds[i], ProductType.Consumable, new IDs()
                    {
                        {m_productIds[i], GooglePlay.Name}
                    });
            #endregion
        }
            // Setup runs asynchronously and reports back through OnInitialized or
            // OnInitializeFailed.
            UnityPurchasing.Initialize(this, builder);
        }
        catch (Exception e)
        {
            Debug.Log("err:" + (module == null ? "null" : "ok") + "-" + e.Message);
        }
    }
    

    /// <summary>
    /// 초기화 실패
    /// </summary>
    /// <param name="error"></param>
    void IStoreListener.OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.Log("인앱 초기화 실패");
    }

    /// <summary>
    /// 초기화 성공
    /// </summary>
    /// <param name="controller"></param>
    /// <param name="extensions"></param>
    void IStoreListener.OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        m_StoreController = controller;
        m_ExtensionProvider = extensions;
        m_List_Product = m_StoreController.products.all;

        munit = new string[m_productIds.Length];
        for (int i = 0; i < m_productIds.Length; i++)
        {
            // Reads price i from the i-th entry of products.all and stores it beside product id i.
            munit[i] = m_List_Product[i].metadata.localizedPriceString;
        }
    }

    /// <summary>
    /// 구매 발행 처리
    /// </summary>
    /// <param name="e"></param>
    /// <returns></returns>
    PurchaseProcessingResult IStoreListener.ProcessPurchase(PurchaseEventArgs e)
    {
        bool isValid = true;
        // -1 when the store reports an id that is not in m_productIds; no reward is given in that
        // case.
        int productIndex = Array.IndexOf(m_productIds, e.purchasedProduct.definition.id);
        CrossPlatformValidator validator = new CrossPlatformValidator(GooglePlayTangle.Data(), AppleTangle.Data(), Application.identifier);

        try
        {
            IPurchaseReceipt[] receipts = validator.Validate(e.purchasedProduct.receipt);
            bool matched = false;

            foreach (IPurchaseReceipt item in receipts)
            {
                Analytics.Transaction(item.productID, e.purchasedProduct.metadata.localizedPrice, e.purchasedProduct.metadata.isoCurrencyCode, item.transactionID, null);
                // The purchase counts as valid only if at least one validated receipt names this
                // product's store-specific id. Every receipt is still sent to Analytics.
                if (item.productID == e.purchasedProduct.definition.storeSpecificId)
                {
                    matched = true;
                }
            }

            if (!matched)
            {
                Debug.Log("비정상 구매");
                isValid = false;
            }
        }
        catch (IAPSecurityException)
        {
            Debug.Log("비정상 구매");
            isValid = false;
        }
        if (isValid && productIndex >= 0)
        {
            cur_product_id = productIndex;
            this.PurchaseComplete();
        }

        // Complete is returned on every path, so the store treats the purchase as finished whether
        // or not a reward was given.
        return PurchaseProcessingResult.Complete;
    }

    /// <summary>
    /// 구매 실패
    /// </summary>
    /// <param name="i"></param>
    /// <param name="p"></param>
    void IStoreListener.OnPurchaseFailed(Product i, PurchaseFailureReason p)
    {
        Debug.Log("상품 구매 실패");
    }


}
