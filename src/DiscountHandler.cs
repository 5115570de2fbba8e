/*
 * Offers a half-price item for a random equipment slot not holding an artifact after repeated
 * deaths, and sells it for gems. The chosen item and price persist in fields so that the Yes
 * callback and the gem-purchase callback can reuse them.
 */
using System.Collections.Generic;
using UnityEngine;

public class DiscountHandler : MonoBehaviour {

	ItemInfo discountItem;
	long discountPrice;

	public void CheckDiscount () {
		// The offer needs at least three deaths and three more since the last offer, then a 25%
		// roll; an offer at 5 deaths makes 8 the next chance.
		if (GameState.death_count >= 3 && GameState.death_count >= GameState.offer_death_count + 3 && Random.Range(0, 100) < 25) {
			GameState.offer_death_count = GameState.death_count;
			GameState.Flush(false);
			OfferDiscount();
		}
	}

	public void OfferDiscount () {
		List<ItemInfo.Type> slots = new List<ItemInfo.Type>();
		for (int i = 0; i < GameState.equip.Length; i++) {
			if (GameState.equip[i] == null || !GameState.equip[i].isArtifact()) {
				// Slot index i maps to item type i + 1, and type - 1 maps it back.
				slots.Add((ItemInfo.Type)(i + 1));
			}
		}
		if (slots.Count == 0) {
			return;
		}
		ItemInfo.Type offer = slots[Random.Range(0, slots.Count)];
		discountItem = new ItemInfo((int)GameState.level, offer, 4, 0);
		ShowDiscount();
	}

	void ShowDiscount () {
		float discountPercent = 50f;
		// For example, a buy price of 1001 becomes 500.5 and floors to 500.
		discountPrice = (long)Mathf.Floor(discountItem.GetBuyPrice() * (1f - (discountPercent / 100f)));
		// Without billing support, no popup opens while gems are short.
		if (!PurchaseController.billingSupported && ((long)GameStatistics.gems) < discountPrice) {
			return;
		}
		int index = (int)discountItem.type - 1;
		string newTitle = "<color=#dd66ff>Special " + discountPercent + "% Discount</color>";
		PopupDialog popup = GameController.inst.OpenMainPopup(newTitle);
		popup.SetDescription(ItemDescription.GetLabel(discountItem) + "\n" + ItemDescription.GetUnknownDesc(discountItem));
		popup.SetItemImage(discountItem.type, discountItem.quality);
		ItemDescription.SetPopupDeltas(popup, GameState.equip[index], discountItem);
		popup.SetPrice("Buy for discount price of " + GameState.FormatNum(discountPrice, false), true);
		popup.SetButton(0, "No", null, null);
		popup.SetButton(2, "Yes", this.gameObject, "BuyDiscount");
	}

	public void BuyDiscount () {
		// If gems are short, the gem popup opens and is given GemsBought to call back.
		if (((long)GameStatistics.gems) < discountPrice) {
			GameController.inst.OpenGemsPopup(discountPrice, "GemsForDiscount", this.gameObject, "GemsBought");
			return;
		}
		int index = (int)discountItem.type - 1;
		GameStatistics.gems -= discountPrice;
		GameState.equip[index] = discountItem;
		GameState.CalcStats();
		GameState.Flush(true);
		GameStatistics.Flush();
		GameController.inst.player.UpdateHUD();
		GameController.inst.PlayShopSound();
		GameController.LogEvent("Discount Purchase", GameState.PlayerClassName(GameState.playerClass), discountItem.type.ToString(), discountPrice);
	}

	public void GemsBought () {
		GameController.inst.player.UpdateHUD();
		ShowDiscount();
	}
}
