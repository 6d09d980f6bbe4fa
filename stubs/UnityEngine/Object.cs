// Stand-in for the Unity engine (Unity can't be had here): objects, components, transforms and the copy
// that Instantiate makes, with only the members that src/ and example/ call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Object adds Unity's rule that a destroyed object equals null. GameObject keeps a component
    /// list and, through its Transform, a tree of children, and registers itself and each
    /// MonoBehaviour with Engine, which wakes and runs them. Instantiate works in two passes: Clone
    /// rebuilds the tree and fills a map from each original to its copy, then component fields are
    /// copied through that map.
    /// </summary>
    public class Object
    {
        internal bool destroyed;

        public virtual string name { get; set; }

        // A destroyed object compares equal to null, as in Unity.
        public static bool operator ==(Object a, Object b)
        {
            if (a is null || b is null)
                return (a is null || a.destroyed) && (b is null || b.destroyed);
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public override bool Equals(object other) => other is Object o && this == o;

        public override int GetHashCode() => base.GetHashCode();

        /// <summary>
        /// Copies a GameObject with its children and components. Public fields are copied; a reference to an
        /// object inside the copied hierarchy points at its copy; arrays and lists are copied, not shared.
        /// </summary>
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            var map = new Dictionary<Object, Object>();
            var source = (GameObject)(Object)original;
            GameObject copy = GameObject.Clone(source, null, map);
            // Only public instance fields are copied here; Unity also copies private fields marked
            // SerializeField.
            foreach (var pair in map)
                if (pair.Key is Component c && !(c is Transform))
                    foreach (FieldInfo field in c.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
                        field.SetValue(pair.Value, CopyValue(field.GetValue(c), map));
            copy.name = source.name + "(Clone)";
            // The copy is always made active and only its position is set, with the rotation
            // argument ignored; Unity keeps the original's active state and applies the rotation.
            copy.active = true;
            copy.transform.position = position;
            Engine.Awaken(copy);
            return (T)(Object)copy;
        }

        static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            if (value is Object o)
                return map.TryGetValue(o, out Object mapped) ? mapped : o;
            if (value is Array array)
            {
                var copy = (Array)array.Clone();
                if (copy.Rank == 1)
                    for (int i = 0; i < copy.Length; i++)
                        copy.SetValue(CopyValue(copy.GetValue(i), map), i);
                return copy;
            }
            if (value is IList list && value.GetType().IsGenericType)
            {
                var copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list)
                    copy.Add(CopyValue(item, map));
                return copy;
            }
            return value;
        }

        /// <summary>Destroys a GameObject (or a component's object) with its children at once.</summary>
        public static void DestroyImmediate(Object obj)
        {
            GameObject go = obj as GameObject ?? (obj as Component)?.gameObject;
            if (go is null || go.destroyed)
                return;
            go.transform.parent?.children.Remove(go.transform);
            go.Kill();
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool active = true;
        internal bool prefab;

        public Transform transform { get; }

        public GameObject(string name)
        {
            this.name = name;
            transform = (Transform)Attach(typeof(RectTransform));
            Engine.objects.Add(this);
        }

        public bool activeSelf => active;

        public bool activeInHierarchy => active && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);

        /// <summary>In the scene: not destroyed and not part of a prefab that the scene builder keeps aside.</summary>
        internal bool InScene
        {
            get
            {
                Transform root = transform;
                while (root.parent is not null)
                    root = root.parent;
                return !destroyed && !root.gameObject.prefab;
            }
        }

        internal Component Attach(Type type)
        {
            var component = (Component)Activator.CreateInstance(type, true);
            component.gameObject = this;
            components.Add(component);
            if (component is MonoBehaviour behaviour)
                Engine.behaviours.Add(behaviour);
            return component;
        }

        public T AddComponent<T>() where T : Component
        {
            var component = (T)Attach(typeof(T));
            if (component is MonoBehaviour behaviour && InScene && activeInHierarchy)
                Engine.Awake(behaviour);
            return component;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
                if (c is T found)
                    return found;
            return default;
        }

        /// <summary>The components of this object and its active children, depth first; none when inactive.</summary>
        public T[] GetComponentsInChildren<T>()
        {
            var found = new List<T>();
            if (activeInHierarchy)
                Collect(found);
            return found.ToArray();
        }

        void Collect<T>(List<T> found)
        {
            foreach (Component c in components)
                if (c is T t)
                    found.Add(t);
            foreach (Transform child in transform.children)
                if (child.gameObject.active)
                    child.gameObject.Collect(found);
        }

        public void SetActive(bool value)
        {
            bool was = activeInHierarchy;
            active = value;
            if (!was && activeInHierarchy)
                Engine.Awaken(this);
        }

        /// <summary>Finds an active object by its path of names joined by '/', from a root.</summary>
        public static GameObject Find(string name)
        {
            string[] parts = name.Split('/');
            foreach (GameObject root in Engine.objects)
            {
                // A name without '/' matches only root objects in this stub, unlike Unity, which
                // finds an active object of that name at any depth.
                if (root.destroyed || root.prefab || !root.active || root.transform.parent is not null || root.name != parts[0])
                    continue;
                Transform t = root.transform;
                for (int i = 1; i < parts.Length && t is not null; i++)
                    t = t.children.Find(c => c.gameObject.active && c.name == parts[i]);
                if (t is not null)
                    return t.gameObject;
            }
            return null;
        }

        internal void Kill()
        {
            destroyed = true;
            foreach (Component c in components)
                c.destroyed = true;
            foreach (Transform child in transform.children.ToArray())
                child.gameObject.Kill();
        }

        internal static GameObject Clone(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name) { active = source.active };
            map[source] = copy;
            var from = (RectTransform)source.transform;
            var to = (RectTransform)copy.transform;
            map[from] = to;
            to.local = from.local;
            to.localScale = from.localScale;
            to.sizeDelta = from.sizeDelta;
            to.angles = from.angles;
            if (parent is not null)
            {
                to.parent_ = parent;
                parent.children.Add(to);
            }
            foreach (Component c in source.components)
                if (!(c is Transform))
                    map[c] = copy.Attach(c.GetType());
            foreach (Transform child in from.children)
                Clone(child.gameObject, to, map);
            return copy;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;

        public override string name
        {
            get => gameObject.name;
            set => gameObject.name = value;
        }

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>();
    }

    public class MonoBehaviour : Component
    {
        internal bool awoken, started;

        public static void print(object message) => Debug.Log(message);
    }

    public class Transform : Component
    {
        internal Vector3 local;
        internal Vector3 angles;
        internal Transform parent_;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localScale { get; set; } = new Vector3(1, 1, 1);

        /// <summary>World position: the parent's position plus the local one.</summary>
        public Vector3 position
        {
            // World position ignores the parents' rotation and scale in this stub, unlike Unity.
            get => parent_ is null ? local : parent_.position + local;
            set => local = parent_ is null ? value : value - parent_.position;
        }

        public Transform parent
        {
            get => parent_ is null || parent_.destroyed ? null : parent_;
            set => SetParent(value);
        }

        /// <summary>Moves the transform under another, keeping its world position.</summary>
        public void SetParent(Transform p)
        {
            Vector3 world = position;
            parent_?.children.Remove(this);
            parent_ = p;
            p?.children.Add(this);
            position = world;
        }

        public void Rotate(Vector3 eulers) => angles += eulers;
    }

    public class RectTransform : Transform
    {
        public Vector2 anchoredPosition
        {
            get => local;
            set => local = new Vector3(value.x, value.y, local.z);
        }

        public Vector2 sizeDelta { get; set; }
    }
}
