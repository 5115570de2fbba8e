using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// An item's picture with a cooldown overlay and a counter; a pointer-down sends "ItemClicked"
/// with clickParameter to clickListener.
/// </summary>
public class ItemImageController : MonoBehaviour, IPointerDownHandler {

	public Image image;
	public Image coolOverlay;
	public Text counter;
	public Sprite emptySprite;
	public Sprite[] itemSprites;	// 32: (type - 1) * 4 + quality - 1
	public GameObject clickListener;
	public int clickParameter;

	public void SetType(ItemInfo.Type type, int quality) {
		if (type == ItemInfo.Type.NONE)
			SetSprite(emptySprite);
		else if (type == ItemInfo.Type.STONE)
			SetSprite(AbilityInfo.GetSprite((AbilityInfo.AbilityType)(12 + quality)));	// stone sprites follow the twelve abilities'
		else
			SetSprite(itemSprites[((int)type - 1) * 4 + quality - 1]);
	}

	public void SetSprite(Sprite sprite) {
		image.sprite = sprite;
	}

	// 1 full to 0 ready
	public void SetCoolProgress(float progress) {
		coolOverlay.fillAmount = progress;
	}

	// hidden at 0
	public void SetCounter(int count) {
		counter.gameObject.SetActive(count > 0);
		counter.text = count.ToString();
	}

	public void OnPointerDown(PointerEventData eventData) {
		if (clickListener != null)
			clickListener.SendMessage("ItemClicked", clickParameter, SendMessageOptions.DontRequireReceiver);
	}
}
