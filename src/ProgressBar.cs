/*
 * Draws the clean bar. Its full width is set once in Start, then Update refills percentage at
 * 1/replenishTime per second, capped at 1, and scales the width by it. Game.clean reads percentage
 * and resets it to 0.
 */
using UnityEngine;

public class ProgressBar : MonoBehaviour
{
    private RectTransform rect;
    private float maxWidth;
    public RectTransform canvas;

    public float percentage = 1;
    public float replenishTime = 1;

    void Start()
    {
        rect = GetComponent<RectTransform>();

        rect.sizeDelta = new Vector2(canvas.rect.width - 100 - rect.position.x, rect.sizeDelta.y);

        maxWidth = rect.sizeDelta.x;
    }

    void Update()
    {
        if (percentage < 1)
        {
            percentage += Time.deltaTime / replenishTime;

            if (percentage > 1)
            {
                percentage = 1;
            }

            rect.sizeDelta = new Vector2(maxWidth * percentage, rect.sizeDelta.y);
        }
    }
}
