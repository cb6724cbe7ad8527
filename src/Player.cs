/*
 * Moves the player inside the board edges and handles its collisions. Game reads minX, maxX, minY
 * and maxY to place ink and reads rect for distances. Hits and gold pickups are reported back
 * through Game.loseLive and Game.addCoin. After a hit, the player returns to its start spot and
 * blinks while invincible for invincibleTime seconds.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Player : MonoBehaviour
{
    [HideInInspector]
    public RectTransform rect;
    public GameObject leftTop, rightBottom;

    public float moveSpeed = 2f;
    [HideInInspector]
    public float minX = -1, minY, maxX, maxY;
    float w, h, startX, startY;

    public Game game;

    public int coins;
    public int cleaned;
    public float invincibleTime = 3f;
    public float minOpacity = .5f;
    private float timeElapsed;
    private Image image;

    public int lives = 3;

    void Start()
    {
        rect = GetComponent<RectTransform>();

        image = GetComponent<Image>();

        w = rect.rect.width;
        h = rect.rect.height;
        startX = rect.position.x;
        startY = rect.position.y;

        // Starting past invincibleTime means the player is neither invincible nor blinking at
        // start.
        timeElapsed = invincibleTime + 1;

        initEdges();
    }

    public void initEdges()
    {
        minX = leftTop.GetComponent<RectTransform>().position.x;
        minY = leftTop.GetComponent<RectTransform>().position.y;
        maxX = rightBottom.GetComponent<RectTransform>().position.x;
        maxY = rightBottom.GetComponent<RectTransform>().position.y;

        // Insetting by half the player's size keeps the whole sprite inside. w and h stay 0 until
        // Start reads them.
        minX += w / 2;
        maxX -= w / 2;
        minY -= h / 2;
        maxY += h / 2;
    }

    void Update()
    {
        float m = moveSpeed * Time.deltaTime;

        float x = rect.position.x;
        float y = rect.position.y;

        // && binds tighter than ||, so movement comes from either a key or a held left button with
        // the pointer beyond the player on that axis and below minY. Each axis is clamped to the
        // edges.
        if (Input.GetKey(KeyCode.W) || Input.GetKey(KeyCode.UpArrow) || Input.GetMouseButton(0) && Input.mousePosition.y > y && Input.mousePosition.y < minY)
        {
            y += m;

            if (y > minY)
            {
                y = minY;
            }
        }        
        if (Input.GetKey(KeyCode.A) || Input.GetKey(KeyCode.LeftArrow) || Input.GetMouseButton(0) && Input.mousePosition.x < x && Input.mousePosition.y < minY)
        {
            x -= m;

            if (x < minX)
            {
                x = minX;
            }
        }        
        if (Input.GetKey(KeyCode.S) || Input.GetKey(KeyCode.DownArrow) || Input.GetMouseButton(0) && Input.mousePosition.y < y && Input.mousePosition.y < minY)
        {
            y -= m;

            if (y < maxY)
            {
                y = maxY;
            }
        }        
        if (Input.GetKey(KeyCode.D) || Input.GetKey(KeyCode.RightArrow) || Input.GetMouseButton(0) && Input.mousePosition.x > x && Input.mousePosition.y < minY)
        {
            x += m;

            if (x > maxX)
            {
                x = maxX;
            }
        }

        rect.position = new Vector3(x, y);

        if (timeElapsed < invincibleTime)
        {
            timeElapsed += Time.deltaTime;
            // |cos(3πt/T)| dips to zero three times over invincibleTime, so alpha runs between
            // minOpacity and 1 in three blinks.
            float alpha = Mathf.Cos(1.5f * 2 * Mathf.PI * timeElapsed / invincibleTime);

            alpha = minOpacity + (1 - minOpacity) * Mathf.Abs(alpha);

            image.color = new Color(image.color.r, image.color.g, image.color.b, alpha);
        }
    }

    public void killed()
    {
        game.loseLive();
        
        timeElapsed = 0;
        rect.position = new Vector3(startX, startY);
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        if (game.losed)
        {
            return;
        }

        if (other.gameObject.tag == "gold")
        {
            game.addCoin(2);
            // The gold tile is dropped from whichever ink list holds it, so Game never picks it as
            // a parent or counts it.
            foreach (List<GameObject> list in game.inkplot)
            {
                list.Remove(other.gameObject);
            }
            Destroy(other.gameObject);
        }
        else if (timeElapsed > invincibleTime)
        {
            killed();
        }
    }
}
