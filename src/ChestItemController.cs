/*
 * Animates a chest item popup for three seconds each time it is enabled. It rises during the first
 * 1.5 seconds, blinks its label between red and white throughout, fades out over the last half
 * second, and then deactivates itself.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChestItemController : MonoBehaviour {

	public CanvasGroup canvasGroup;
	public Text label;
	public ItemImageController itemImage;
	private float chestFadeSpeed;
	private float chestFadeTime;

	void OnEnable () {
		((RectTransform)transform).anchoredPosition = Vector2.zero;
		canvasGroup.alpha = 1f;
		chestFadeSpeed = 100f;
		chestFadeTime = 3f;
	}

	void Update () {
		if (chestFadeTime > 0f) {
			chestFadeTime -= Time.deltaTime;
			// The color flips every quarter second; for example, 2.6 seconds left gives (int)10.4
			// = 10, which is even, so the label is white.
			label.color = ((int)(chestFadeTime * 4f)) % 2 == 1 ? Color.red : Color.white;
			if (chestFadeTime >= 1.5f) {
				RectTransform groupRect = (RectTransform)transform;
				groupRect.anchoredPosition = new Vector2(groupRect.anchoredPosition.x, groupRect.anchoredPosition.y + chestFadeSpeed * Time.deltaTime);
			}
			if (chestFadeTime < 0.5f) {
				canvasGroup.alpha = Mathf.Max(2f * chestFadeTime, 0f);
			}
			if (chestFadeTime <= 0f) {
				gameObject.SetActive(false);
			}
		}
	}

	public void SetType (ItemInfo.Type type, int quality) {
		itemImage.SetType(type, quality);
	}
}
