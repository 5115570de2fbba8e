/*
 * Draws one stat as a fill bar with a text label, sizing a mask to the current fraction.
 */
using UnityEngine;
using UnityEngine.UI;

public class StatusBar : MonoBehaviour
{
    public enum Type { Health, Mana, XP, Prestige }
    public Type type;
    public Image barImage;
    public GameObject barMask;
    public Text label;
    public Sprite[] barSprites;

    private void Start()
    {
        // Needs barSprites ordered as the Type enum.
        barImage.sprite = barSprites[(int)type];
    }

    public void SetBar(float cur, float max)
    {
        // Zero max becomes 1 so the division below cannot fail.
        if (max == 0)
        {
            max = 1f;
        }

        float per = Mathf.Clamp(cur, 0f, max) / max;
        RectTransform trans = (RectTransform)barMask.transform;
        // The mask stays centered at half its width plus 3, so a half-full bar gives x 65.5 and
        // width 125.
        trans.anchoredPosition = new Vector3(125f * per + 3f, 0f, 0f);
        trans.sizeDelta = new Vector2(250 * per, 10);
    }

    public void SetText(string text)
    {
        label.text = text;
    }

    public void DimBar(float dimmer)
    {
        barImage.color = new Color(dimmer, dimmer, dimmer);
    }
}
