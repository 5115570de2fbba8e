using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Heading of one type's rows; a pointer-down shows or hides them.
/// </summary>
public class ShopGroupController : MonoBehaviour, IPointerDownHandler {

	public Text title;

	private GameObject[] items;
	private LayoutGroup shopLayout;

	public void SetTitle(string text) {
		title.text = text;
	}

	public void SetGroup(GameObject[] items) {
		this.items = items;
	}

	public void SetShopLayout(LayoutGroup layout) {
		shopLayout = layout;
		Invoke("RebuildLayout", 0.1f);
	}

	private void OnEnable() {
		// Waits briefly so the rows have sized before the layout is rebuilt.
		if (shopLayout != null)
			Invoke("RebuildLayout", 0.1f);
	}

	private void RebuildLayout() {
		LayoutRebuilder.MarkLayoutForRebuild(shopLayout.transform as RectTransform);
	}

	public void OnPointerDown(PointerEventData eventData) {
		for (int i = 0; i < items.Length; i++)
			items[i].SetActive(!items[i].activeSelf);
	}
}
