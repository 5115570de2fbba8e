/*
 * Builds the shop screen in Awake: eight groups of four item buttons, then one gem purchase button
 * per SKU. Each time the panel is enabled, it refreshes group titles, item info, the coin and gem
 * labels, and the gem store details. Every click arrives at BuyItem with the button's
 * clickParameter. Gem ids start a store purchase; other ids check funds and inventory space, then
 * either open a confirmation popup or go straight to ConfirmedBuy. BuyItem stores the clicked item
 * and the free slot in clickedItem and invPos, which ConfirmedBuy, EquipItem and GemsBought later
 * read, so BuyItem must run before them.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class ShopPanel : MonoBehaviour
{
    public GameObject tabMenu;
    public RectTransform panelContent;
    public GameObject[] tabContents;

    public Scrollbar shopScrollbar;
    public GameObject shopContents;
    public GameObject restoreButton;
    public LayoutGroup shopLayout;
    public GameObject gemContents;

    public ShopItemController shopPrefab;
    public ShopGroupController shopGroupPrefab;

    public Text coins;
    public Text gems;

    public Sprite gemSprite;

    /// <summary>
    /// Free inventory slot found by BuyItem; ConfirmedBuy fills it and EquipItem swaps it with the
    /// equipped item.
    /// </summary>
    private int invPos = 0;

    private List<ShopGroupController> shopGroups = new List<ShopGroupController>();
    private List<ShopItemController> shopItems = new List<ShopItemController>();
    /// <summary>
    /// Index into shopItems of the last coin or artifact click; it is -1 at start and after a gem
    /// click, so GemsBought does not retry a purchase.
    /// </summary>
    private int clickedItem = -1;

    /// <summary>
    /// Gem button ids start here so BuyItem can tell them from shopItems indices; for example, the
    /// third SKU gets 2002, which maps back to SKU_LIST[2].
    /// </summary>
    private const int GEM_ID_OFFSET = 2000;
    private List<ShopItemController> gemItems = new List<ShopItemController>();

    void Awake()
    {
        // Types are cast from 1 through 8, so type value 0 gets no group; UpdateShop relies on
        // group i holding type i + 1.
        for (int i = 1; i <= 8; i++)
        {
            ItemInfo.Type type = (ItemInfo.Type) i;

            ShopGroupController group = Instantiate(shopGroupPrefab, shopContents.transform.position, shopContents.transform.rotation);
            group.transform.SetParent(shopContents.transform);
            // SetParent keeps the world transform by default, so local scale is reset to undo any
            // parent scaling.
            group.transform.localScale = Vector3.one;

            GameObject[] groupItems = new GameObject[4];

            for (int j = 1; j <= 4; j++)
            {
                ShopItemController item = Instantiate(shopPrefab, shopContents.transform.position, shopContents.transform.rotation);
                item.transform.SetParent(shopContents.transform);
                item.transform.localScale = Vector3.one;
                item.clickListener = this.gameObject;
                // The id is the item's index in shopItems before it is added, so BuyItem can index
                // shopItems directly; for example, the first item of the second group gets 4.
                item.clickParameter = shopItems.Count;

                item.SetType(type, j);
                shopItems.Add(item);

                groupItems[j - 1] = item.gameObject;
            }

            group.SetGroup(groupItems);
            // Only the eighth group receives shopLayout.
            if (i == 8) group.SetShopLayout(shopLayout);

            shopGroups.Add(group);
        }

        // gemItems is filled in SKU_LIST order, so index i in gemItems matches SKU_LIST[i] in
        // UpdateGemItems and BuyItem.
        for (int i = 0; i < PurchaseController.SKU_LIST.Length; i++)
        {
            string sku = PurchaseController.SKU_LIST[i];
            
            ShopItemController item = Instantiate(shopPrefab, gemContents.transform.position, gemContents.transform.rotation);
            item.transform.SetParent(gemContents.transform);
            item.transform.localScale = Vector3.one;
            item.clickListener = this.gameObject;
            item.clickParameter = gemItems.Count + GEM_ID_OFFSET;

            // hide starter pack
            if (sku.Equals(PurchaseController.SKU_STARTER_PACK))
            {
                // The button is hidden but still added to gemItems, which keeps the indices
                // aligned with SKU_LIST.
                item.gameObject.SetActive(false);
            }

            gemItems.Add(item);
        }
    }

    void OnEnable()
    {
        bool tabs = PurchaseController.billingSupported;
        tabMenu.SetActive(tabs);

        // The top offset depends on whether the tab menu is shown.
        panelContent.offsetMax = new Vector2(panelContent.offsetMax.x, tabs ? -126 : -88);

        // The !tabs condition skips this loop when billing is supported; without billing, only the
        // first tab's content stays visible.
        for (int i = 0; i < tabContents.Length && !tabs; i++)
        {
            tabContents[i].SetActive(i == 0);
        }

        // Resets the scroll position every time the panel opens.
        shopScrollbar.value = 1f;

        UpdateShop();
        ShowCoins();
        UpdateGemItems();
    }

    private void UpdateShop()
    {
        for (int i = 0; i < shopGroups.Count; i ++)
        {
            ItemInfo.Type type = (ItemInfo.Type) (i + 1);

            // add on some spaces to add a indent effect when items wrap;
            string str = "  " + ItemDescription.GetTypeString(type);
            shopGroups[i].SetTitle(str);
        }

        for (int i = 0; i < shopItems.Count; i ++)
        {
            // Skips entries that Unity reports as null, such as destroyed items.
            if (shopItems[i] == null) continue;

            shopItems[i].UpdateInfo();
        }
    }

    private void UpdateGemItems()
    {
        for (int i = 0; i < gemItems.Count; i++)
        {
            if (gemItems[i] == null) continue;

            string sku = PurchaseController.SKU_LIST[i];
            PurchaseController.Detail detail;
            // Without store details, such as before they are loaded, the SKU string is used as
            // both title and description, and the price is left empty.
            if (!PurchaseController.details.TryGetValue(sku, out detail)) detail = null;

            string title = "<color=#DD66FF>" + (detail != null ? detail.name : sku) + "</color>";
            string desc  = "<color=#B97C2B>" + (detail != null ? detail.desc : sku) + "</color>";
            string price = "<color=#009900>" + (detail != null ? detail.price : string.Empty) + "</color>";

            gemItems[i].SetCustom(gemSprite, title, desc, price);
        }
    }

    private void ShowCoins()
    {
        coins.text = GameState.FormatNum(GameState.coins, false);
        gems.text  = GameState.FormatNum(GameStatistics.gems, false);
    }

    public void RestorePurchases()
    {
        // Passes this object and the method name RestoredFromCloud so the loaded cloud data can be
        // delivered there.
        SocialAPI.inst.LoadData((int)GameState.playerClass, this.gameObject, "RestoredFromCloud", true);
    }

    public void RestoredFromCloud(string data)
    {
        GameState.MergeFromCloud(data);

        // anyMerged is set when at least one soldOut flag is true after the merge.
        bool anyMerged = false;
        for (int i = 0; i < GameState.soldOut.Length; i ++)
        {
            if (!GameState.soldOut[i]) continue;

            anyMerged = true;
        }

        string playerName = GameState.PlayerClassName(GameState.playerClass);
        string message = anyMerged ? "Your previous premium purchases\nfor the " + playerName + " have been restored." :
                     "No previous premium purchases\nfound for the " + playerName + ",\nso no purchases were restored.";

        PopupDialog popup = GameController.inst.OpenMainPopup("Restore Premium Purchases");
        popup.SetDescription(message);
        popup.SetButton(PopupDialog.ButtonId.OK, "OK", null, null);
    }

    public void BuyItem(int id)
    {
        if (id >= GEM_ID_OFFSET)
        {
            // Clears the pending item so that GemsBought, run after the store purchase, does not
            // call BuyItem again.
            clickedItem = -1;
            string sku = PurchaseController.SKU_LIST[id - GEM_ID_OFFSET];
            PurchaseController.inst.Purchase(sku, "MoreGemsPanel", this.gameObject, "GemsBought");
        }
        else
        {
            clickedItem = id;

            ItemInfo item = shopItems[clickedItem].item;
            if (item == null) return;

            // The coin check applies only to non-artifacts. The gem check applies only when
            // billing is unsupported, because with billing ConfirmedBuy offers a gem purchase
            // instead.
            if (!item.isArtifact() && GameState.coins < item.GetBuyPrice())
            {
                PopupDialog popup = GameController.inst.OpenMainPopup("Not Enough Coins");
                popup.SetDescription("Cannot buy the item as you do not have enough coins.");
                popup.SetButton(PopupDialog.ButtonId.OK, "OK", null, null);
                return;
            }

            if (!PurchaseController.billingSupported && item.isArtifact() && GameStatistics.gems < item.GetBuyPrice())
            {
                PopupDialog popup = GameController.inst.OpenMainPopup("Not Enough Gems");
                popup.SetDescription("Cannot buy the item as you do not have enough gems.");
                popup.SetButton(PopupDialog.ButtonId.OK, "OK", null, null);
                return;
            }

            // find free space in the inventory to place the item
            invPos = 0;
            while (invPos < GameState.inv.Length && GameState.inv[invPos] != null) invPos ++;
            
            // no space means we have to free up an item
            if (invPos >= GameState.inv.Length)
            {
                PopupDialog popup = GameController.inst.OpenMainPopup("Inventory Full");
                popup.SetDescription("Cannot buy the item as the inventory is currently full.\n\nGo to 'Items' and sell something else from the inventory first.");
                popup.SetButton(PopupDialog.ButtonId.OK, "OK", null, null);
                return;
            }

            // Artifacts always ask for confirmation; other items ask only while confirmBuy is set,
            // and only they get the "Don't ask again" checkbox.
            bool alwaysBuyAsk = item.isArtifact();
            if (alwaysBuyAsk || GameState.confirmBuy)
            {
                // Type values start at 1, so the matching equip slot is type minus 1.
                int typeIdx = (int) item.type - 1;

                PopupDialog popup = GameController.inst.OpenMainPopup(ItemDescription.GetLabel(item));
                popup.SetDescription(ItemDescription.GetUnknownDesc(item));
                popup.SetItemImage(item.type, item.quality);
                if (item.isArtifact())
                {
                    ItemDescription.SetPopupDeltas(popup, GameState.equip[typeIdx], item);
                }
                popup.SetPrice("Buy for " + GameState.FormatNum(item.GetBuyPrice(), false), item.isArtifact());
                if (!alwaysBuyAsk) popup.SetCheckbox(false, "Don't ask again", this.gameObject, "DontConfirmBuy");
                popup.SetButton(PopupDialog.ButtonId.NO, "No", null, null);
                popup.SetButton(PopupDialog.ButtonId.YES, "Yes", this.gameObject, "ConfirmedBuy");
            }
            else
            {
                ConfirmedBuy();
            }
        }
    }

    public void DontConfirmBuy(bool dontConfirm)
    {
        // A ticked checkbox means stop asking; the option is saved right away.
        GameState.confirmBuy = !dontConfirm;
        GameState.SaveOptions();
    }

    public void ConfirmedBuy()
    {
        ItemInfo item = shopItems[clickedItem].item;
        if (item == null) return;

        // With too few gems, this opens the gem popup and stops; GemsBought later reruns
        // BuyItem(clickedItem), which repeats every check and finds a fresh slot.
        if (item.isArtifact() && GameStatistics.gems < item.GetBuyPrice())
        {
            GameController.inst.OpenGemsPopup(item.GetBuyPrice(), "GemsForArtifact", this.gameObject, "GemsBought");
            return;
        }

        if (item.isArtifact())
        {
            GameStatistics.gems -= item.GetBuyPrice();
        }
        else GameState.coins -= item.GetBuyPrice();

        // The inventory gets a new ItemInfo built from the shop item's level, type and quality,
        // rather than the shop item's own object.
        GameState.inv[invPos] = new ItemInfo(item.base_level, item.type, item.quality, 0);
        GameState.CalcStats();
        // The flag passed to Flush is whether the purchase was an artifact.
        GameState.Flush(item.isArtifact());
        GameStatistics.Flush();

        GameController.inst.PlayShopSound();

        if (item.isArtifact())
        {
            // After an artifact purchase, the shop items are refreshed.
            UpdateShop();
            GameController.LogEvent("Artifact Purchase", GameState.PlayerClassName(GameState.playerClass), item.type.ToString(), item.GetBuyPrice());
        }

        ShowCoins();

        // Reads the item back from the inventory so the popup describes the new copy.
        item = GameState.inv[invPos];
        int typeIdx = (int) item.type - 1;

        PopupDialog popup = GameController.inst.OpenMainPopup(ItemDescription.GetLabel(item));
        popup.SetDescription(ItemDescription.GetKnownDesc(item));
        popup.SetItemImage(item.type, item.quality);
        ItemDescription.SetPopupDeltas(popup, GameState.equip[typeIdx], item);
        popup.SetButton(PopupDialog.ButtonId.NO, "Keep", null, null);
        popup.SetButton(PopupDialog.ButtonId.YES, "Equip", this.gameObject, "EquipItem");
    }

    public void EquipItem()
    {
        ItemInfo equipItem = GameState.inv[invPos];
        int equipNum = (int) equipItem.type - 1;
        // Types beyond the equip array have no slot, so nothing is swapped.
        if (equipNum >= GameState.equip.Length) return;

        // Swaps the items: the previously equipped item, which may be null, moves into the
        // purchased item's inventory slot.
        GameState.inv[invPos] = GameState.equip[equipNum];
        GameState.equip[equipNum] = equipItem;

        GameState.CalcStats();
        GameState.Flush(false);

        GameController.inst.PlayEquipSound();
    }

    public void GemsBought()
    {
        // Refreshes the labels first, then retries a pending item purchase that stopped for lack
        // of gems.
        ShowCoins();

        if (clickedItem >= 0)
        {
            BuyItem(clickedItem);
        }
    }
}
