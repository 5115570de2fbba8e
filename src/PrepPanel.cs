/*
 * A stone shop shown before a run, with four entries, one for each stone quality from 1 to 4.
 * Clicking an entry uses an owned stone at once, or else starts a chain of popups that call back
 * by method name. The chain runs: stones popup, then BuyQuantity, then either the gems popup
 * (whose GemsBought reopens the choice) or a confirmation whose Yes runs ConfirmedBuy and whose No
 * runs BuyAgain. clickedItem, clickedQuantity and clickedPrice carry the choice between these
 * steps. FinishPrep and GoBack leave the panel.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class PrepPanel : MonoBehaviour {

	public GameObject shopContents;
	public LayoutGroup shopLayout;
	public ShopItemController shopPrefab;
	public ShopGroupController shopGroupPrefab;

	public Text gems;

	public StonesPopup stonesPopup;

	private List<ShopItemController> shopItems = new List<ShopItemController>();
	/// <summary>
	/// Parallel tables indexed by the stones popup button: the quantity bought, and a price that
	/// BuyQuantity multiplies by 10.
	/// </summary>
	private static int[] STONE_MULTIPLIER = new int[] { 1, 5, 10, 25 };
	private static int[] STONE_PRICES = new int[] { 30, 145, 275, 650 };

	private int clickedItem;
	private int clickedQuantity;
	private int clickedPrice;

	private void Awake() {
		// Quality runs from 1 to 4, while clickParameter is the list index 0 to 3, which
		// ItemClicked passes back to BuyItem.
		for (int i = 1; i <= 4; ++i) {
			var newItem = Instantiate(shopPrefab, shopContents.transform.position, shopContents.transform.rotation);
			newItem.transform.SetParent(shopContents.transform);
			newItem.transform.localScale = Vector3.one;
			newItem.clickListener = gameObject;
			newItem.clickParameter = shopItems.Count;
			newItem.SetType(ItemInfo.Type.STONE, i);
			shopItems.Add(newItem);
		}
	}

	private void OnEnable() {
		UpdateShop();
		ShowGems();
		// Marks the layout for rebuild 0.1 s after enabling, after the entries above have
		// refreshed.
		Invoke("RebuildLayout", 0.1f);
	}

	private void RebuildLayout() {
		LayoutRebuilder.MarkLayoutForRebuild(shopContents.transform as RectTransform);
	}

	private void UpdateShop() {
		for (int i = 0; i < shopItems.Count; ++i)
			if (shopItems[i] != null)
				shopItems[i].UpdateInfo();
	}

	private void ShowGems() {
		gems.text = GameState.FormatNum(GameStatistics.gems, false);
	}

	public void ItemClicked(int id) {
		BuyItem(id);
	}

	public void BuyItem(int id) {
		clickedItem = id;
		ItemInfo item = shopItems[clickedItem].item;
		if (item == null) // Sold Out
			return;

		// An owned stone of this quality is used straight away instead of being bought.
		if (GameStatistics.stones[item.quality] > 0) {
			UseItem(item.quality);
			return;
		}

		GameController.inst.OpenPopup(stonesPopup.gameObject);
		stonesPopup.SetTitle(ItemDescription.GetLabel(item));
		stonesPopup.SetStone(item.quality);
		stonesPopup.SetPrices(STONE_PRICES, gameObject, "BuyQuantity");
	}

	public void BuyAgain() {
		BuyItem(clickedItem);
	}

	public void BuyQuantity(int buttonNum) {
		ItemInfo item = shopItems[clickedItem].item;
		if (item == null) // Sold Out
			return;

		clickedQuantity = STONE_MULTIPLIER[buttonNum];
		// For example, button 1 buys 5 stones for 10 × 145 = 1450 gems.
		clickedPrice = 10 * STONE_PRICES[buttonNum];
		// Without billing, a gem shortfall only shows a message; with billing, it opens the gems
		// popup below.
		if (!PurchaseController.billingSupported && GameStatistics.gems < clickedPrice) {
			var popup = GameController.inst.OpenMainPopup("Not Enough Gems");
			popup.SetDescription("Cannot buy the stones as you do not have enough gems.");
			popup.SetButton(1, "OK", null, null);
			return;
		}

		if (GameStatistics.gems < clickedPrice) {
			GameController.inst.OpenGemsPopup(clickedPrice, "GemsForStones", gameObject, "GemsBought");
		}
		else {
			var popup = GameController.inst.OpenMainPopup("Buy Confirmation");
			popup.SetItemImage(ItemInfo.Type.STONE, item.quality);
			popup.SetDescription("Are you sure you want\nto buy " + ItemDescription.GetLabel(item) + " <color=#009900>x " + clickedQuantity + "</color> ?");
			popup.SetPrice("Buy for " + GameState.FormatNum(clickedPrice, false), true);
			// The confirmation has no background close and a 300 s timeout; No reopens the stones
			// popup through BuyAgain.
			popup.CloseControl(false, 300f);
			popup.SetButton(0, "No", gameObject, "BuyAgain");
			popup.SetButton(2, "Yes", gameObject, "ConfirmedBuy");
		}
	}

	private void ConfirmedBuy() {
		ItemInfo item = shopItems[clickedItem].item;
		if (item == null) // Sold Out
			return;

		// Gems and stones change together and are both saved before the sound and the log event.
		GameStatistics.gems -= clickedPrice;
		GameStatistics.stones[item.quality] += clickedQuantity;
		GameStatistics.Flush();
		GameController.inst.PlayShopSound();
		GameController.LogEvent("Stone Purchase", GameState.PlayerClassName(GameState.playerClass), ((ItemInfo.Stone) item.quality).ToString().ToLower() + "_" + clickedQuantity, clickedQuantity);

		UpdateShop();
		ShowGems();
	}

	private void UseItem(int stoneNum) {
		// Consumes one owned stone, marks that quality active in GameState, and saves both stores.
		GameStatistics.stones[stoneNum]--;
		GameState.stonesActive[stoneNum] = true;
		GameState.Flush(false);
		GameStatistics.Flush();

		shopContents.GetComponent<AudioSource>().volume = GameState.effectsVolume;
		shopContents.GetComponent<AudioSource>().Play();
		UpdateShop();
	}

	public void GemsBought() {
		ShowGems();
		BuyItem(clickedItem);
	}

	public void FinishPrep() {
		GameController.inst.ability.UpdateStones();
		GameController.inst.CloseWindow();
		GameController.inst.discount.CheckDiscount();
	}

	public void GoBack() {
		// Undoes stone activation, clears the chosen class and returns to the class menu.
		GameState.RestoreActiveStones();
		GameState.Flush(false);
		GameStatistics.Flush();
		GameState.playerClass = GameState.PlayerClass.NONE;
		GameState.SaveOptions();
		GameController.inst.CloseWindow();
		GameController.inst.OpenPanel(GameController.inst.classMenu);
	}
}
