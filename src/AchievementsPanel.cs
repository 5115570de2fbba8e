/*
 * Shows the 41 achievements in a scrolling list while creating only ten row objects. Awake sizes
 * the content and builds the pool, and OnEnable fills the visible window. UpdateVisibleList then
 * slides that window as the scroll position changes, and item n always lives in pool slot n % 10.
 */
using UnityEngine;
using UnityEngine.UI;

public class AchievementsPanel : MonoBehaviour {

    public RectTransform itemList;
    public AchievementItem itemPrefab;

    private const int ENTRY_HEIGHT = 70;
    private const int MAX_VIEW_HEIGHT = 500;
    
    private int totalItems;
    private int viewItems;
    private int firstItem;

    private AchievementItem[] items;
    private int scrollItems;

    void Awake() {
        // This must match the number of entries in AchievementItem's table, which is 41.
        totalItems = 41;

        itemList.sizeDelta = new Vector2(0, totalItems * ENTRY_HEIGHT);

        firstItem = 0;
        viewItems = Mathf.Min(10, totalItems);
        // With 41 items this gives 33. A scroll pos.y of 1 (top) maps to first item 0, and 0.5
        // gives 16 - 1 = 15. A pos.y of 0 gives 32, which is clamped to 31, the last full window.
        scrollItems = Mathf.Max(totalItems - viewItems + 2, 0);

        items = new AchievementItem[viewItems];
        for (int i = 0; i < viewItems; i++) {
            AchievementItem e = Instantiate(itemPrefab, itemList.transform.position, itemList.transform.rotation);
            e.transform.SetParent(itemList.transform);
            e.transform.localScale = Vector3.one;
            items[i] = e;
        }
    }

    void OnEnable() {
        for (int i = firstItem; i < firstItem + viewItems; i++) {
            UpdateEntry(i);
        }
    }

    public void UpdateVisibleList(Vector2 pos) {
        int n = Mathf.Min(Mathf.Max((int)(scrollItems * (1 - pos.y)) - 1, 0), totalItems - viewItems);
        if (n == firstItem) {
            return;
        }
        // Scrolling up reuses the slot of the row that leaves the bottom. Scrolling down reuses
        // the slot of the row that leaves the top, since firstItem + 10 shares its slot.
        while (firstItem > n) {
            firstItem--;
            UpdateEntry(firstItem);
        }
        while (firstItem < n) {
            UpdateEntry(firstItem + viewItems);
            firstItem++;
        }
    }

    private void UpdateEntry(int itemNum) {
        AchievementItem item = items[itemNum % viewItems];
        RectTransform rt = (RectTransform)item.transform;
        rt.anchoredPosition = new Vector2(0, -ENTRY_HEIGHT * itemNum);
        rt.sizeDelta = new Vector2(0, ENTRY_HEIGHT);
        item.SetAch(itemNum);
    }
}
