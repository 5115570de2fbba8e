/*
 * Queues toast messages and shows them one at a time: MakeToast appends, and Update takes the next
 * one when the timer hits zero, counts it down unless the game is paused, and flickers its alpha.
 * ResetToast clears everything.
 */
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;

public class Toaster : MonoBehaviour
{
    public CanvasGroup canvasGroup;
    public Text textItem;
    public int showTime = 3;
    private float timeRemaining = 0f;
    private List<string> pending = new List<string>();

    private void Start()
    {
        canvasGroup.alpha = 0f;
    }

    private void Update()
    {
        if (timeRemaining <= 0)
        {
            if (pending.Count > 0)
            {
                textItem.text = pending[0];
                timeRemaining = showTime;
                pending.RemoveAt(0);
            }
            return;
        }

        // Compress time while more messages are waiting
        if (pending.Count > 0 && timeRemaining > 1f)
        {
            // Takes half a second off per frame while messages wait, down to about one second.
            timeRemaining -= 0.5f;
        }

        if (!GameController.inst.IsPaused())
        {
            timeRemaining -= Time.deltaTime;
        }

        // Alternates 0.7 and 1 every sixth of a second; 2.4 seconds gives 14, which is even, so 1.
        canvasGroup.alpha = timeRemaining <= 0f ? 0f : (((int)(timeRemaining * 6f)) % 2 == 1) ? 0.7f : 1f;
    }

    public void ResetToast()
    {
        timeRemaining = 0f;
        canvasGroup.alpha = 0f;
        if (pending.Count > 0)
        {
            pending.RemoveRange(0, pending.Count);
        }
    }

    public void SetColor(Color color)
    {
        textItem.color = color;
    }

    public void MakeToast(string text)
    {
        pending.Add(text);
    }
}
