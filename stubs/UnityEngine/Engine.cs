// Stand-in for the Unity engine (not the engine itself): the frame loop that the start program runs.
// Awake comes once when an object is first shown (the scene's all before any Start), Start before the
// first Update, Invoke and Destroy on their timers, destroyed objects leave at the end of the frame.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> roots = new List<GameObject>();
        private static readonly List<(float due, Object owner, Action action)> timers = new List<(float, Object, Action)>();

        internal static void Later(float due, Object owner, Action action) => timers.Add((due, owner, action));

        // The scene's shown objects, depth first.
        internal static List<GameObject> Shown()
        {
            List<GameObject> shown = new List<GameObject>();
            void Add(GameObject obj)
            {
                if (!obj.activeSelf) return;
                shown.Add(obj);
                foreach (Transform child in obj.transform.children.ToArray()) Add(child.gameObject);
            }
            foreach (GameObject root in roots.ToArray()) Add(root);
            return shown;
        }

        internal static List<T> All<T>() => Shown().SelectMany(o => o.components.OfType<T>()).ToList();

        public static void Frame()
        {
            Time.time += Time.deltaTime;
            List<MonoBehaviour> behaviours = All<MonoBehaviour>();
            foreach (MonoBehaviour b in behaviours) Wake(b);
            foreach (MonoBehaviour b in behaviours.Where(b => !b.started && Alive(b)))
            {
                b.started = true;
                Send(b, "Start");
            }
            foreach (MonoBehaviour b in behaviours.Where(b => b.started && Alive(b))) Send(b, "Update");
            for (List<(float due, Object owner, Action action)> due; (due = timers.FindAll(t => t.due <= Time.time)).Count > 0;)
                foreach (var timer in due)
                {
                    timers.Remove(timer);
                    if (timer.owner is null || !timer.owner.destroyed) timer.action();
                }
        }

        private static bool Alive(MonoBehaviour b) => !b.destroyed && b.gameObject.activeInHierarchy;

        private static void Wake(MonoBehaviour b)
        {
            if (b.awoken) return;
            b.awoken = true;
            Send(b, "Awake");
        }

        // Sent to every shown behaviour, as the app's pause and quit are.
        public static void Broadcast(string message, params object[] args)
        {
            foreach (MonoBehaviour b in All<MonoBehaviour>()) Send(b, message, args);
        }

        public static void Quit()
        {
            Broadcast("OnApplicationQuit");
            PlayerPrefs.Save();
        }

        // Calls the behaviour's method of that name, if it has one; as in Unity, an exception is
        // printed and the frame goes on.
        internal static void Send(MonoBehaviour b, string method, params object[] args)
        {
            MethodInfo m = b.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic,
                                                 null, args.Select(a => a.GetType()).ToArray(), null);
            try
            {
                m?.Invoke(b, args);
            }
            catch (TargetInvocationException e)
            {
                Console.WriteLine(e.InnerException);
            }
        }

        // Clones the object with its children and components, and wakes the clone's behaviours at once.
        internal static GameObject Instantiate(GameObject original, Transform parent)
        {
            GameObject copy = Copy(original);
            copy.transform.SetParent(parent);
            if (copy.activeInHierarchy) foreach (MonoBehaviour b in copy.GetComponentsInChildren<MonoBehaviour>()) Wake(b);
            return copy;
        }

        private static GameObject Copy(GameObject original)
        {
            GameObject copy = new GameObject(original);
            roots.Add(copy);
            foreach (Transform child in original.transform.children) Copy(child.gameObject).transform.SetParent(copy.transform);
            return copy;
        }

        internal static void Remove(Object obj)
        {
            if (obj is GameObject gameObject)
            {
                if (gameObject.transform.parent is null) roots.Remove(gameObject);
                else gameObject.transform.parent.children.Remove(gameObject.transform);
                Mark(gameObject);
            }
            else obj.destroyed = true;
        }

        private static void Mark(GameObject gameObject)
        {
            gameObject.destroyed = true;
            foreach (Component component in gameObject.components) component.destroyed = true;
            foreach (Transform child in gameObject.transform.children) Mark(child.gameObject);
        }
    }
}
