// A stand-in for the Unity engine, which can't run here: objects, game objects and their components.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
#pragma warning disable CS0660, CS0661 // == is Unity's null check; Equals stays reference equality.
    /// <summary>
    /// Base of everything the engine owns; a destroyed object compares equal to null, as in Unity.
    /// </summary>
    public class Object
    {
        internal bool Destroyed;

        public string name { get; set; }

        public static bool operator ==(Object a, Object b)
        {
            bool aIsNull = a is null || a.Destroyed;
            bool bIsNull = b is null || b.Destroyed;
            return aIsNull || bIsNull ? aIsNull && bIsNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        /// <summary>
        /// Clones at the original's world position, with no parent.
        /// </summary>
        public static GameObject Instantiate(GameObject original)
        {
            return Instantiate(original, original.transform.position, Quaternion.identity);
        }

        /// <summary>
        /// Clones under the parent, keeping the original's local position.
        /// </summary>
        public static GameObject Instantiate(GameObject original, Transform parent)
        {
            return Clone(original, parent, original.name + "(Clone)");
        }

        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            var copy = Clone(original, null, original.name + "(Clone)");
            copy.transform.position = position;
            return copy;
        }

        /// <summary>
        /// Deferred to the end of the frame; a component is removed alone, a game object with its
        /// children.
        /// </summary>
        public static void Destroy(Object target)
        {
            Engine.Doomed.Add(target);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            ((target as Component)?.gameObject ?? (GameObject)target).KeptOnLoad = true;
        }

        /// <summary>
        /// The components of type T on every object active in the hierarchy.
        /// </summary>
        public static T[] FindObjectsOfType<T>() where T : Component
        {
            return Engine.Objects.Where(o => o.activeInHierarchy).SelectMany(o => o.Components.OfType<T>()).ToArray();
        }

        private static GameObject Clone(GameObject original, Transform parent, string name)
        {
            var copy = new GameObject(name) { tag = original.tag };
            copy.SetActive(original.activeSelf);
            copy.transform.parent = parent;
            copy.transform.Local = original.transform.Local;
            foreach (var component in original.Components)
            {
                copy.Attach((Component)component.MemberwiseClone());
            }
            foreach (var child in original.transform.Children.ToList())
            {
                Clone(child.gameObject, copy.transform, child.gameObject.name);
            }
            return copy;
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> Components = new List<Component>();
        internal bool KeptOnLoad;

        public string tag = "Untagged";

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform(this);
            Engine.Objects.Add(this);
        }

        public Transform transform { get; }

        public bool activeSelf { get; private set; } = true;

        /// <summary>
        /// False when this object or any of its parents is inactive.
        /// </summary>
        public bool activeInHierarchy
        {
            get { return activeSelf && (transform.parent is null || transform.parent.gameObject.activeInHierarchy); }
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            return Engine.Objects.FirstOrDefault(o => o.tag == tag && o.activeInHierarchy);
        }

        public void SetActive(bool value)
        {
            activeSelf = value;
        }

        public bool CompareTag(string tag)
        {
            return this.tag == tag;
        }

        public T GetComponent<T>()
        {
            return Components.OfType<T>().FirstOrDefault();
        }

        public T AddComponent<T>() where T : Component, new()
        {
            return (T)Attach(new T());
        }

        internal Component Attach(Component component)
        {
            component.gameObject = this;
            Components.Add(component);
            if (component is MonoBehaviour behaviour)
            {
                Engine.Behaviours.Add(behaviour);
            }
            return component;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform
        {
            get { return gameObject.transform; }
        }

        /// <summary>
        /// What the renderer's stand-in prints for this component, or null when it shows nothing.
        /// </summary>
        internal virtual string Shows()
        {
            return null;
        }
    }

    /// <summary>
    /// A position in world units, translation only; its children follow it.
    /// </summary>
    public class Transform : Component
    {
        internal readonly List<Transform> Children = new List<Transform>();
        internal Vector3 Local;
        private Transform _parent;

        internal Transform(GameObject owner)
        {
            gameObject = owner;
        }

        public Vector3 position
        {
            get { return _parent is null ? Local : _parent.position + Local; }
            set { Local = _parent is null ? value : value - _parent.position; }
        }

        /// <summary>
        /// Setting it keeps the world position.
        /// </summary>
        public Transform parent
        {
            get { return _parent; }
            set
            {
                var world = position;
                _parent?.Children.Remove(this);
                _parent = value;
                _parent?.Children.Add(this);
                position = world;
            }
        }

        public int childCount
        {
            get { return Children.Count; }
        }

        public Transform GetChild(int index)
        {
            return Children[index];
        }
    }

    /// <summary>
    /// A script; the engine calls its private Awake, Start, FixedUpdate and Update by name.
    /// </summary>
    public class MonoBehaviour : Component
    {
        internal bool Started;

        /// <summary>
        /// Runs the routine at once up to its first yield.
        /// </summary>
        public void StartCoroutine(System.Collections.IEnumerator routine)
        {
            Engine.Resume(this, routine);
        }
    }
}
