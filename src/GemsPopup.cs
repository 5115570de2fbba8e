/*
 * Shows how many more gems a purchase needs and lists the gem pack prices. It starts purchases
 * through PurchaseController and closes itself once the balance covers the need. SetRequire must
 * be called first: it stores the caller's object and method name so that, when the popup exits
 * after at least one purchase, the caller is notified through SendMessage.
 */
using UnityEngine.EventSystems;
using UnityEngine;
using UnityEngine.UI;

public class GemsPopup : MonoBehaviour, IPointerDownHandler {

    public Text desc;
    public Sprite gemSprite;
    public ItemImageController[] images;
    public Text[] prices;

    private string purpose;
    private GameObject msgGameObj;
    private string msgMethod;
    /// <summary>
    /// Matched by position to the images and prices arrays; SetRequire reads one entry per price,
    /// so prices must not be longer than this list.
    /// </summary>
    private static string[] SKU_OPTIONS = new string[] {
        "com.belmerio.monsterclicker.gems100",
        "com.belmerio.monsterclicker.gems350",
        "com.belmerio.monsterclicker.gems900",
        "com.belmerio.monsterclicker.gems2500",
        "com.belmerio.monsterclicker.gems5000",
        "com.belmerio.monsterclicker.gems10000"
    };
    
    private long needGems;
    private bool boughtSome;

    public void SetRequire(long gems, string purp, GameObject obj, string method) {
        purpose = purp;
        needGems = gems;
        msgGameObj = obj;
        msgMethod = method;
        boughtSome = false;

        UpdateDesc();

        for (int i = 0; i < prices.Length; i++) {
            images[i].SetSprite(gemSprite);
            PurchaseController.Detail priceObj;
            // A pack with no loaded purchase detail keeps whatever price text it already had.
            if (!PurchaseController.details.TryGetValue(SKU_OPTIONS[i], out priceObj)) continue;
            prices[i].text = "<color=#009900>" + (priceObj != null ? priceObj.price : string.Empty ) + "</color>";
        }
    }

    private void UpdateDesc() {
        // For example, needing 500 while holding 420 shows "Need 80 more gems"; a difference of
        // exactly 1 uses the singular.
        long val = needGems - GameStatistics.gems;
        desc.text = "Need " + (val == 1 ? "1 more gem" : val + " more gems");
    }

    public void BuyGems(string sku) {
        PurchaseController.inst.Purchase(sku, purpose, gameObject, "GemsBought");
    }

    /// <summary>
    /// Called back by name after a purchase. The dialog closes once enough gems are held; otherwise
    /// only the text is updated.
    /// </summary>
    public void GemsBought() {
        boughtSome = true;

        if (GameStatistics.gems >= needGems) {
            ExitDialog();
        } else {
            UpdateDesc();
        }
    }

    public void ExitDialog() {
        GameController.inst.CloseWindow();
        // The caller is notified only if something was bought, even when the balance is still
        // short.
        if (boughtSome && msgGameObj != null) {
            msgGameObj.SendMessage(msgMethod);
        }
    }

    /// <summary>
    /// Any press on this popup's own area closes it.
    /// </summary>
    public void OnPointerDown(PointerEventData eventData) {
        ExitDialog();
    }
}
