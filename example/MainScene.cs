// The host's part: builds the scene "Main" in code, as the engine would from its scene file, and
// plays 1/60 s frames as typed commands say: wait N, key NAME N, mouse X Y N.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static class MainScene
{
    /// <summary>
    /// Set by build on every load of "Main", so after a reload these point at the new objects; no
    /// load resets frameCount, which only feeds the time that status shows.
    /// </summary>
    public static Game game;
    public static Player player;
    public static int frameCount;

    /// <summary>
    /// Engine.load clears the scene, calls this, then starts the behaviours. Objects made with
    /// inScene false are prefabs: they stay out of Engine.components, so they never update or
    /// collide, and only their copies take part.
    /// </summary>
    public static void build()
    {
        // Positions are rect centres in screen pixels with y up, so the 800 × 600 canvas centred
        // at (400, 300) covers the screen.
        GameObject canvas = place(new GameObject("Canvas"), 400, 300, 800, 600);
        GameObject playerObject = place(new GameObject("Player"), 400, 270, 40, 40);
        playerObject.AddComponent<Image>();
        playerObject.AddComponent<Collider2D>();
        player = playerObject.AddComponent<Player>();
        GameObject gameObject = new GameObject("Game");
        game = gameObject.AddComponent<Game>();
        gameObject.AddComponent<AudioSource>();
        ProgressBar meter = place(new GameObject("Meter"), 300, 560, 0, 20).AddComponent<ProgressBar>();
        meter.canvas = canvas.transform;
        place(new GameObject("Clean"), 700, 560, 120, 40).AddComponent<Clean>().game = game;

        // These are the board corners; GameTests expects the 40-pixel player to stop at x 60 to
        // 740 and y 60 to 480, which is these corners inset by half its size.
        player.leftTop = place(new GameObject("LeftTop"), 40, 500, 0, 0);
        player.rightBottom = place(new GameObject("RightBottom"), 760, 40, 0, 0);
        player.game = game;
        player.moveSpeed = 200;

        // The texts are not placed: their rects have zero size at the origin, and they carry no
        // collider.
        game.cointext = new GameObject("Coins").AddComponent<Text>();
        game.cleantext = new GameObject("Cleaned").AddComponent<Text>();
        game.cleantext.text = "0";
        game.loseText = new GameObject("Lose").AddComponent<Text>();
        game.playerObject = playerObject;
        game.player = player;
        game.heartGroup = place(new GameObject("Hearts"), 40, 560, 0, 0);
        game.inkgroup = new GameObject("Ink");
        game.inkProgress = meter;
        // Sizes decide contact. The 40-pixel player touches ink when both centre gaps are under 40
        // pixels, and gold when they are under 35.
        game.inkPrefab = tile("ink", 40);
        game.goldPrefab = tile("gold", 30);
        game.heartPrefab = place(new GameObject("heart", false), 0, 0, 30, 30);
        game.heartPrefab.AddComponent<Image>();
        GameObject bubble = place(new GameObject("bubble", false), 0, 0, 10, 10);
        bubble.AddComponent<Image>();
        game.bubblesPrefab = new GameObject("bubbles", false);
        game.bubblesPrefab.AddComponent<Bubble>().bubblePrefab = bubble;
        game.inkSprites = new List<Sprite> { new Sprite() };
        game.startTileMaterial = new Material();
    }

    private static GameObject place(GameObject obj, float x, float y, float width, float height)
    {
        obj.transform.position = new Vector3(x, y);
        obj.transform.sizeDelta = new Vector2(width, height);
        return obj;
    }

    private static GameObject tile(string tag, float size)
    {
        // Name and tag are the same, and copies keep both, so objects(tag) finds the live tiles of
        // each kind.
        GameObject prefab = place(new GameObject(tag, false) { tag = tag }, 0, 0, size, size);
        prefab.AddComponent<Image>();
        prefab.AddComponent<Collider2D>();
        return prefab;
    }

    /// <summary>Runs n frames with the key, or the left button at the pointer, held throughout and
    /// going down in the first.</summary>
    public static void frames(int n, KeyCode? key = null, Vector3? pointer = null)
    {
        // Input is rebuilt each frame: the key is held in all n frames but goes down only in the
        // first, so frames(3, KeyCode.D) gives one GetKeyDown and three GetKey.
        for (int i = 0; i < n; i++)
        {
            Input.keys.Clear();
            Input.keysDown.Clear();
            if (key != null)
            {
                Input.keys.Add(key.Value);
                if (i == 0)
                {
                    Input.keysDown.Add(key.Value);
                }
            }
            Input.mouseButton = pointer != null;
            Input.mouseButtonDown = pointer != null && i == 0;
            // Without a pointer, the last position is kept but the button reads as up.
            Input.mousePosition = pointer ?? Input.mousePosition;
            // The step is fixed, so 60 frames make one second of game time.
            Time.deltaTime = 1 / 60f;
            Engine.step();
            frameCount++;
        }
    }

    /// <summary>The live objects named as the prefab they were copied from.</summary>
    public static List<GameObject> objects(string name)
    {
        // Every GameObject's first component is its RectTransform, so each live object appears
        // once and prefabs never do; objects destroyed in a frame are gone once that frame ends.
        return Engine.components.OfType<RectTransform>().Select(r => r.gameObject).Where(o => o.name == name).ToList();
    }

    public static string status()
    {
        Vector3 position = player.rect.position;
        // InvariantCulture keeps '.' as the decimal mark in any locale; after 90 frames, t shows
        // 1.50.
        string line = string.Format(CultureInfo.InvariantCulture,
            "t={0:F2} gold={1} cleaned={2} hearts={3} ink={4} meter={5:F2} player=({6:F0},{7:F0})",
            frameCount / 60f, game.cointext.text, game.cleantext.text, objects("heart").Count,
            objects("ink").Count + objects("gold").Count, game.inkProgress.percentage, position.x, position.y);
        return game.loseText.enabled ? line + "\n" + game.loseText.text : line;
    }

    static void Main()
    {
        Engine.registerScene("Main", build);
        Engine.load("Main");
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            // Empty entries are dropped, so extra spaces between words are allowed.
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 2 && words[0] == "wait")
            {
                // A count that is not an integer makes int.Parse throw, which ends the program.
                frames(int.Parse(words[1]));
            }
            else if (words.Length == 3 && words[0] == "key")
            {
                // The name must match a KeyCode member exactly, such as Space or RightArrow;
                // Enum.Parse throws on any other name.
                frames(int.Parse(words[2]), Enum.Parse<KeyCode>(words[1]));
            }
            else if (words.Length == 4 && words[0] == "mouse")
            {
                frames(int.Parse(words[3]), null, new Vector3(float.Parse(words[1], CultureInfo.InvariantCulture), float.Parse(words[2], CultureInfo.InvariantCulture)));
            }
            else
            {
                Console.WriteLine("commands: wait N, key NAME N, mouse X Y N");
                // An unknown or malformed line runs no frames and prints no status.
                continue;
            }
            Console.WriteLine(status());
        }
    }
}
