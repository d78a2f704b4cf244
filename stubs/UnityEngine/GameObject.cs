// Stand-in for the Unity engine's GameObject, Component, Behaviour, MonoBehaviour, ScriptableObject
// and Transform (not the engine): the hierarchy, path lookups, components, and Awake/OnDestroy as
// the engine calls them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Keeps a static list of root objects for Find, and wakes components by reflection when their
    /// hierarchy first becomes active, through SetActive, AddComponent or SetParent; only Awake and
    /// OnDestroy ever run, never OnEnable, OnDisable, Start or Update.
    /// </summary>
    public sealed class GameObject : Object
    {
        private static readonly List<GameObject> s_roots = new List<GameObject>();
        internal readonly List<Component> m_components = new List<Component>();
        internal bool m_activeSelf = true;
        /// <summary>Set on prefabs read from an asset bundle: assets are not in any scene.</summary>
        internal bool m_isAsset;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, true)
        {
        }

        internal GameObject(string name, bool inScene)
        {
            this.name = name;
            Attach(new Transform());
            if (inScene) s_roots.Add(this);
            else m_isAsset = true;
        }

        public Transform transform => (Transform)m_components[0];
        public GameObject gameObject => this;
        public bool activeSelf => m_activeSelf;

        public bool activeInHierarchy
        {
            get
            {
                if (!m_activeSelf || m_destroyed) return false;
                Transform parent = transform.parent;
                return parent != null ? parent.gameObject.activeInHierarchy : !m_isAsset;
            }
        }

        /// <summary>Finds an active object by name, or by a path from a root ("root/a/b").</summary>
        public static GameObject Find(string path)
        {
            string[] parts = path.Split('/');
            foreach (GameObject root in s_roots.ToArray())
            {
                // Unlike Unity, which finds a name without a slash anywhere in the scene, a
                // one-part name here matches only root objects, and a longer path must start at a
                // root.
                if (root == null || !root.activeInHierarchy || root.name != parts[0]) continue;
                if (parts.Length == 1) return root;
                Transform found = root.transform.Find(string.Join("/", parts.Skip(1)));
                if (found != null && found.gameObject.activeInHierarchy) return found.gameObject;
            }

            return null;
        }

        public void SetActive(bool value)
        {
            m_activeSelf = value;
            if (value) WakeIfActive();
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

        public Component GetComponent(Type type) => m_components.FirstOrDefault(c => c != null && type.IsInstanceOfType(c));

        /// <summary>
        /// This overload and GetComponentsInChildren&lt;T&gt;() below include inactive children,
        /// whereas Unity's overloads without the flag search active objects only.
        /// </summary>
        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(true);

        public T GetComponentInChildren<T>(bool includeInactive) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();

        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(true);

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var found = new List<T>();
            Collect(this, includeInactive, found);
            return found.ToArray();
        }

        private static void Collect<T>(GameObject go, bool includeInactive, List<T> found)
        {
            if (!includeInactive && !go.m_activeSelf) return;
            found.AddRange(go.m_components.OfType<T>());
            foreach (Transform child in go.transform.m_children)
                Collect(child.gameObject, includeInactive, found);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            var component = (Component)Activator.CreateInstance(type, true);
            Attach(component);
            if (activeInHierarchy) component.Wake();
            return component;
        }

        internal void Attach(Component component)
        {
            component.m_gameObject = this;
            m_components.Add(component);
        }

        internal void RemoveComponent(Component component)
        {
            if (!m_components.Remove(component)) return;
            component.CallOnDestroy();
            component.m_destroyed = true;
        }

        /// <summary>Runs Awake on every component not yet awake, once the hierarchy is active.</summary>
        internal void WakeIfActive()
        {
            if (!activeInHierarchy) return;
            foreach (Component component in m_components.ToArray())
                component.Wake();
            foreach (Transform child in transform.m_children.ToArray())
                child.gameObject.WakeIfActive();
        }

        internal void DestroyHierarchy()
        {
            foreach (Transform child in transform.m_children.ToArray())
                child.gameObject.DestroyHierarchy();
            foreach (Component component in m_components.ToArray())
            {
                component.CallOnDestroy();
                component.m_destroyed = true;
            }

            transform.SetParent(null, false);
            s_roots.Remove(this);
            m_destroyed = true;
        }

        internal void SetRoot(bool isRoot)
        {
            s_roots.Remove(this);
            if (isRoot && !m_isAsset) s_roots.Add(this);
        }
    }

    public class Component : Object
    {
        internal GameObject m_gameObject;
        private bool m_awake;

        public GameObject gameObject => m_gameObject;
        public Transform transform => m_gameObject.transform;

        public override string name
        {
            get => m_gameObject != null ? m_gameObject.name : base.name;
            set
            {
                if (m_gameObject != null) m_gameObject.name = value;
                else base.name = value;
            }
        }

        public T GetComponent<T>() => m_gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>() => m_gameObject.GetComponentInChildren<T>();
        public T[] GetComponentsInChildren<T>() => m_gameObject.GetComponentsInChildren<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive) => m_gameObject.GetComponentsInChildren<T>(includeInactive);

        internal void Wake()
        {
            if (m_awake || m_destroyed) return;
            m_awake = true;
            Invoke("Awake");
        }

        internal void CallOnDestroy()
        {
            if (m_awake) Invoke("OnDestroy");
        }

        /// <summary>Calls the most derived message method of that name; an exception is logged.</summary>
        private void Invoke(string message)
        {
            for (Type type = GetType(); type != null && type != typeof(Component); type = type.BaseType)
            {
                MethodInfo method = type.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (method == null) continue;
                try
                {
                    method.Invoke(this, null);
                }
                catch (TargetInvocationException e)
                {
                    Debug.LogError(e.InnerException);
                }

                return;
            }
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));

        /// <summary>
        /// Unity calls Awake on a new ScriptableObject; this creates it by reflection and calls
        /// nothing.
        /// </summary>
        public static ScriptableObject CreateInstance(Type type) => (ScriptableObject)Activator.CreateInstance(type, true);
    }

    /// <summary>Positions are plain offsets: rotation and scale do not move children.</summary>
    public class Transform : Component
    {
        internal readonly List<Transform> m_children = new List<Transform>();
        private Transform m_parent;

        public Vector3 localPosition;
        public Quaternion rotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Transform parent => m_parent;
        public int childCount => m_children.Count;
        public Transform GetChild(int index) => m_children[index];

        public Vector3 position
        {
            get => m_parent != null ? m_parent.position + localPosition : localPosition;
            set => localPosition = m_parent != null ? value - m_parent.position : value;
        }

        public Transform Find(string path)
        {
            Transform current = this;
            foreach (string part in path.Split('/'))
            {
                current = current.m_children.FirstOrDefault(c => c.gameObject.name == part);
                if (current == null) return null;
            }

            return current;
        }

        public void SetParent(Transform newParent) => SetParent(newParent, true);

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            Vector3 world = position;
            m_parent?.m_children.Remove(this);
            m_parent = newParent;
            newParent?.m_children.Add(this);
            gameObject.SetRoot(newParent == null);
            if (worldPositionStays) position = world;
            gameObject.WakeIfActive();
        }
    }
}
