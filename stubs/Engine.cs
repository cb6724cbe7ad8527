// A stand-in for the game engine's frame loop, not the engine: the host (example/, tests/)
// registers and loads scenes and runs one frame at a time after setting Time and Input.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public static class Engine
    {
        /// <summary>Every live component of the scene, in the order they were created.</summary>
        public static List<Component> components = new List<Component>();
        internal static HashSet<Object> destroyed = new HashSet<Object>();
        internal static string activeScene, sceneToLoad;
        private static HashSet<Component> started = new HashSet<Component>();
        private static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();
        private static Dictionary<string, Action> scenes = new Dictionary<string, Action>();

        public static void registerScene(string name, Action build)
        {
            scenes[name] = build;
        }

        /// <summary>Every object goes; the scene is built again and its behaviours started.</summary>
        public static void load(string name)
        {
            components.Clear();
            destroyed.Clear();
            started.Clear();
            touching.Clear();
            activeScene = name;
            sceneToLoad = null;
            scenes[name]();
            startNew();
        }

        public static void step()
        {
            startNew();
            triggers();
            if (Input.mouseButtonDown)
            {
                foreach (IPointerClickHandler handler in live().OfType<IPointerClickHandler>())
                {
                    // Every handler whose rect holds the pointer is called here, on the frame the
                    // button goes down. Unity instead sends the click to the topmost target, on
                    // release over the object that was pressed.
                    if (((Component)handler).transform.contains(Input.mousePosition))
                    {
                        handler.OnPointerClick(new PointerEventData());
                    }
                }
            }
            foreach (Component behaviour in live())
            {
                if (started.Contains(behaviour))
                {
                    call(behaviour, "Update");
                }
            }

            components.RemoveAll(c => destroyed.Contains(c) || destroyed.Contains(c.gameObject));
            foreach (Component component in destroyed.OfType<Component>())
            {
                component.gameObject.components.Remove(component);
            }
            destroyed.Clear();
            if (sceneToLoad != null)
            {
                load(sceneToLoad);
            }
        }

        private static void startNew()
        {
            foreach (Component behaviour in live())
            {
                if (behaviour is MonoBehaviour && started.Add(behaviour))
                {
                    call(behaviour, "Start");
                }
            }
        }

        /// <summary>OnTriggerEnter2D on the behaviours of both objects, once, when two collider
        /// rects begin to overlap.</summary>
        private static void triggers()
        {
            List<Collider2D> colliders = live().OfType<Collider2D>().ToList();
            HashSet<(Collider2D, Collider2D)> now = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    // Any two overlapping collider rects fire here. Unity needs a Rigidbody2D and
                    // a trigger collider in the pair.
                    if (colliders[i].transform.overlaps(colliders[j].transform))
                    {
                        now.Add((colliders[i], colliders[j]));
                        if (!touching.Contains((colliders[i], colliders[j])))
                        {
                            message(colliders[i], colliders[j]);
                            message(colliders[j], colliders[i]);
                        }
                    }
                }
            }
            touching = now;
        }

        private static void message(Collider2D self, Collider2D other)
        {
            foreach (MonoBehaviour behaviour in self.gameObject.components.OfType<MonoBehaviour>().ToList())
            {
                call(behaviour, "OnTriggerEnter2D", other);
            }
        }

        /// <summary>A snapshot of the components not destroyed this frame.</summary>
        private static List<Component> live()
        {
            return components.Where(c => !destroyed.Contains(c) && !destroyed.Contains(c.gameObject)).ToList();
        }

        private static void call(Component behaviour, string method, params object[] args)
        {
            MethodInfo info = behaviour.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            info?.Invoke(behaviour, args.Length == 0 ? null : args);
        }
    }
}
