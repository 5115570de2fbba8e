using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// One shop row: image, title, description and price; a pointer-down sends "BuyItem" with
/// clickParameter to clickListener.
/// </summary>
public class ShopItemController : MonoBehaviour, IPointerDownHandler {

	public ItemImageController image;
	public Text title;
	public Text desc;
	public Text price;
	public Image priceIcon;
	public Sprite coinSprite;
	public Sprite gemSprite;
	public GameObject clickListener;
	public int clickParameter;
	[HideInInspector]
	public ItemInfo item;

	private ItemInfo.Type type;
	private int quality;

	public void SetType(ItemInfo.Type type, int quality) {
		this.type = type;
		this.quality = quality;
		image.SetType(type, quality);
	}

	/// <summary>
	/// Makes the offer afresh for the current player level.
	/// </summary>
	public void UpdateInfo() {
		item = new ItemInfo(GameState.level, type, quality, 0);
		title.text = ItemDescription.GetLabel(item);
		priceIcon.gameObject.SetActive(true);
		if (type == ItemInfo.Type.STONE) {
			bool owned = GameStatistics.stones[quality] > 0;
			bool active = GameState.stonesActive[quality];
			desc.text = ItemDescription.GetStoneEffect(quality) + "\nOwned: " + GameStatistics.stones[quality] + (active ? "  <color=#009900>Active</color>" : string.Empty);
			// An active stone is not offered again: its kind is already on for this life.
			if (active)
				item = null;
			price.text = active ? string.Empty : owned ? "Use" : "Buy";
			priceIcon.sprite = gemSprite;
			priceIcon.gameObject.SetActive(!active);
		} else if (item.isArtifact() && GameState.soldOut[(int)type - 1]) {
			item = null;
			desc.text = "Sold Out";
			price.text = string.Empty;
			priceIcon.gameObject.SetActive(false);
		} else {
			desc.text = ItemDescription.GetUnknownDesc(item);
			price.text = GameState.FormatNum(item.GetBuyPrice(), false);
			priceIcon.sprite = item.isArtifact() ? gemSprite : coinSprite;
		}
	}

	/// <summary>
	/// Given texts with no item, as for the gem packs (their price is in money, so no icon).
	/// </summary>
	public void SetCustom(Sprite sprite, string title, string desc, string price) {
		item = null;
		image.SetSprite(sprite);
		this.title.text = title;
		this.desc.text = desc;
		this.price.text = price;
		priceIcon.gameObject.SetActive(false);
	}

	public void OnPointerDown(PointerEventData eventData) {
		if (clickListener != null)
			clickListener.SendMessage("BuyItem", clickParameter, SendMessageOptions.DontRequireReceiver);
	}
}
