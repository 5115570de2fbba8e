/*
 * Popup that offers a stone at four prices. Callers set the title, image, prices and callback
 * targets. Each price button and each close action first closes the current window through
 * GameController and then sends a message to the registered object. A pointer press on the popup's
 * own background also closes it when allowed.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class StonesPopup : MonoBehaviour, IPointerDownHandler
{
    public Text gemsDisplay;  
    public Text title;
    public ItemImageController[] images;
	public Text[] prices;

    private GameObject closeMsgGameObj = null;
    private string closeMsgMethod;
    private GameObject msgGameObj = null;
    private string msgMethod;
    private bool allowBackgroundClose = true;

    /// <summary>
    /// SetTitle clears the close target, so SetCloseMsg must be called after it. It also refreshes
    /// the gem count shown.
    /// </summary>
    public void SetTitle(string text)
    {
        gemsDisplay.text = GameStatistics.gems.ToString();
        closeMsgGameObj = null ;
        allowBackgroundClose = true;
        title.text = text;
    }

    public void SetStone(int stoneNum)
    {
        for (int i = 0; i < images.Length; i++) {
            images[i].SetType(ItemInfo.Type.STONE,stoneNum);
        }
    }

    public void SetSprite(Sprite sprite)
    {
        for (int i = 0; i < images.Length; i++) {
            images[i].SetSprite(sprite);
        }
    }

	public void SetPrices(int[] priceValues, GameObject obj, string method)
    {
		// Exactly four slots are filled, so priceValues and prices each need at least four
		// entries. Shown prices are ten times the given values, e.g. 5 shows 50.
		for(int i=0; i < 4; i++)
		{
			prices[i].text = (10*priceValues[i]).ToString();
		}
        msgGameObj = obj;
        msgMethod = method;
    }

    public void SetCloseMsg(GameObject obj, string method)
    {
        closeMsgGameObj = obj;
        closeMsgMethod = method;
    } 

    /// <summary>
    /// The button id is sent as the message argument, so the receiver knows which price was chosen.
    /// </summary>
    public void ButtonClicked(int id)
    {
        GameController.inst.CloseWindow();

        if (msgGameObj != null) {
            msgGameObj.SendMessage(msgMethod,id,SendMessageOptions.DontRequireReceiver);
        }
    }

    public void ExitDialog()
    {
        GameController.inst.CloseWindow();

        if (closeMsgGameObj != null) {
            closeMsgGameObj.SendMessage(closeMsgMethod,SendMessageOptions.DontRequireReceiver);
        }
    }
  
    /// <summary>
    /// Only presses that reach this object itself trigger this, so presses handled by child buttons
    /// do not close the popup here.
    /// </summary>
    public void OnPointerDown(PointerEventData eventData)
    {
        if (allowBackgroundClose) {
            ExitDialog();            
        }
    }
}
