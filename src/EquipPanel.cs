/*
 * Builds clickable item images for the equipment slots and the inventory slots and copies
 * GameState.equip and GameState.inv into them whenever the panel is enabled or an item moves. It
 * also handles the equip, unequip and sell actions offered by an item popup. Each image reports a
 * click with one integer id: an equip index as is, or an inventory index plus INV_ID_OFFSET.
 * ItemClicked stores that id in clickedItem and opens a popup whose buttons call back into this
 * panel by method name, so every action handler depends on ItemClicked having run first. Each
 * change to the arrays is followed by CalcStats, Flush, a sound and ShowItems.
 */
using UnityEngine;
using UnityEngine.UI;

public class EquipPanel : MonoBehaviour {

    public GameObject equipSlots;
    public GameObject invSlots;

    public ItemImageController itemPrefab;

    /// <summary>
    /// ShowItems indexes GameState.equip and GameState.inv using these lengths (8 and 24), so those
    /// arrays must be at least this long.
    /// </summary>
    private ItemImageController[] equipImages = new ItemImageController[8];
    private ItemImageController[] invImages = new ItemImageController[24];

    /// <summary>
    /// Id of the last clicked image, 0-7 for equip slots and 1000-1023 for inventory slots; the
    /// popup button handlers decode it again.
    /// </summary>
    private int clickedItem;

    /// <summary>
    /// Must be larger than any equip index so the two id ranges cannot overlap, and larger than any
    /// inventory index so the modulo in the handlers recovers it.
    /// </summary>
    private const int INV_ID_OFFSET = 1000;

	private void Awake() {
        
        // equipment panel
        for (int i = 0; i < equipImages.Length; i++) {
            // Slots 0-3 form a column anchored at 25% of the width and slots 4-7 a column at 75%,
            // each shifted 22 units away from the centre.
            float x = (i < 4 ? 0.25f : 0.75f); // left or right side
            int xOffset = (i < 4 ? -22 : 22); // left or right side
            // Rows step down 53 units from 80 below the top edge; for example slot 5 is row 1, so
            // y = -(80 + 53) = -133.
            int y = -(80 + (i % 4) * 53);

            ItemImageController itemImage = Instantiate(itemPrefab, equipSlots.transform.position, equipSlots.transform.rotation);
            // SetParent keeps the world transform by default, so the local scale is reset to one
            // afterwards.
            itemImage.transform.SetParent(equipSlots.transform);
            itemImage.transform.localScale = Vector3.one;
            itemImage.GetComponent<RectTransform>().anchorMin = new Vector2(x, 1);
            itemImage.GetComponent<RectTransform>().anchorMax = new Vector2(x, 1);
            itemImage.GetComponent<RectTransform>().anchoredPosition = new Vector2(xOffset, y);
            // The image gets this panel as its listener and its slot id as the parameter, which
            // matches the id format ItemClicked decodes.
            itemImage.clickListener = gameObject;
            itemImage.clickParameter = i;
            equipImages[i] = itemImage;
        }

        // inventory panel
        for (int i = 0; i < invImages.Length; i++) {
            // Six columns 48 units apart from x = -120, and rows 48 units apart downward from y =
            // 184; for example slot 13 is column 1, row 2, giving x = -72, y = 88.
            int x = -120 + ((i % 6) * 48);
            int y = 184 - (i / 6) * 48;

            ItemImageController itemImage = Instantiate(itemPrefab, invSlots.transform.position, invSlots.transform.rotation);
            itemImage.transform.SetParent(invSlots.transform);
            itemImage.transform.localScale = Vector3.one;
            itemImage.GetComponent<RectTransform>().anchorMin = new Vector2(0.5f, 0);
            itemImage.GetComponent<RectTransform>().anchorMax = new Vector2(0.5f, 0);
            itemImage.GetComponent<RectTransform>().anchoredPosition = new Vector2(x, y);
            itemImage.clickListener = gameObject;
            // The offset marks this as an inventory id, so inventory slot 5 reports 1005.
            itemImage.clickParameter = i + INV_ID_OFFSET;
            invImages[i] = itemImage;
        }
	}
    
	/// <summary>
	/// Refreshing on every enable picks up changes made while the panel was hidden.
	/// </summary>
	private void OnEnable() {
        ShowItems();
    }

    /// <summary>
    /// Empty slots are set to NONE with quality 0, so an image does not keep showing an item that
    /// has moved away.
    /// </summary>
    private void ShowItems() {
        for (int i = 0; i < equipImages.Length; i++) {
            if (GameState.equip[i] != null) {
                equipImages[i].SetType(GameState.equip[i].type, GameState.equip[i].quality);
            } else {
                equipImages[i].SetType(ItemInfo.Type.NONE, 0); // not equipped
            }
        }

        for (int i = 0; i < invImages.Length; i++) {
            if (GameState.inv[i] != null) {
                invImages[i].SetType(GameState.inv[i].type, GameState.inv[i].quality);
            } else {
                invImages[i].SetType(ItemInfo.Type.NONE, 0); // not in inv
            }
        }
    }

    /// <summary>
    /// The modulo yields the array index for both id kinds (1005 gives inventory 5, 3 gives equip
    /// 3). Clicking an empty slot opens nothing.
    /// </summary>
    public void ItemClicked(int id) {
        clickedItem = id;
        int index = clickedItem % INV_ID_OFFSET;
        ItemInfo item = (clickedItem < INV_ID_OFFSET ? GameState.equip[index] : GameState.inv[index]);
        if (item == null) return;

        // An item's equip slot is its type value minus one, so type value 1 maps to equip[0].
        // Types whose value is past the equip array have no slot.
        int equipIndex = (int)item.type - 1;

        PopupDialog popup = GameController.inst.OpenMainPopup(ItemDescription.GetLabel(item));
        popup.SetDescription(ItemDescription.GetKnownDesc(item));
        popup.SetItemImage(item.type, item.quality);
        // Equipped items compare against nothing, while inventory items compare against whatever
        // sits in their type's equip slot; types past the equip array have no slot to compare.
        if (equipIndex < GameState.equip.Length)
            ItemDescription.SetPopupDeltas(popup, GameState.equip[equipIndex], clickedItem < INV_ID_OFFSET ? null : item);
        // Artifacts get no price line and no Sell button.
        if (!item.isArtifact()) {
            popup.SetPrice("Value:  " + GameState.FormatNum(item.GetSellPrice(), false), item.isArtifact());
            popup.SetButton(0, "Sell", gameObject, "SellItem");
        }
        // Equipped items offer Unequip and inventory items offer Equip. The handler is chosen by
        // the same id test, so each handler only runs for the kind of id it expects.
        popup.SetButton(2, clickedItem < INV_ID_OFFSET ? "Unequip" : "Equip", gameObject, clickedItem < INV_ID_OFFSET ? "UnequipItem" : "EquipItem");
    }

    /// <summary>
    /// Uses clickedItem directly as the equip index. This works because the Unequip button is only
    /// offered for equip ids, which are below INV_ID_OFFSET.
    /// </summary>
    public void UnequipItem() {
        int index = clickedItem;

        // find empty slot in inventory
        int invIndex;
        // The loop stops at the first empty inventory slot and leaves invIndex equal to the length
        // when every slot is taken.
        for (invIndex = 0; invIndex < GameState.inv.Length && GameState.inv[invIndex] != null; invIndex++);
        if (invIndex >= GameState.inv.Length) {
            PopupDialog popup = GameController.inst.OpenMainPopup("Inventory Full");
            popup.SetDescription("Cannot unequip the item as the inventory is currently full.\n\nSell or equip something else from the inventory first.");
            popup.SetButton(1, "OK");
            return;
        }

        // move to inventory
        GameState.inv[invIndex] = GameState.equip[index];
        // The equip slot is cleared only after the copy, so the item ends up in exactly one place.
        GameState.equip[index] = null;
        // Stats are recomputed because the equipped set changed. The state is then flushed.
        GameState.CalcStats();
        GameState.Flush();

        GameController.inst.PlayEquipSound();
        ShowItems();
    }

    /// <summary>
    /// Swaps rather than moves: whatever sat in the type's slot, possibly null, goes into the
    /// vacated inventory slot, so equipping never needs a free inventory slot.
    /// </summary>
    public void EquipItem() {
        int index = clickedItem - INV_ID_OFFSET;
        ItemInfo item = GameState.inv[index];

        int equipIndex = (int)item.type - 1;
        // Items with no equip slot are left where they are.
        if (equipIndex >= GameState.equip.Length) return;

        // move to equip
        GameState.inv[index] = GameState.equip[equipIndex];
        GameState.equip[equipIndex] = item;
        GameState.CalcStats();
        GameState.Flush();

        GameController.inst.PlayEquipSound();
        ShowItems();
    }

    /// <summary>
    /// Looks the item up again from clickedItem. It either asks for confirmation, where Yes calls
    /// ConfirmedSell, or sells at once when confirmSell is off.
    /// </summary>
    public void SellItem() {
        int index = clickedItem % INV_ID_OFFSET;
        ItemInfo item = (clickedItem < INV_ID_OFFSET ? GameState.equip[index] : GameState.inv[index]);
        if (item == null) return;

        if (GameState.confirmSell) {
            PopupDialog popup = GameController.inst.OpenMainPopup(ItemDescription.GetLabel(item));
            popup.SetPrice("Sell for " + GameState.FormatNum(item.GetSellPrice(), false), item.isArtifact());
            // The checkbox calls DontConfirmSell with its checked state.
            popup.SetCheckbox(false, "Don't ask again", gameObject, "DontConfirmSell");
            popup.SetButton(0, "No");
            popup.SetButton(2, "Yes", gameObject, "ConfirmedSell");
        } else {
            ConfirmedSell();
        }
    }

    /// <summary>
    /// A checked box turns confirmation off. The choice is stored through SaveOptions.
    /// </summary>
    public void DontConfirmSell(bool dontConfirm) {
        GameState.confirmSell = !dontConfirm;
        GameState.SaveOptions();
    }

    /// <summary>
    /// Recomputes the slot from clickedItem and returns if that slot is now empty.
    /// </summary>
    public void ConfirmedSell() {
        int index = clickedItem % INV_ID_OFFSET;
        ItemInfo item = (clickedItem < INV_ID_OFFSET ? GameState.equip[index] : GameState.inv[index]);
        if (item == null) return;
        
        // The price is read from the item before its slot is cleared.
        GameState.coins += item.GetSellPrice();
        if (clickedItem < INV_ID_OFFSET) { // is equip slot
            GameState.equip[index] = null;
        } else { // is inventory
            GameState.inv[index] = null;
        }
        GameState.CalcStats();
        GameState.Flush();

        GameController.inst.PlayShopSound();
        ShowItems();
    }

    /// <summary>
    /// Totals the sell prices of non-artifact inventory items only; equipped items are never
    /// included. If nothing is sellable, it shows a notice that also mentions artifacts when some
    /// are present.
    /// </summary>
    public void SellAll() {
        bool hasNonArtifacts = false;
        bool hasArtifacts = false;
        long sellAllPrice = 0;
        for (int i = 0; i < GameState.inv.Length; i++) {
            ItemInfo item = GameState.inv[i];
            if (item == null) continue;

            if (item.isArtifact()) {
                hasArtifacts = true;
                continue;
            }
            hasNonArtifacts = true;
            sellAllPrice += item.GetSellPrice();
        }

        if (!hasNonArtifacts) {
            PopupDialog popup = GameController.inst.OpenMainPopup("Inventory Sell All");
            popup.SetDescription("There is nothing in the\ninventory to sell." + (hasArtifacts ? "\n\nArtifacts cannot be sold." : string.Empty));
            popup.SetButton(1, "OK");
            return;
        }

        PopupDialog popup2 = GameController.inst.OpenMainPopup("Sell All Inventory Items");
        popup2.SetPrice("Sell all for " + GameState.FormatNum(sellAllPrice, false), false);
        popup2.SetButton(0, "No");
        popup2.SetButton(2, "Yes", gameObject, "ConfirmedSellAll");
    }

    /// <summary>
    /// Recomputes over the current inventory instead of reusing the total shown, again skipping
    /// empty slots and artifacts.
    /// </summary>
    public void ConfirmedSellAll() {
        for (int i = 0; i < GameState.inv.Length; i++) {
            ItemInfo item = GameState.inv[i];
            if (item == null || item.isArtifact()) continue;

            GameState.coins += item.GetSellPrice();
            GameState.inv[i] = null;
        }
        GameState.CalcStats();
        GameState.Flush();

        GameController.inst.PlayShopSound();
        ShowItems();
    }
}
