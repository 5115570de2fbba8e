/*
 * Expandable help entry: a title with an open or close icon and a description shown or hidden
 * together. An optional padding object is visible only while the entry is collapsed.
 */
using UnityEngine;
using UnityEngine.UI;

public class HelpItemController : MonoBehaviour {

    public Text title;
    public Image openClose;
    public Sprite openSprite;
    public Sprite closeSprite;
    public Text desc;

    private bool shown;
    private GameObject bottomPadding;

	/// <summary>
	/// Every entry starts collapsed when its texts are set.
	/// </summary>
	public void SetTexts(string titleText, string descText ) {
        title.text = titleText;
        desc.text = descText;
        ShowDesc(false);
    }

    public void SetBottomPadding(GameObject bottomPad) {
        bottomPadding = bottomPad;
    }
    
    public void ShowDesc(bool show) {
        desc.gameObject.SetActive(show);
        openClose.sprite = show ? closeSprite : openSprite;
        shown = show;
        // Only the entry given padding through SetBottomPadding toggles it.
        if (bottomPadding != null) {
            bottomPadding.SetActive(!show);
        }
    }

    public void ToggleDesc() {
        ShowDesc(!shown);
    }
}
