// Stand-in for the Unity engine (UnityEngine), which is not rebuilt here: the object model that the game's
// scripts run on, with Unity's lifecycle order, written from what the game calls.
using System;
using System.Collections;
using System.Linq;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Base of every engine object. A destroyed object compares equal to null, as in Unity.
    /// </summary>
    public class Object
    {
        internal bool m_destroyed;

        public string name { get; set; }

        public static implicit operator bool(Object obj)
        {
            return !ReferenceEquals(obj, null) && !obj.m_destroyed;
        }

        public static bool operator ==(Object a, Object b)
        {
            return a ? ReferenceEquals(a, b) : !b;
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public override bool Equals(object other)
        {
            return ReferenceEquals(this, other);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// Takes effect at the end of the frame.
        /// </summary>
        public static void Destroy(Object obj)
        {
            Engine.Destroy(obj);
        }

        /// <summary>
        /// Builds a new object from a prefab that Resources.Load returned.
        /// </summary>
        public static GameObject Instantiate(GameObject original, Transform parent = null)
        {
            return Resources.Build(original.m_prefabPath, parent);
        }

        public static Object FindObjectOfType(Type type)
        {
            return Engine.ActiveComponents().FirstOrDefault(type.IsInstanceOfType);
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_components = new List<Component>();
        internal readonly string m_prefabPath;
        private bool m_activeSelf = true;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            m_components.Add(transform);
            Engine.s_objects.Add(this);
        }

        /// <summary>
        /// A prefab: an asset, not an object of the scene.
        /// </summary>
        internal GameObject(string name, string prefabPath)
        {
            this.name = name;
            m_prefabPath = prefabPath;
        }

        public Transform transform { get; }
        public GameObject gameObject => this;
        public bool activeSelf => m_activeSelf;
        public bool activeInHierarchy => m_activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            bool wasActive = activeInHierarchy;
            m_activeSelf = value;
            if (wasActive != activeInHierarchy)
            {
                Engine.Propagate(this, !wasActive);
            }
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        /// <summary>
        /// Adds the components it requires first; on an active object Awake and OnEnable run at once.
        /// </summary>
        public Component AddComponent(Type type)
        {
            foreach (RequireComponent require in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (GetComponent(require.m_type) == null)
                {
                    AddComponent(require.m_type);
                }
            }

            Component component = (Component)Activator.CreateInstance(type);
            component.gameObject = this;
            m_components.Add(component);
            if (activeInHierarchy)
            {
                Engine.Wake(component);
            }
            return component;
        }

        public T GetComponent<T>() where T : Component
        {
            return (T)GetComponent(typeof(T));
        }

        public Component GetComponent(Type type)
        {
            return m_components.FirstOrDefault(type.IsInstanceOfType);
        }

        /// <summary>
        /// Looks at this object first, then down its children.
        /// </summary>
        public T GetComponentInChildren<T>() where T : Component
        {
            return GetComponent<T>() ?? transform.m_children.Select(c => c.gameObject.GetComponentInChildren<T>()).FirstOrDefault(c => c != null);
        }

        public static GameObject Find(string name)
        {
            return Engine.s_objects.FirstOrDefault(o => o.name == name && o.activeInHierarchy);
        }

        public void SendMessage(string methodName, object value)
        {
            foreach (Component component in m_components.ToList())
            {
                Engine.Send(component, methodName, value);
            }
        }
    }

    public class Component : Object
    {
        internal bool m_awoken;
        internal bool m_started;

        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public T GetComponent<T>() where T : Component
        {
            return gameObject.GetComponent<T>();
        }
    }

    public class Transform : Component
    {
        internal readonly List<Transform> m_children = new List<Transform>();

        public Transform parent { get; private set; }
        public int childCount => m_children.Count;

        public Transform GetChild(int index)
        {
            return m_children[index];
        }

        public void SetParent(Transform newParent)
        {
            parent?.m_children.Remove(this);
            parent = newParent;
            newParent?.m_children.Add(this);
        }
    }

    public class Behaviour : Component
    {
    }

    public class MonoBehaviour : Behaviour
    {
        /// <summary>
        /// Runs the routine at once up to its first yield, then once a frame after Update.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            Coroutine coroutine = new Coroutine(this, routine);
            Engine.s_coroutines.Add(coroutine);
            coroutine.Step();
            return coroutine;
        }

        public void StopCoroutine(Coroutine routine)
        {
            routine.m_stopped = true;
        }

        /// <summary>
        /// Stops only a coroutine started with this same enumerator instance.
        /// </summary>
        public void StopCoroutine(IEnumerator routine)
        {
            foreach (Coroutine coroutine in Engine.s_coroutines.Where(c => c.m_owner == this && c.m_root == routine))
            {
                coroutine.m_stopped = true;
            }
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        internal readonly Type m_type;

        public RequireComponent(Type type)
        {
            m_type = type;
        }
    }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class RuntimeInitializeOnLoadMethodAttribute : Attribute
    {
    }
}
