/*
 * Shows a coloured text label that moves under 2D physics, holds its colour for a delay, then
 * fades its alpha to zero over a set duration before calling Recycle on itself. SetText must run
 * first, because it sets the scale, the timing fields that Update reads and the Rigidbody2D
 * settings.
 */
using UnityEngine;
using UnityEngine.UI;

public class FloatingNumber : MonoBehaviour
{
    public Text textObject;

    private static Vector3 normalSize = new Vector3(0.01f,0.01f,0.01f);
    private static Vector3 bigSize = new Vector3(0.012f,0.012f,0.012f);
    private static Vector3 veryBigSize = new Vector3(0.018f,0.018f,0.018f);

    private float expireTime;
    private float expireDuration;

    public enum TextSize {
        NORMAL,BIG,VERY_BIG
    };


	public void SetText(string text,Color col,TextSize textSize,float delay = 1f,float duration = 1f)
    {
        textObject.color = col;
        textObject.text = text;

        switch(textSize)
        {
            case TextSize.BIG:
                transform.localScale = bigSize;
                break;
            case TextSize.VERY_BIG:
                transform.localScale = veryBigSize;
                break;
            default:
                transform.localScale = normalSize;
                break;
        }

        expireDuration = duration;
        // expireTime marks when the fade starts, not when the label goes away; the label goes away
        // after delay plus duration.
        expireTime = Time.time + delay;

        bool veryBig = (textSize == TextSize.VERY_BIG);
        Rigidbody2D rigidbody = GetComponent<Rigidbody2D>();
        // Very big labels get drag 1 and gravity scale 0.1, so they drift slowly; the other sizes
        // have no drag and gravity scale 0.3.
        rigidbody.drag = veryBig ? 1f : 0;
        rigidbody.gravityScale = veryBig ? 0.1f : 0.3f;
    }

    void Update ()
    {
        float now = Time.time;
        float t = now - expireTime;
        // Until the delay has passed, the text keeps the full alpha set in SetText.
        if (t <= 0) return;
        if (t < expireDuration)
        {
            Color c = textObject.color;
            // Alpha falls linearly, e.g. duration 1 and t 0.25 give alpha 0.75.
            c.a = 1 - t / expireDuration;
            textObject.color = c;
        }
        else
        {
            this.Recycle();
        }
    }
}
