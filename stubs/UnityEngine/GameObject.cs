// Stand-in for Unity's GameObject: components, tag/layer, activation with lifecycle, SendMessage and prefabs.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum SendMessageOptions
    {
        RequireReceiver = 0,
        DontRequireReceiver = 1
    }

    public sealed class GameObject : Object
    {
        [NonSerialized] internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfValue = true;
        internal bool keepOnLoad;
        internal bool registered;
        bool prefab;

        /// <summary>
        /// A plain field that takes any string, where Unity's tag property throws when it is set to
        /// a tag that is not defined.
        /// </summary>
        public string tag = "Untagged";
        /// <summary>
        /// Any int is kept here, where Unity reports an error for a layer outside 0 to 31.
        /// </summary>
        public int layer;

        public Transform transform { get; }
        public GameObject gameObject { get { return this; } }

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, true) { }

        internal GameObject(string name, bool register)
        {
            this.name = name;
            transform = new Transform();
            transform.gameObject = this;
            components.Add(transform);
            if (register)
            {
                Engine.Register(this);
            }
        }

        // A prefab is a hierarchy kept out of the scene: no lifecycle, no physics, not found by Find*;
        // it is only cloned by Instantiate. Call on the root before adding scripts.
        public GameObject MakePrefab()
        {
            prefab = true;
            Engine.Sync(this);
            return this;
        }

        public bool isPrefab { get { return transform.root.gameObject.prefab; } }

        public bool activeSelf { get { return activeSelfValue; } }

        public bool activeInHierarchy { get { return registered && !destroyed && ActiveChain() && !isPrefab; } }

        internal bool ActiveChain()
        {
            return activeSelfValue && (transform.parent == null || transform.parent.gameObject.ActiveChain());
        }

        public void SetActive(bool value)
        {
            if (activeSelfValue != value)
            {
                activeSelfValue = value;
                Engine.Sync(this);
            }
        }

        /// <summary>
        /// Compares the strings only, where Unity's CompareTag also reports an error when the tag
        /// is not defined.
        /// </summary>
        public bool CompareTag(string tag) { return this.tag == tag; }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent require in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (Type needed in new[] { require.m_Type0, require.m_Type1 })
                {
                    if (needed != null && GetComponent(needed) == null)
                    {
                        AddComponent(needed);
                    }
                }
            }
            // Unity refuses a second Transform, and a second copy of a script marked
            // DisallowMultipleComponent, but this stub adds both.
            Component component = (Component)Activator.CreateInstance(type, true);
            component.gameObject = this;
            components.Add(component);
            Engine.SyncComponent(component);
            return component;
        }

        public T GetComponent<T>() { return GetComponent(typeof(T)) is T found ? found : default(T); }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
            {
                if (type.IsInstanceOfType(c))
                {
                    return c;
                }
            }
            return null;
        }

        public Component GetComponent(string type)
        {
            foreach (Component c in components)
            {
                if (c.GetType().Name == type || c.GetType().FullName == type)
                {
                    return c;
                }
            }
            return null;
        }

        public T[] GetComponents<T>()
        {
            List<T> found = new List<T>();
            foreach (Component c in components)
            {
                if (c is T t)
                {
                    found.Add(t);
                }
            }
            return found.ToArray();
        }

        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            T[] all = GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> found = new List<T>();
            Collect(this, includeInactive, found);
            return found.ToArray();
        }

        static void Collect<T>(GameObject go, bool includeInactive, List<T> found)
        {
            if (!includeInactive && !go.ActiveChain())
            {
                return;
            }
            foreach (Component c in go.components)
            {
                if (c is T t)
                {
                    found.Add(t);
                }
            }
            foreach (Transform child in go.transform.children)
            {
                Collect(child.gameObject, includeInactive, found);
            }
        }

        public T GetComponentInParent<T>()
        {
            // Climbs through inactive ancestors too, unlike Unity's GetComponentInParent without
            // includeInactive, which skips components on inactive objects.
            for (Transform t = transform; t != null; t = t.parent)
            {
                T found = t.gameObject.GetComponent<T>();
                if (found != null)
                {
                    return found;
                }
            }
            return default(T);
        }

        public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            if (!Engine.Send(this, methodName, value) && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
            }
        }
    }
}
