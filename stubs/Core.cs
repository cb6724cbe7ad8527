// A stand-in for the game engine's core types, not the engine: only the members that src/ calls.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        public static GameObject Instantiate(GameObject original, RectTransform parent)
        {
            return Instantiate(original, parent.position, Quaternion.identity, parent);
        }

        /// <summary>A live copy of the prefab with copies of its components; the parent only
        /// places it.</summary>
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation, RectTransform parent)
        {
            GameObject copy = new GameObject(original.name) { tag = original.tag };
            copy.transform.position = position;
            copy.transform.sizeDelta = original.transform.sizeDelta;
            foreach (Component component in original.components.Skip(1))
            {
                copy.add((Component)component.MemberwiseClone());
            }
            return copy;
        }

        /// <summary>Marks a game object or a component; it goes at the end of the frame.</summary>
        public static void Destroy(Object obj)
        {
            Engine.destroyed.Add(obj);
        }
    }

    public class GameObject : Object
    {
        public string name, tag = "Untagged";
        public RectTransform transform;
        internal List<Component> components = new List<Component>();
        private bool inScene;

        /// <summary>A prefab is made with inScene false: it never starts, updates or
        /// collides.</summary>
        public GameObject(string name, bool inScene = true)
        {
            this.name = name;
            this.inScene = inScene;
            transform = AddComponent<RectTransform>();
        }

        public T AddComponent<T>() where T : Component, new()
        {
            return (T)add(new T());
        }

        internal Component add(Component component)
        {
            component.gameObject = this;
            components.Add(component);
            if (inScene)
            {
                Engine.components.Add(component);
            }
            return component;
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;

        public RectTransform transform => gameObject.transform;

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }
    }

    /// <summary>Start, Update and OnTriggerEnter2D are called by name, as the engine does.</summary>
    public class MonoBehaviour : Component
    {
    }

    /// <summary>A rect centred on position, in screen pixels with y up.</summary>
    public class RectTransform : Component
    {
        public Vector3 position;
        public Vector2 sizeDelta;

        public Rect rect => new Rect { width = sizeDelta.x, height = sizeDelta.y };

        internal bool contains(Vector3 point)
        {
            return Mathf.Abs(point.x - position.x) <= sizeDelta.x / 2 && Mathf.Abs(point.y - position.y) <= sizeDelta.y / 2;
        }

        internal bool overlaps(RectTransform other)
        {
            return Mathf.Abs(other.position.x - position.x) < (sizeDelta.x + other.sizeDelta.x) / 2
                && Mathf.Abs(other.position.y - position.y) < (sizeDelta.y + other.sizeDelta.y) / 2;
        }
    }

    public class Collider2D : Component
    {
    }

    /// <summary>Plays from the start, as a source that plays on awake; no sound is made.</summary>
    public class AudioSource : Component
    {
        public bool isPlaying = true;

        public void Stop()
        {
            isPlaying = false;
        }
    }

    public class Sprite : Object
    {
    }

    public class Material : Object
    {
    }

    public class HideInInspector : System.Attribute
    {
    }

    public struct Rect
    {
        public float width, height;
    }

    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }
    }

    public struct Vector3
    {
        public float x, y;

        public Vector3(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static float Distance(Vector3 a, Vector3 b)
        {
            return Mathf.Sqrt((a.x - b.x) * (a.x - b.x) + (a.y - b.y) * (a.y - b.y));
        }
    }

    public struct Quaternion
    {
        public static Quaternion identity;
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }
    }

    public static class Mathf
    {
        public const float PI = System.MathF.PI;

        public static float Sin(float f) => System.MathF.Sin(f);
        public static float Cos(float f) => System.MathF.Cos(f);
        public static float Sqrt(float f) => System.MathF.Sqrt(f);
        public static float Abs(float f) => System.MathF.Abs(f);
        public static float Max(float a, float b) => System.MathF.Max(a, b);
    }

    public static class Random
    {
        private static System.Random random = new System.Random();

        public static float value => (float)random.NextDouble();

        public static float Range(float min, float max)
        {
            return min + (max - min) * value;
        }

        /// <summary>From min to max, max excluded; min when the range is empty.</summary>
        public static int Range(int min, int max)
        {
            return max <= min ? min : random.Next(min, max);
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            System.Console.Error.WriteLine(message);
        }
    }

    /// <summary>Set by the host before each frame.</summary>
    public static class Time
    {
        public static float deltaTime;
    }

    public enum KeyCode
    {
        W, A, S, D, UpArrow, LeftArrow, DownArrow, RightArrow, Space, Return
    }

    /// <summary>Set by the host before each frame: the keys held, the keys going down this frame,
    /// the left button held and going down, and the pointer.</summary>
    public static class Input
    {
        public static HashSet<KeyCode> keys = new HashSet<KeyCode>(), keysDown = new HashSet<KeyCode>();
        public static bool mouseButton, mouseButtonDown;
        public static Vector3 mousePosition;

        public static bool GetKey(KeyCode key) => keys.Contains(key);
        public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);
        public static bool GetMouseButton(int button) => button == 0 && mouseButton;
        public static bool GetMouseButtonDown(int button) => button == 0 && mouseButtonDown;
    }
}
