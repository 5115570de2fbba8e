/*
 * A reusable popup that callers fill in step by step. It reports the user's choice back with
 * SendMessage, using a GameObject and a method name that the caller registers. SetTitle hides or
 * clears every optional part, so it has to be called before the other setters, and each setter
 * then shows the part it fills. A button press, a background tap or the timeout closes the window
 * through GameController and then sends the registered messages. DontRequireReceiver is used, so a
 * target that lacks the named method is skipped without error.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Text;

public class PopupDialog : MonoBehaviour, IPointerDownHandler {

	/// <summary>
	/// These are indices into buttons and the per-button message arrays; the callers shown pass 0
	/// for No, 1 for OK and 2 for Yes.
	/// </summary>
	public static class ButtonId {
		public const int NO = 0, OK = 1, YES = 2;
	}

	public GameObject closeX;

	public Text title;
	public Text desc;

	public ItemImageController image;

	public GameObject[] deltaLines;
	public GameObject priceLine;
	public Sprite coinSprite;
	public Color coinColor;
	public Sprite gemSprite;
	public Color gemColor;

	public Toggle checkbox;
	public Text checkboxText;

	public GameObject[] buttons;

	private GameObject closeMsgGameObj;
	private string closeMsgMethod;

	private GameObject textMsgGameObject;
	private string textMsgMethod;

	/// <summary>
	/// Holds the message target and method for each button, indexed by the same id that SetButton
	/// and ButtonClicked receive.
	/// </summary>
	private GameObject[] msgGameObj = new GameObject[3];
	private string[] msgMethod = new string[3];

	private GameObject checkboxMsgGameObj;
	private string checkboxMsgMethod;

	private bool allowBackgroundClose = true;
	/// <summary>
	/// Null when no button delay is set; otherwise it marks which buttons SetButton hid until
	/// DelayedEnable shows them.
	/// </summary>
	private bool[] delayedButtons;

	/// <summary>
	/// Counts the delta rows shown; row 0 of deltaLines is a header, so data rows fill slots 1
	/// upward.
	/// </summary>
	private int numDelta;
	private float dialogTimeout;

	private void Update() {
		// Counts down only while a timeout is set, and reaching zero closes the dialog just as a
		// background tap would.
		if (dialogTimeout > 0f) {
			dialogTimeout -= Time.deltaTime;
			if (dialogTimeout <= 0f)
				ExitDialog();
		}
	}

	public void SetTitle(string text) {
		// Stops a pending DelayedEnable from an earlier use of this dialog, so it cannot show
		// buttons of the new content.
		CancelInvoke("DelayedEnable");
		CloseControl(true, 0f);
		this.title.text = text;
		desc.gameObject.SetActive(false);
		image.gameObject.SetActive(false);
		numDelta = 0;
		for (int i = 0; i < deltaLines.Length; ++i)
			deltaLines[i].gameObject.SetActive(false);
		priceLine.SetActive(false);
		checkbox.gameObject.SetActive(false);

		checkboxMsgGameObj = null;
		closeMsgGameObj = null;
		delayedButtons = null;

		for (int i = 0; i < buttons.Length; ++i)
			buttons[i].gameObject.SetActive(false);
	}

	public void CloseControl(bool allowBackClose, float timeout) {
		allowBackgroundClose = allowBackClose;
		closeX.SetActive(allowBackClose);

		RectTransform dialog = (RectTransform)image.transform.parent;
		// The dialog sits lower when the close X is shown (-50) than when it is hidden (-10).
		dialog.anchoredPosition = new Vector2(dialog.anchoredPosition.x, allowBackClose ? -50 : -10);

		dialogTimeout = timeout;
	}

	public bool AllowBackClose() {
		return allowBackgroundClose;
	}

	public void SetDescription(string text) {
		desc.gameObject.SetActive(true);
		desc.text = text;
	}

	public void SetTextMethod(GameObject gameObj, string method) {
		textMsgGameObject = gameObj;
		textMsgMethod = method;
	}

	public void ClickedText() {
		if (textMsgGameObject != null)
			textMsgGameObject.SendMessage(textMsgMethod, SendMessageOptions.DontRequireReceiver);
	}

	public void SetItemImage(ItemInfo.Type type, int quality) {
		image.gameObject.SetActive(true);
		image.SetType(type, quality);
	}

	public void SetImageSprite(Sprite sprite) {
		image.gameObject.SetActive(true);
		image.SetSprite(sprite);
	}

	public void SetDelta(string label, float orig, float change, bool withSign, string suffix) {
		// With, say, 7 lines, only slots 1 to 6 take data, and any further calls are dropped.
		if (numDelta >= deltaLines.Length - 1)
			return;
		StringBuilder str = new StringBuilder();
		str.Append(GameState.FormatNum(orig, withSign)).Append(suffix).Append(" → ");
		// A rise is green, a fall red, and a zero change has no colour; for example, orig 10 with
		// change -2 shows the old value, an arrow, then 8 in red.
		if (change > 0)
			str.Append("<color=#009900>");
		if (change < 0)
			str.Append("<color=#CC0000>");
		str.Append(GameState.FormatNum(orig + change, withSign)).Append(suffix);
		if (change != 0)
			str.Append("</color>");

		++numDelta;
		if (numDelta == 1)
			deltaLines[0].SetActive(true);
		deltaLines[numDelta].SetActive(true);
		var texts = deltaLines[numDelta].GetComponentsInChildren<Text>();
		texts[0].text = label;
		texts[1].text = str.ToString();
	}

	public void SetAbilityDelta(
		string label, float fromVal, float toVal, bool withSign, string suffix, bool isGood) {
		if (numDelta >= deltaLines.Length - 1)
			return;
		StringBuilder str = new StringBuilder();
		// A zero starting value drops the "from →" part, so a new ability shows only its value;
		// the colour follows isGood, not the sign of the change.
		if (fromVal != 0f)
			str.Append(GameState.FormatNum(fromVal, withSign)).Append(suffix).Append(" → ");
		if (toVal != fromVal)
			str.Append(isGood ? "<color=#009900>" : "<color=#CC0000>");
		str.Append(GameState.FormatNum(toVal, withSign)).Append(suffix);
		if (toVal != fromVal)
			str.Append("</color>");

		++numDelta;
		if (numDelta == 1)
			deltaLines[0].SetActive(true);
		deltaLines[numDelta].SetActive(true);
		var texts = deltaLines[numDelta].GetComponentsInChildren<Text>();
		texts[0].text = label;
		texts[1].text = str.ToString();
	}

	public void SetPrice(string text, bool gems) {
		priceLine.SetActive(true);
		Text txt = priceLine.GetComponentInChildren<Text>();
		Image image = priceLine.GetComponentInChildren<Image>();

		txt.text = text;
		if (gems) {
			txt.color = gemColor;
			image.sprite = gemSprite;
		}
		else {
			txt.color = coinColor;
			image.sprite = coinSprite;
		}
	}

	public void SetCheckbox(bool enabled, string text, GameObject obj, string method) {
		checkbox.gameObject.SetActive(true);
		checkbox.isOn = enabled;
		checkboxText.text = text;
		checkboxMsgGameObj = obj;
		checkboxMsgMethod = method;
	}

	public void ToggleCheckbox() {
		checkbox.isOn = !checkbox.isOn;
	}

	public void SetButton(int id, string text, GameObject obj = null, string method = null) {
		buttons[id].gameObject.SetActive(true);
		buttons[id].GetComponentInChildren<Text>().text = text;
		msgGameObj[id] = obj;
		msgMethod[id] = method;
		// While a delay is active the button stays hidden and is flagged for DelayedEnable, so
		// SetButtonDelay must come before SetButton.
		if (delayedButtons != null) {
			buttons[id].gameObject.SetActive(false);
			delayedButtons[id] = true;
		}
	}

	public void SetCloseMsg(GameObject obj, string method) {
		closeMsgGameObj = obj;
		closeMsgMethod = method;
	}

	public void SetButtonDelay(float delay) {
		delayedButtons = new bool[3];
		for (int i = 0; i < buttons.Length; ++i)
			delayedButtons[i] = false;
		Invoke("DelayedEnable", delay);
	}

	private void DelayedEnable() {
		for (int i = 0; i < delayedButtons.Length; ++i)
			if (delayedButtons[i])
				buttons[i].gameObject.SetActive(true);
	}

	/// <summary>
	/// Closes the window first, then sends the checkbox state as a bool before the button's own
	/// message.
	/// </summary>
	public void ButtonClicked(int id) {
		GameController.inst.CloseWindow();
		if (checkboxMsgGameObj != null)
			checkboxMsgGameObj.SendMessage(checkboxMsgMethod, checkbox.isOn, SendMessageOptions.DontRequireReceiver);
		if (msgGameObj[id] != null)
			msgGameObj[id].SendMessage(msgMethod[id], SendMessageOptions.DontRequireReceiver);
	}

	public void ExitDialog() {
		GameController.inst.CloseWindow();
		if (closeMsgGameObj != null)
			closeMsgGameObj.SendMessage(closeMsgMethod, SendMessageOptions.DontRequireReceiver);
	}

	/// <summary>
	/// A tap on this object closes the dialog only when CloseControl allowed background close.
	/// </summary>
	public void OnPointerDown(PointerEventData eventData) {
		if (allowBackgroundClose)
			ExitDialog();
	}
}
