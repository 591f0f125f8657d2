// Stand-in for Unity's object model (Unity is not here): Object with Unity's fake null,
// GameObject, Component, Behaviour and MonoBehaviour. The frame loop lives in Engine.cs.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        internal bool m_Destroyed;
        string m_Name = string.Empty;

        public virtual string name
        {
            get { return m_Name; }
            set { m_Name = value; }
        }

        static bool IsNull(Object o)
        {
            return ReferenceEquals(o, null) || o.m_Destroyed;
        }

        public static bool operator ==(Object a, Object b)
        {
            if (IsNull(a) || IsNull(b))
            {
                return IsNull(a) && IsNull(b);
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object o)
        {
            return !IsNull(o);
        }

        public override bool Equals(object o)
        {
            return this == (o as Object);
        }

        public override int GetHashCode()
        {
            return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
        }

        public override string ToString()
        {
            return name + " (" + GetType().Name + ")";
        }

        public static void Destroy(Object o)
        {
            Engine.Destroy(o);
        }

        public static Object Instantiate(Object original)
        {
            return Engine.Instantiate(original);
        }

        public static void DontDestroyOnLoad(Object o)
        {
            GameObject go = o as GameObject ?? (o as Component).gameObject;
            go.transform.root.gameObject.m_Persistent = true;
        }

        public static Object[] FindObjectsOfType(Type type)
        {
            List<Object> found = new List<Object>();
            foreach (GameObject go in Engine.LiveObjects())
            {
                if (go.activeInHierarchy)
                {
                    foreach (Component c in go.m_Components)
                    {
                        if (type.IsInstanceOfType(c) && !c.m_Destroyed)
                        {
                            found.Add(c);
                        }
                    }
                }
            }
            Array result = Array.CreateInstance(type, found.Count);
            for (int i = 0; i < found.Count; i++)
            {
                result.SetValue(found[i], i);
            }
            return (Object[])result;
        }
    }

    public sealed class GameObject : Object
    {
        internal List<Component> m_Components = new List<Component>();
        internal Transform m_Transform;
        internal bool m_ActiveSelf = true;
        internal bool m_IsAsset;
        internal bool m_Persistent;
        public int layer;
        /// <summary>
        /// Any string is accepted as a tag here, whereas Unity throws when a tag that is not
        /// defined in the project is assigned.
        /// </summary>
        public string tag = "Untagged";

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name)
        {
            this.name = name;
            m_IsAsset = Engine.s_BuildingAsset;
            m_Transform = new Transform();
            m_Transform.m_GameObject = this;
            m_Components.Add(m_Transform);
            Engine.Register(this);
        }

        public Transform transform
        {
            get { return m_Transform; }
        }

        public bool activeSelf
        {
            get { return m_ActiveSelf; }
        }

        public bool activeInHierarchy
        {
            get
            {
                return m_ActiveSelf && (m_Transform.parent == null || m_Transform.parent.gameObject.activeInHierarchy);
            }
        }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value)
            {
                return;
            }
            // Deactivating only clears the flag here; Unity also calls OnDisable on the object's
            // enabled scripts.
            m_ActiveSelf = value;
            if (activeInHierarchy)
            {
                Engine.AwakeTree(this);
            }
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type, true);
            c.m_GameObject = this;
            m_Components.Add(c);
            Engine.SetSerializedDefaults(c);
            if (!m_IsAsset && activeInHierarchy && !Engine.s_DeferAwake)
            {
                Engine.CallAwake(c);
            }
            return c;
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in m_Components)
            {
                if (type.IsInstanceOfType(c) && !c.m_Destroyed)
                {
                    return c;
                }
            }
            return null;
        }

        public T GetComponent<T>()
        {
            return (T)(object)GetComponent(typeof(T));
        }

        public T[] GetComponents<T>()
        {
            List<T> list = new List<T>();
            foreach (Component c in m_Components)
            {
                if (c is T && !c.m_Destroyed)
                {
                    list.Add((T)(object)c);
                }
            }
            return list.ToArray();
        }

        public T GetComponentInChildren<T>()
        {
            T[] all = GetComponentsInChildren<T>();
            return all.Length > 0 ? all[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            List<T> list = new List<T>();
            Collect(this, includeInactive, list);
            return list.ToArray();
        }

        static void Collect<T>(GameObject go, bool includeInactive, List<T> list)
        {
            if (!includeInactive && !go.activeInHierarchy)
            {
                return;
            }
            list.AddRange(go.GetComponents<T>());
            foreach (Transform child in go.m_Transform.m_Children)
            {
                Collect(child.gameObject, includeInactive, list);
            }
        }

        public void SendMessage(string methodName, object value = null)
        {
            foreach (Component c in m_Components.ToArray())
            {
                if (c is MonoBehaviour && !c.m_Destroyed)
                {
                    Engine.Call((MonoBehaviour)c, methodName, value);
                }
            }
        }

        public Collider collider
        {
            get { return GetComponent<Collider>(); }
        }

        public Rigidbody rigidbody
        {
            get { return GetComponent<Rigidbody>(); }
        }

        public Animation animation
        {
            get { return GetComponent<Animation>(); }
        }

        public Camera camera
        {
            get { return GetComponent<Camera>(); }
        }

    }

    public class Component : Object
    {
        internal GameObject m_GameObject;

        public GameObject gameObject
        {
            get { return m_GameObject; }
        }

        public Transform transform
        {
            get { return m_GameObject.m_Transform; }
        }

        public override string name
        {
            get { return m_GameObject.name; }
            set { m_GameObject.name = value; }
        }

        public Collider collider
        {
            get { return m_GameObject.collider; }
        }

        public Rigidbody rigidbody
        {
            get { return m_GameObject.rigidbody; }
        }

        public Animation animation
        {
            get { return m_GameObject.animation; }
        }

        public Camera camera
        {
            get { return m_GameObject.camera; }
        }

        public T GetComponent<T>()
        {
            return m_GameObject.GetComponent<T>();
        }

        public Component GetComponent(Type type)
        {
            return m_GameObject.GetComponent(type);
        }

        public T[] GetComponents<T>()
        {
            return m_GameObject.GetComponents<T>();
        }

        public T GetComponentInChildren<T>()
        {
            return m_GameObject.GetComponentInChildren<T>();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            return m_GameObject.GetComponentsInChildren<T>(includeInactive);
        }

        public void SendMessage(string methodName, object value = null)
        {
            m_GameObject.SendMessage(methodName, value);
        }
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// A plain field in this stub: switching it calls neither OnEnable nor OnDisable, unlike
        /// Unity's enabled property.
        /// </summary>
        public bool enabled = true;
    }

    public class Coroutine
    {
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float m_Seconds;

        public WaitForSeconds(float seconds)
        {
            m_Seconds = seconds;
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool m_Awoken;
        internal bool m_Started;

        public void Invoke(string methodName, float time)
        {
            Engine.AddInvoke(this, methodName, time);
        }

        public void CancelInvoke(string methodName)
        {
            Engine.CancelInvoke(this, methodName);
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return Engine.StartCoroutine(this, routine);
        }
    }
}
