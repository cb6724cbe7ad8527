/*
 * Runs the ink-spreading round. Start sizes everything from the player's board edges, builds the
 * heart row and seeds startCount ink lists on the board's sides. Update then grows new tiles
 * beside existing ones on a timer that shortens every speedIter rounds. clean clears tiles near
 * the player when the ink bar is nearly full, and Player reports hits and gold pickups back
 * through loseLive and addCoin. Once lose sets losed, spawning, scoring and cleaning all stop.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Game : MonoBehaviour
{
    public Text cointext, cleantext, loseText;

    public GameObject playerObject;

    public Player player;

    public Material startTileMaterial;

    public GameObject heartGroup, heartPrefab, bubblesPrefab, inkPrefab, goldPrefab;
    public ProgressBar inkProgress;

    private GameObject[] hearts;

    public GameObject inkgroup;
    /// <summary>
    /// One list per seed. Element 0 of each list is the seed tile, which clean never removes, so
    /// every list keeps a parent for createRandomPlot.
    /// </summary>
    [HideInInspector]
    public List<GameObject>[] inkplot;

    public int startCount = 4, maxPlot = 2, speedIter = 5;
    public float creationTime = 2f, speedUp = 0.9f, goldProb = 0.05f, cleanDist = 2f;
    private float timeElapsed;
    private float inkwidth;
    private int iter;

    [HideInInspector]
    public bool losed;

    public List<Sprite> inkSprites;

    public int maxInk = 100;
    public bool dontKill = true;
    
    private float playerwidthref;

    private AudioSource audio;

    void Start()
    {
        initVariables();
        initGUI();
        initLives();
        initInk();
    }

    private void initVariables()
    {
        losed = false;

        audio = GetComponent<AudioSource>();

        // The larger board span divided by 10; ink spacing and the clean radius are both scaled
        // from it, so the edges are read first in case Player.Start has not run yet.
        player.initEdges();
        playerwidthref = Mathf.Max(player.maxX - player.minX, Mathf.Abs(player.minY - player.maxY)) / 10;
    }

    private void initGUI()
    {
        setCoinText();
        loseText.enabled = false;
    }

    public void setCoinText()
    {
        cointext.text = "" + player.coins;
    }

    public void setLoseText()
    {
        loseText.text = string.Format("Game Over\nGold: {0}  Ink: {1}\n Space to restart", player.coins, player.cleaned);
    }

    public void setCleanText()
    {
        cleantext.text = "" + player.cleaned;
    }

    private void initLives()
    {
        float x = heartGroup.GetComponent<RectTransform>().position.x;
        float y = heartGroup.GetComponent<RectTransform>().position.y;
        float width = heartPrefab.GetComponent<RectTransform>().rect.width;

        // Makes one heart per starting life, laid left to right with a 5-unit gap. loseLive
        // destroys them from the right end.
        hearts = new GameObject[player.lives];
        for (int i = 0; i < player.lives; i++)
        {
            hearts[i] = Instantiate(heartPrefab, new Vector3(x + i * (width + 5), y), Quaternion.identity, heartGroup.transform);
        }
    }

    private void initInk()
    {
        inkwidth = playerwidthref;

        inkplot = new List<GameObject>[startCount];
        for (int i = 0; i < startCount; i++)
        {
            inkplot[i] = new List<GameObject>();
            float x = 0, y = 0;
            // i % 4 picks the side: 0 is the top edge (minY comes from leftTop), 1 is right, 2 is
            // bottom and 3 is left. Four seeds land one per side, and any extra seeds cycle round
            // again.
            switch (i % 4)
            {
                case 0:
                    x = Random.Range(player.minX, player.maxX);
                    y = player.minY;
                    break;
                case 1:
                    x = player.maxX;
                    y = Random.Range(player.maxY, player.minY);
                    break;
                case 2:
                    x = Random.Range(player.minX, player.maxX);
                    y = player.maxY;
                    break;
                case 3:
                    x = player.minX;
                    y = Random.Range(player.maxY, player.minY);
                    break;
                default:
                    Debug.Log("You shouldn't be here.");
                    break;
            }
            createInkPlot(x, y, i, true);
        }
    }

    public void createInkPlot(float x, float y, int listIndex, bool startTile)
    {
        bool goldTile;
        GameObject inkTile;
        // Seed tiles are never gold, and other tiles turn gold with chance goldProb. Gold tiles
        // keep the prefab's own sprite.
        if (!startTile && Random.value < goldProb)
        {
            inkTile = goldPrefab;
            goldTile = true;
        }
        else
        {
            inkTile = inkPrefab;
            goldTile = false;
        }
        GameObject obj = Instantiate(inkTile, new Vector3(x, y), Quaternion.identity, inkgroup.transform);
        
        if (!goldTile)
        {
            Image img = obj.GetComponent<Image>();
            img.sprite = inkSprites[Random.Range(0, inkSprites.Count)];
            if (startTile && startTileMaterial != null)
            {
                img.material = startTileMaterial;
            }
        }
        inkplot[listIndex].Add(obj);

        // Lists not yet built are still null while initInk seeds them, hence the null check. A
        // maxInk of zero or less turns the limit off.
        int total = 0;
        foreach (List<GameObject> list in inkplot)
        {
            if (list != null)
            {
                total += list.Count;
            }
        }
        if (maxInk > 0 && total >= maxInk)
        {
            lose();
        }
    }

    public void createCompleteRandomPlot()
    {
        float x = Random.Range(player.minX, player.maxX);
        float y = Random.Range(player.maxY, player.minY);
        int index = Random.Range(0, inkplot.Length);

        createInkPlot(x, y, index, false);
    }

    public void createRandomPlot()
    {
        float x, y;
        // Two thirds of inkwidth, the distance a new tile sits from its parent.
        float parentDist = inkwidth * 2f / 3f;
        int index;
        // Retries, with a list picked anew each time, until the point lies on the board and, when
        // dontKill is set, clear of the player.
        while (true)
        {
            index = Random.Range(0, inkplot.Length);
            // nonUniform leans toward higher indices, so newer tiles in a list are picked as
            // parents more often.
            int plotIndex = nonUniform(0, inkplot[index].Count);
            float refx = inkplot[index][plotIndex].GetComponent<RectTransform>().position.x;
            float refy = inkplot[index][plotIndex].GetComponent<RectTransform>().position.y;

            float rand = Random.Range(0, 2f * Mathf.PI);
            x = parentDist * Mathf.Sin(rand) + refx;
            y = parentDist * Mathf.Cos(rand) + refy;

            // y must lie between maxY and minY because minY holds the top edge.
            if (x >= player.minX && x <= player.maxX && y >= player.maxY && y <= player.minY)
            {
                // With dontKill set, a point closer to the player than two thirds of inkwidth plus
                // two thirds of the player's width is rejected.
                if (!dontKill || !(Vector3.Distance(player.rect.position, new Vector3(x, y)) < inkwidth * 2f / 3f + player.rect.rect.width * 2f / 3f))
                {
                    break;
                }
            }
        }

        createInkPlot(x, y, index, false);
    }

    /// <summary>
    /// Returns an int in [min, max). For min 0 and max 4, a Random.value of 0.25 gives sqrt 0.5,
    /// and 0.5 * 4 gives 2. Random.value can be exactly 1, which would give max, so the loop draws
    /// again.
    /// </summary>
    public int nonUniform(int min, int max)
    {
        if (max <= min)
        {
            return min;
        }

        int n;

        do
        {
            n = (int)(nonUniform() * (max - min) + min);
        }
        while (n == max);

        return n;
    }

    /// <summary>
    /// The square root of a uniform value has density 2x on [0, 1], so results near 1 are likelier.
    /// </summary>
    public float nonUniform()
    {
        return Mathf.Sqrt(Random.value);
    }

    public void clean()
    {
        if (losed)
        {
            return;
        }

        // The bar must have refilled to at least 90 percent since the last clean.
        if (inkProgress.percentage < 0.9)
        {
            return;
        }

        // For example, a playerwidthref of 80 with cleanDist 2 gives a radius of 160.
        float radius = cleanDist * playerwidthref;

        foreach (List<GameObject> list in inkplot)
        {
            List<GameObject> destroyList = new List<GameObject>();
            // Starting at 1 keeps each list's seed tile.
            for (int i = 1; i < list.Count; i++)
            {
                float dist = Vector3.Distance(list[i].GetComponent<RectTransform>().position, player.rect.position);
                if (dist < radius)
                {
                    player.cleaned++;

                    // A cleaned gold tile gives one coin, while touching one in Player gives two.
                    if (list[i].tag == "gold")
                    {
                        addCoin();
                    }
                    // Matches are removed after the scan so indices stay valid while scanning.
                    destroyList.Add(list[i]);
                    Destroy(list[i]);
                }
            }

            foreach (GameObject item in destroyList)
            {
                list.Remove(item);
            }
        }

        // Emptying the bar makes ProgressBar refill it before the next clean is allowed.
        inkProgress.percentage = 0;

        setCleanText();

        Bubble bubble = Instantiate(bubblesPrefab, player.transform).GetComponent<Bubble>();
        bubble.dist = radius;
        bubble.init();
    }

    public void addCoin()
    {
        if (losed)
        {
            return;
        }

        player.coins++;
        setCoinText();
    }

    public void addCoin(int n)
    {
        if (losed)
        {
            return;
        }

        player.coins += n;
        setCoinText();
    }

    public void loseLive()
    {
        if (losed)
        {
            return;
        }

        // Lives is decremented first so it indexes the last remaining heart: 3 lives become 2 and
        // hearts[2] goes.
        player.lives--;
        Destroy(hearts[player.lives]);

        if (player.lives <= 0)
        {
            lose();
            return;
        }
    }

    /// <summary>
    /// Also reached from createInkPlot when ink reaches maxInk, so lives may remain.
    /// </summary>
    public void lose()
    {
        losed = true;
        loseText.enabled = true;
        audio.Stop();

        setLoseText();
    }

    void Update()
    {
        if (losed)
        {
            return;
        }

        timeElapsed += Time.deltaTime;
        if (timeElapsed > creationTime)
        {
            // Subtracting keeps the overshoot, so spawn rounds don't drift with frame time.
            timeElapsed -= creationTime;
            // The int Random.Range excludes its upper bound, so this makes 1 to maxPlot tiles.
            for (int numPlot = Random.Range(1, maxPlot + 1), x = 0; x < numPlot; x++)
            {
                createRandomPlot();
            }

            iter++;
            // With creationTime 2 and speedUp 0.9, round 5 drops the interval to 1.8 and round 10
            // to 1.62.
            if (iter % speedIter == 0)
            {
                creationTime *= speedUp;
            }
        }
    }
}
