/*
 * Handles gem and starter-pack purchases through OpenIAB across the Google, Amazon and iOS stores.
 * Start maps the SKUs and initialises billing. Once billing is supported, the inventory is queried
 * to fill in prices, and any purchases left over from before are credited and consumed. Purchase
 * records who to notify and starts a store purchase. A successful purchase goes through
 * ConsumePurchase and then CreditPurchase, which adds gems to GameStatistics and saves. The last
 * purpose and message target are shared by every purchase that is credited, including recovered
 * ones.
 */
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using OnePF;

public class PurchaseController : MonoBehaviour
{

	public static PurchaseController inst = null;
	/// <summary>
	/// This stays false until the store confirms billing. For Google it is set only after the
	/// inventory returns at least one valid price.
	/// </summary>
	public static bool billingSupported = false;

	public const string SKU_GEMS_100 = "com.belmerio.monsterclicker.gems100";
	public const string SKU_GEMS_350 = "com.belmerio.monsterclicker.gems350";
	public const string SKU_GEMS_900 = "com.belmerio.monsterclicker.gems900";
	public const string SKU_GEMS_2500 = "com.belmerio.monsterclicker.gems2500";
	public const string SKU_GEMS_5000 = "com.belmerio.monsterclicker.gems5000";
	public const string SKU_GEMS_10000 = "com.belmerio.monsterclicker.gems10000";
	public const string SKU_STARTER_PACK = "com.belmerio.monsterclicker.starterpack";

	public const string DEV_PAYLOAD = "XvD";

	/// <summary>
	/// Only these SKUs are mapped and queried. The starter pack has a details entry, but it is not
	/// in this list.
	/// </summary>
	public static string[] SKU_LIST = new string[] {
		SKU_GEMS_100,
		SKU_GEMS_350,
		SKU_GEMS_900,
		SKU_GEMS_2500,
		SKU_GEMS_5000,
		SKU_GEMS_10000
	};

	/// <summary>
	/// Maps each SKU to the text and gem value shown in the shop. Prices start empty and are filled
	/// in from the store inventory.
	/// </summary>
	public static Dictionary<string, Detail> details = new Dictionary<string, Detail>();

	private string googleKey;

    private string purpose;
    private GameObject msgGameObj;
    private string msgMethod;

    public class Detail {
        public string name;
        public string desc;
        public int value;
        public string price;

        public Detail(string name, string desc, int value) {
            this.name = name;
            this.desc = desc;
            this.value = value;
            this.price = string.Empty;
        }
    }

    static PurchaseController() {
		details.Add(SKU_STARTER_PACK, new Detail("Starter Pack", "6000 Gems and\n5 of each Stone", 10000));
		details.Add(SKU_GEMS_100, new Detail("100 Gems", "Get 100 Gems", 100));
		details.Add(SKU_GEMS_350, new Detail("350 Gems", "Get 350 Gems", 350));
		details.Add(SKU_GEMS_900, new Detail("900 Gems", "Get 900 Gems", 900));
		details.Add(SKU_GEMS_2500, new Detail("2500 Gems", "Get 2500 Gems", 2500));
		details.Add(SKU_GEMS_5000, new Detail("5000 Gems", "Get 5000 Gems", 5000));
        details.Add(SKU_GEMS_10000, new Detail("10000 Gems", "Get 10000 Gems", 10000));
    }

    /// <summary>
    /// Sets the static instance that other scripts use to reach this controller.
    /// </summary>
    private void Awake() {
		inst = this;
    }

	private void OnEnable() {
        OpenIABEventManager.billingSupportedEvent += OnBillingSupportedEvent;
        OpenIABEventManager.queryInventorySucceededEvent += OnQueryInventorySucceededEvent;
        OpenIABEventManager.purchaseSucceededEvent += OnPurchaseSucceededEvent;
    }

    private void Start() {
        for (int k = 0; k < SKU_LIST.Length; k++) {
            OpenIAB.mapSku(SKU_LIST[k], OpenIAB_Android.STORE_GOOGLE, SKU_LIST[k]);
        }
        for (int k = 0; k < SKU_LIST.Length; k++) {
            OpenIAB.mapSku(SKU_LIST[k], OpenIAB_Android.STORE_AMAZON, SKU_LIST[k]);
        }
        for (int k = 0; k < SKU_LIST.Length; k++) {
            OpenIAB.mapSku(SKU_LIST[k], OpenIAB_iOS.STORE, SKU_LIST[k]);
        }

        InitBilling();
    }

    /// <summary>
    /// When the app resumes before billing has been confirmed, initialisation is tried again.
    /// </summary>
    void OnApplicationPause(bool paused) {
        if (!paused && !billingSupported) {
            InitBilling();
        }
    }

    private void InitBilling() {
        Options options = new Options();
        options.checkInventory = true;
        options.verifyMode = OptionsVerifyMode.VERIFY_ONLY_KNOWN;
        // The key is kept so that CreditPurchase can later check that GetGoogleKey still returns
        // the same value.
        googleKey = GetGoogleKey();
        options.storeKeys.Add(OpenIAB_Android.STORE_GOOGLE, googleKey);
        OpenIAB.init(options);
    }

    private void OnDestroy() {
		OpenIAB.unbindService();
    }

	public static string GetGoogleKey() {
		StringBuilder key = new StringBuilder();
		key.Append("YOUR_GOOGLE_PLAY_LICENSE_KEY");
		return key.ToString();
	}

    /// <summary>
    /// Amazon and iOS are marked as supported right away. Google is left to
    /// OnQueryInventorySucceededEvent, which sets the flag only once a valid price has been seen.
    /// </summary>
    private void OnBillingSupportedEvent() {
        switch (SocialAPI.provider) {
            case SocialAPI.Provider.GOOGLE:
                OpenIAB.queryInventory(SKU_LIST);
                break;
            case SocialAPI.Provider.AMAZON:
            case SocialAPI.Provider.IOS:
                PurchaseController.billingSupported = true;
                OpenIAB.queryInventory(SKU_LIST);
                break;
        }
	}

    /// <summary>
    /// Copies store prices into details, storing a null price as an empty string. For Google,
    /// billing is enabled only if some known SKU has a valid price; otherwise a tamper event is
    /// logged with the last invalid price. If billing is enabled, every purchase still in the
    /// inventory is credited as a recovery.
    /// </summary>
    private void OnQueryInventorySucceededEvent(Inventory inventory) {
        System.String hackPrice = null;
        bool validPrice = false;
        foreach (SkuDetails detail in inventory.GetAllAvailableSkus()) {
            Detail d;
            if (details.TryGetValue(detail.Sku, out d)) {
                d.price = detail.Price;
                if (d.price == null) {
                    d.price = string.Empty;
                }
                if (ValidPrice(detail.Price)) {
                    validPrice = true;
                } else {
                    hackPrice = d.price;
                }
            }
        }
        if (!billingSupported && SocialAPI.provider == SocialAPI.Provider.GOOGLE) {
            if (validPrice) {
                billingSupported = true;
            } else {
                GameController.LogEvent("Game Tamper", "Google Purchase Tamper", hackPrice, 1);
            }
        }
        if (!billingSupported) {
			return;
		}
        foreach (Purchase p in inventory.GetAllPurchases()) {
            ConsumePurchase(p, ConsumeType.RECOVERY);
        }
	}

    /// <summary>
    /// A non-empty price is valid if it has no '0' at all or has at least one digit from 1 to 9. So
    /// "$0.99" and "Free" pass, while "0.00" and "" fail.
    /// </summary>
    private bool ValidPrice(System.String price) {
        if (price == null || price.Length == 0) {
            return false;
        }
        if (!price.Contains("0")) {
            return true;
        }
        if (Regex.IsMatch(price, @"[1-9]")) {
            return true;
        }
        return false;
	}

    /// <summary>
    /// These values are kept for ConsumePurchase. A later call overwrites them, so only the most
    /// recent target is notified.
    /// </summary>
    public void Purchase(System.String sku, System.String purpose, GameObject msgGameObj, string msgMethod) {
        this.purpose = purpose;
        this.msgGameObj = msgGameObj;
        this.msgMethod = msgMethod;
        OpenIAB.purchaseProduct(sku, DEV_PAYLOAD);
    }

	private void OnPurchaseSucceededEvent(Purchase purchase) {
        ConsumePurchase(purchase, ConsumeType.PURCHASE);
    }

    /// <summary>
    /// Only purchases whose state is 0 are handled. The product is consumed only after
    /// CreditPurchase succeeds, so an unknown SKU or a rejected one is left unconsumed and nothing
    /// is sent to the store. Banners are turned off once purchaseCount is above zero, and that
    /// count already includes a purchase just credited.
    /// </summary>
    private void ConsumePurchase(Purchase purchase, ConsumeType type) {
        if (purchase.PurchaseState != 0) {
            return;
        }
        PurchaseController.Detail detail = CreditPurchase(purchase.Sku, type);
        if (detail == null) {
            return;
        }
        OpenIAB.consumeProduct(purchase);
        GameController.inst.PlayShopSound();
        GameController.LogEvent("Gem Purchase", purpose, purchase.Sku, detail.value);
        if (GameStatistics.purchaseCount > 0) {
            GameController.inst.adverts.DisableBanners();
        }
        if (msgGameObj != null) {
            msgGameObj.SendMessage(msgMethod, SendMessageOptions.DontRequireReceiver);
        }
    }
    public enum ConsumeType {
        PURCHASE,
        RECOVERY,
        ADMOB
    }

    /// <summary>
    /// Returns null for an unknown SKU, and for a new purchase when the Google key no longer
    /// matches the one stored at init. Otherwise it credits the gems, counts the purchase, and
    /// saves both GameState and GameStatistics.
    /// </summary>
    public PurchaseController.Detail CreditPurchase(System.String sku, ConsumeType consumeType) {
        PurchaseController.Detail detail = null;
        if (!details.TryGetValue(sku, out detail)) {
            return null;
        }
        if (consumeType == ConsumeType.PURCHASE) {
            System.String sod = null;
            if (!GetGoogleKey().Equals(this.googleKey)) {
                sod = "Public Key Tamper";
            }
            if (sod != null) {
                GameController.LogEvent("Game Tamper", sod, sku, detail.value);
                return null;
            }
        }
        // The starter pack credits 6000 gems plus 5 of stones 1 to 4. Its value of 10000 is used
        // only when the purchase is logged.
        if (sku.Equals(PurchaseController.SKU_STARTER_PACK)) {
            GameStatistics.gems += 6000;
            for (int i = 1; i <= 4; i++) {
                GameStatistics.stones[i] += 5;
            }
        } else {
            GameStatistics.gems += detail.value;
        }
        // Purchases of type ADMOB are counted separately, so they don't raise purchaseCount or
        // turn off banners.
        if (consumeType == ConsumeType.ADMOB) {
            GameStatistics.admobPurchaseCount++;
        } else {
            GameStatistics.purchaseCount++;
        }
        GameState.Flush(false);
        GameStatistics.Flush();
        return detail;
	}
}
