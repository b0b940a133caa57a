// Stand-in for the Unity engine (not the engine itself): objects, components, the scene's hierarchy
// and the frame loop, with only the members that the game's scripts call. Nothing is rendered.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        public virtual string name { get; set; }
        internal bool destroyed;

        // Unity's null: a destroyed object compares equal to null.
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed, bNull = b is null || b.destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => other is Object o ? this == o : other == null && destroyed;
        public override int GetHashCode() => base.GetHashCode();

        // Takes effect at the end of the frame, or t seconds later.
        public static void Destroy(Object obj, float t = 0f)
        {
            if (obj != null) Engine.Later(Time.time + t, null, () => Engine.Remove(obj));
        }

        public static GameObject Instantiate(GameObject original)
        {
            return Engine.Instantiate(original, null);
        }

        // position is in world space; the rotation is only stored.
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation, Transform parent)
        {
            GameObject copy = Engine.Instantiate(original, parent);
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            return copy;
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        public Transform transform { get; private set; }
        public int layer;
        public string tag = "Untagged";
        public bool activeSelf { get; private set; } = true;
        public bool activeInHierarchy => activeSelf && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);

        // Passing typeof(RectTransform) makes it the object's transform, as for UI objects.
        public GameObject(string name, params Type[] types)
        {
            this.name = name;
            transform = (Transform)AddComponent(types.Contains(typeof(RectTransform)) ? typeof(RectTransform) : typeof(Transform));
            Engine.roots.Add(this);
            foreach (Type type in types.Where(t => t != typeof(RectTransform))) AddComponent(type);
        }

        // A copy of the original with the same components, each copied field by field; no children.
        internal GameObject(GameObject original)
        {
            name = original.name;
            layer = original.layer;
            tag = original.tag;
            activeSelf = original.activeSelf;
            foreach (Component component in original.components)
            {
                Component copy = component.Copy(this);
                components.Add(copy);
                if (copy is Transform t) transform = t;
            }
        }

        /// <summary>
        /// Awake is not called here, unlike Unity, whose AddComponent runs a new MonoBehaviour's
        /// Awake at once.
        /// </summary>
        public Component AddComponent(Type type)
        {
            Component component = (Component)Activator.CreateInstance(type);
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        /// <summary>
        /// Only the flag is set here, unlike Unity, which also calls OnEnable or OnDisable on the
        /// object's scripts.
        /// </summary>
        public void SetActive(bool value) => activeSelf = value;
        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();

        // The object itself first, then its children depth first, shown or hidden.
        public T[] GetComponentsInChildren<T>()
        {
            return components.OfType<T>().Concat(transform.children.SelectMany(c => c.gameObject.GetComponentsInChildren<T>())).ToArray();
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; !(t is null); t = t.parent)
                foreach (T component in t.gameObject.components.OfType<T>()) return component;
            return default;
        }

        public static GameObject Find(string name) => Engine.Shown().FirstOrDefault(o => o.name == name);
        public static GameObject[] FindGameObjectsWithTag(string tag) => Engine.Shown().Where(o => o.tag == tag).ToArray();
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }

        internal virtual Component Copy(GameObject owner)
        {
            Component copy = (Component)MemberwiseClone();
            copy.gameObject = owner;
            return copy;
        }

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInParent<T>() => gameObject.GetComponentInParent<T>();
    }

    public class Transform : Component
    {
        internal Transform parentTransform;
        internal List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Vector3 localScale = new Vector3(1f, 1f, 1f);
        public Vector3 eulerAngles;
        public Quaternion rotation;

        public Transform parent => parentTransform;
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        public int GetSiblingIndex() => parent is null ? Engine.roots.IndexOf(gameObject) : parent.children.IndexOf(this);

        // No rotation or scale maths: a child's position is its parent's plus its own.
        public Vector3 position
        {
            get => parent is null ? localPosition : parent.position + localPosition;
            set => localPosition = parent is null ? value : value - parent.position;
        }

        public void SetParent(Transform newParent)
        {
            if (parent is null) Engine.roots.Remove(gameObject);
            else parent.children.Remove(this);
            parentTransform = newParent;
            if (newParent is null) Engine.roots.Add(gameObject);
            else newParent.children.Add(this);
        }

        internal override Component Copy(GameObject owner)
        {
            Transform copy = (Transform)base.Copy(owner);
            copy.parentTransform = null;
            copy.children = new List<Transform>();
            return copy;
        }

        public void Translate(Vector3 translation) => localPosition += translation;
        /// <summary>
        /// Only eulerAngles is summed and rotation is left as it was, unlike Unity, where Rotate
        /// turns the transform's rotation.
        /// </summary>
        public void Rotate(float x, float y, float z) => eulerAngles += new Vector3(x, y, z);
        /// <summary>
        /// The direction comes back unchanged, unlike Unity, which turns it by the transform's
        /// rotation.
        /// </summary>
        public Vector3 TransformDirection(Vector3 direction) => direction;
    }

    public class RectTransform : Transform
    {
        public Vector2 anchorMax;
        public Rect rect;
    }

    public class MonoBehaviour : Component
    {
        internal bool awoken, started;

        internal override Component Copy(GameObject owner)
        {
            MonoBehaviour copy = (MonoBehaviour)base.Copy(owner);
            copy.awoken = copy.started = false;
            return copy;
        }

        public void Invoke(string methodName, float time)
        {
            Engine.Later(Time.time + time, this, () => Engine.Send(this, methodName));
        }

        public static void print(object message) => Console.WriteLine(message);
    }
}
