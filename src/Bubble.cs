using UnityEngine;

/// <summary>
/// Spreads bubbleCount children outward from the parent over time seconds, then destroys them and
/// the object this component sits on; init must run before the first Update.
/// </summary>
public class Bubble : MonoBehaviour
{
    public float dist = 0f;
    public GameObject bubblePrefab;

    private GameObject[] bubbles;
    private float[] angles;
    private float elapsedTime;

    public int bubbleCount = 10;
    public int time = 1;

    void Start()
    {

    }

    public void init()
    {
        bubbles = new GameObject[bubbleCount];
        angles = new float[bubbleCount];
        for (int i = 0; i < bubbleCount; i++)
        {
            bubbles[i] = Instantiate(bubblePrefab, transform);
            angles[i] = Random.Range(0, 2f * Mathf.PI);
        }
        elapsedTime = 0;
    }

    void Update()
    {
        if (elapsedTime < time)
        {
            for (int i = 0; i < bubbleCount; i++)
            {
                // Each frame moves about deltaTime/time of dist/2, so after time seconds a bubble
                // has drifted roughly 0.8 to 1 times half of dist.
                float r = Random.Range(0.8f, 1f) * (Time.deltaTime / time * dist / 2);
                float theta = angles[i] + (Random.Range(-0.2f, 0.2f) * 2f * Mathf.PI);

                RectTransform rect = bubbles[i].GetComponent<RectTransform>();
                rect.position = new Vector3(r * Mathf.Sin(theta) + rect.position.x, r * Mathf.Cos(theta) + rect.position.y);
            }

            elapsedTime += Time.deltaTime;
            if (elapsedTime >= time)
            {
                foreach (GameObject bubble in bubbles)
                {
                    Destroy(bubble);
                }
                // Removes the object this component sits on, so no empty holder is left behind.
                Destroy(gameObject);
            }
        }
    }
}
