// Stand-in for Unity's player loop (Unity is not here): message dispatch by reflection,
// Instantiate/Destroy, Invoke, coroutines, scene loading, and EngineHost, the one class the
// host program (player/) and the tests use to register content, step frames and feed input.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// The host's handle on the engine: register scenes and prefabs, load the first scene, step one
    /// frame of a given delta (Awake, Start, FixedUpdate and physics, Update, Invoke timers,
    /// coroutines, animation, LateUpdate, destroys, scene loads) and set the input.
    /// </summary>
    public static class EngineHost
    {
        public static TextWriter Log = Console.Out;

        public static string CurrentScene
        {
            get { return Engine.s_CurrentScene; }
        }

        public static void RegisterScene(string name, Action build)
        {
            Engine.s_Scenes[name] = build;
        }

        public static void RegisterPrefab(string path, Func<GameObject> build)
        {
            Engine.s_PrefabBuilders[path] = build;
        }

        /// <summary>Destroys every object, persistent ones too, and builds the named scene.</summary>
        public static void Start(string scene)
        {
            Engine.Shutdown();
            Engine.LoadScene(scene);
        }

        public static void Step(float deltaTime)
        {
            Engine.Step(deltaTime);
        }

        public static void SetMouse(bool down, Vector3 position)
        {
            Input.s_MouseNow = down;
            Input.s_MousePosition = position;
        }

        public static void SetTouches(params Touch[] touches)
        {
            Input.s_Touches = touches;
        }

        /// <summary>Sends OnApplicationQuit to every behaviour, as Unity does when the player closes.</summary>
        public static void Quit()
        {
            Engine.Broadcast("OnApplicationQuit");
        }
    }

    internal static class Engine
    {
        internal static bool s_BuildingAsset;
        internal static bool s_DeferAwake;
        internal static string s_CurrentScene = string.Empty;
        internal static Dictionary<string, Action> s_Scenes = new Dictionary<string, Action>();
        internal static Dictionary<string, Func<GameObject>> s_PrefabBuilders = new Dictionary<string, Func<GameObject>>();
        static Dictionary<string, GameObject> s_Prefabs = new Dictionary<string, GameObject>();
        static List<GameObject> s_Objects = new List<GameObject>();
        static List<Object> s_ToDestroy = new List<Object>();
        static string s_PendingScene;
        static Dictionary<string, MethodInfo> s_Methods = new Dictionary<string, MethodInfo>();

        class InvokeEntry
        {
            public MonoBehaviour m_Target;
            public string m_Method;
            public float m_Time;
        }

        class CoroutineEntry
        {
            public MonoBehaviour m_Owner;
            public Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
            public float m_WaitUntil;
        }

        static List<InvokeEntry> s_Invokes = new List<InvokeEntry>();
        static List<CoroutineEntry> s_Coroutines = new List<CoroutineEntry>();

        internal static void Register(GameObject go)
        {
            if (!go.m_IsAsset)
            {
                s_Objects.Add(go);
            }
        }

        internal static IEnumerable<GameObject> LiveObjects()
        {
            foreach (GameObject go in s_Objects.ToArray())
            {
                if (!go.m_Destroyed)
                {
                    yield return go;
                }
            }
        }

        internal static GameObject LoadPrefab(string path)
        {
            GameObject prefab;
            if (!s_Prefabs.TryGetValue(path, out prefab))
            {
                Func<GameObject> build;
                if (!s_PrefabBuilders.TryGetValue(path, out build))
                {
                    return null;
                }
                bool wasBuilding = s_BuildingAsset;
                s_BuildingAsset = true;
                try
                {
                    prefab = build();
                }
                finally
                {
                    s_BuildingAsset = wasBuilding;
                }
                s_Prefabs[path] = prefab;
            }
            return prefab;
        }

        // ---------------------------------------------------------------- messages

        static MethodInfo FindMethod(Type type, string name, int maxParams)
        {
            string key = type.FullName + "." + name + "/" + maxParams;
            MethodInfo found;
            if (s_Methods.TryGetValue(key, out found))
            {
                return found;
            }
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name == name && m.GetParameters().Length <= maxParams && !m.IsGenericMethod)
                    {
                        found = m;
                        break;
                    }
                }
                if (found != null)
                {
                    break;
                }
            }
            s_Methods[key] = found;
            return found;
        }

        internal static bool Call(MonoBehaviour mb, string name, object arg = null)
        {
            MethodInfo m = FindMethod(mb.GetType(), name, 1);
            if (m == null)
            {
                return false;
            }
            object[] args = m.GetParameters().Length == 0 ? null : new object[] { arg };
            try
            {
                m.Invoke(mb, args);
            }
            catch (TargetInvocationException e)
            {
                // An exception thrown by a message handler is rethrown with its original stack and
                // leaves the whole Step call, so the rest of the frame never runs; Unity instead
                // logs the exception and goes on calling the remaining scripts.
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
            return true;
        }

        internal static void CallAwake(Component c)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null && !mb.m_Awoken && !mb.m_Destroyed)
            {
                mb.m_Awoken = true;
                Call(mb, "Awake");
            }
        }

        internal static void AwakeTree(GameObject go)
        {
            if (s_DeferAwake || go.m_IsAsset || !go.activeInHierarchy)
            {
                return;
            }
            foreach (Component c in go.m_Components.ToArray())
            {
                CallAwake(c);
            }
            foreach (Transform child in go.m_Transform.m_Children.ToArray())
            {
                AwakeTree(child.gameObject);
            }
        }

        static List<MonoBehaviour> Behaviours()
        {
            List<MonoBehaviour> list = new List<MonoBehaviour>();
            foreach (GameObject go in s_Objects.ToArray())
            {
                if (!go.m_Destroyed && go.activeInHierarchy)
                {
                    foreach (Component c in go.m_Components)
                    {
                        MonoBehaviour mb = c as MonoBehaviour;
                        if (mb != null && mb.m_Awoken)
                        {
                            list.Add(mb);
                        }
                    }
                }
            }
            return list;
        }

        static bool Runs(MonoBehaviour mb)
        {
            return !mb.m_Destroyed && mb.enabled && mb.gameObject.activeInHierarchy;
        }

        internal static void Broadcast(string message)
        {
            foreach (MonoBehaviour mb in Behaviours())
            {
                if (Runs(mb) && (mb.m_Started || message == "OnApplicationQuit"))
                {
                    Call(mb, message);
                }
            }
        }

        // ---------------------------------------------------------------- frame

        internal static void Step(float dt)
        {
            Time.Advance(dt);
            Input.BeginFrame();
            foreach (MonoBehaviour mb in Behaviours())
            {
                if (Runs(mb) && !mb.m_Started)
                {
                    mb.m_Started = true;
                    Call(mb, "Start");
                }
            }
            // FixedUpdate and the physics step run at most once per Step, using the frame's whole
            // delta, whereas Unity runs them on a fixed timestep, so one long frame there can give
            // several FixedUpdate calls and a short one none.
            if (Time.deltaTime > 0f)
            {
                Broadcast("FixedUpdate");
                Physics.Step(Time.deltaTime);
            }
            Broadcast("Update");
            RunInvokes();
            RunCoroutines();
            foreach (GameObject go in s_Objects.ToArray())
            {
                if (!go.m_Destroyed && go.activeInHierarchy)
                {
                    foreach (Component c in go.m_Components.ToArray())
                    {
                        if (c is Animator)
                        {
                            ((Animator)c).Step(Time.deltaTime);
                        }
                        else if (c is Animation)
                        {
                            ((Animation)c).Step(Time.deltaTime);
                        }
                    }
                }
            }
            Broadcast("LateUpdate");
            ProcessDestroys();
            if (s_PendingScene != null)
            {
                string scene = s_PendingScene;
                s_PendingScene = null;
                foreach (GameObject go in s_Objects.ToArray())
                {
                    if (go.m_Transform.parent == null && !go.m_Persistent)
                    {
                        Destroy(go);
                    }
                }
                ProcessDestroys();
                LoadScene(scene);
            }
        }

        internal static void RequestLoad(string scene)
        {
            s_PendingScene = scene;
        }

        internal static void LoadScene(string scene)
        {
            Action build;
            if (!s_Scenes.TryGetValue(scene, out build))
            {
                Debug.LogError("Scene '" + scene + "' couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            s_CurrentScene = scene;
            int first = s_Objects.Count;
            s_DeferAwake = true;
            try
            {
                build();
            }
            finally
            {
                s_DeferAwake = false;
            }
            foreach (GameObject go in s_Objects.GetRange(first, s_Objects.Count - first))
            {
                if (go.m_Transform.parent == null)
                {
                    AwakeTree(go);
                }
            }
        }

        internal static void Shutdown()
        {
            foreach (GameObject go in s_Objects.ToArray())
            {
                if (go.m_Transform.parent == null)
                {
                    Destroy(go);
                }
            }
            ProcessDestroys();
            s_Objects.Clear();
            s_Invokes.Clear();
            s_Coroutines.Clear();
            s_PendingScene = null;
            Time.Reset();
            Input.s_MouseNow = false;
            Input.s_Touches = new Touch[0];
            Physics.Reset();
            AssetBundle.s_Loaded.Clear();
        }

        // ---------------------------------------------------------------- destroy

        internal static void Destroy(Object o)
        {
            if (!ReferenceEquals(o, null) && !o.m_Destroyed && !s_ToDestroy.Contains(o))
            {
                s_ToDestroy.Add(o);
            }
        }

        static void ProcessDestroys()
        {
            while (s_ToDestroy.Count > 0)
            {
                Object o = s_ToDestroy[0];
                s_ToDestroy.RemoveAt(0);
                if (o.m_Destroyed)
                {
                    continue;
                }
                if (o is GameObject)
                {
                    DestroyTree((GameObject)o);
                    Transform t = ((GameObject)o).m_Transform;
                    if (t.parent != null)
                    {
                        t.parent.m_Children.Remove(t);
                    }
                }
                else if (o is Component)
                {
                    Component c = (Component)o;
                    if (c is MonoBehaviour && ((MonoBehaviour)c).m_Awoken)
                    {
                        Call((MonoBehaviour)c, "OnDestroy");
                    }
                    c.m_Destroyed = true;
                    c.m_GameObject.m_Components.Remove(c);
                }
                else
                {
                    o.m_Destroyed = true;
                }
            }
        }

        static void DestroyTree(GameObject go)
        {
            foreach (Transform child in go.m_Transform.m_Children.ToArray())
            {
                DestroyTree(child.gameObject);
            }
            foreach (Component c in go.m_Components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null && mb.m_Awoken && !mb.m_Destroyed)
                {
                    Call(mb, "OnDestroy");
                }
                c.m_Destroyed = true;
            }
            go.m_Destroyed = true;
            s_Objects.Remove(go);
        }

        // ---------------------------------------------------------------- invoke and coroutines

        internal static void AddInvoke(MonoBehaviour mb, string method, float delay)
        {
            s_Invokes.Add(new InvokeEntry { m_Target = mb, m_Method = method, m_Time = Time.time + delay });
        }

        internal static void CancelInvoke(MonoBehaviour mb, string method)
        {
            s_Invokes.RemoveAll(e => e.m_Target == mb && (method == null || e.m_Method == method));
        }

        static void RunInvokes()
        {
            s_Invokes.RemoveAll(e => e.m_Target.m_Destroyed);
            foreach (InvokeEntry e in s_Invokes.ToArray())
            {
                if (e.m_Time <= Time.time && s_Invokes.Contains(e) && !e.m_Target.m_Destroyed && e.m_Target.gameObject.activeInHierarchy)
                {
                    s_Invokes.Remove(e);
                    Call(e.m_Target, e.m_Method);
                }
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine)
        {
            CoroutineEntry entry = new CoroutineEntry { m_Owner = mb };
            entry.m_Stack.Push(routine);
            s_Coroutines.Add(entry);
            Resume(entry);
            return new Coroutine();
        }

        static void RunCoroutines()
        {
            foreach (CoroutineEntry entry in s_Coroutines.ToArray())
            {
                if (entry.m_Owner.m_Destroyed)
                {
                    s_Coroutines.Remove(entry);
                }
                else if (entry.m_WaitUntil <= Time.time && entry.m_Owner.gameObject.activeInHierarchy)
                {
                    Resume(entry);
                }
            }
        }

        static void Resume(CoroutineEntry entry)
        {
            while (entry.m_Stack.Count > 0)
            {
                IEnumerator top = entry.m_Stack.Peek();
                if (!top.MoveNext())
                {
                    entry.m_Stack.Pop();
                    continue;
                }
                object y = top.Current;
                entry.m_WaitUntil = 0f;
                if (y is IEnumerator)
                {
                    entry.m_Stack.Push((IEnumerator)y);
                    continue;
                }
                if (y is WaitForSeconds)
                {
                    entry.m_WaitUntil = Time.time + ((WaitForSeconds)y).m_Seconds;
                }
                return;
            }
            s_Coroutines.Remove(entry);
        }

        // ---------------------------------------------------------------- instantiate and serialization

        internal static bool IsSerialized(FieldInfo f)
        {
            if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsNotSerialized)
            {
                return false;
            }
            if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null)
            {
                return false;
            }
            return IsSerializableType(f.FieldType);
        }

        static bool IsSerializableType(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
            {
                return true;
            }
            if (t.IsArray)
            {
                return t.GetArrayRank() == 1 && !t.GetElementType().IsArray && IsSerializableType(t.GetElementType());
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                return IsSerializableType(t.GetGenericArguments()[0]);
            }
            if (t.Assembly == typeof(Object).Assembly && t.IsValueType)
            {
                return true;
            }
            return !typeof(Delegate).IsAssignableFrom(t) && !t.IsInterface && !t.IsAbstract && t.IsSerializable && !t.IsGenericType;
        }

        static IEnumerable<FieldInfo> Fields(Type type, bool all)
        {
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (all ? !f.IsInitOnly : IsSerialized(f))
                    {
                        yield return f;
                    }
                }
            }
        }

        /// <summary>Unity's defaults for serialized fields: "" strings, empty lists and arrays, new serializable classes.</summary>
        internal static void SetSerializedDefaults(object target)
        {
            if (target.GetType().Assembly == typeof(Object).Assembly)
            {
                return;
            }
            foreach (FieldInfo f in Fields(target.GetType(), false))
            {
                if (f.GetValue(target) != null || typeof(Object).IsAssignableFrom(f.FieldType))
                {
                    continue;
                }
                Type t = f.FieldType;
                if (t == typeof(string))
                {
                    f.SetValue(target, string.Empty);
                }
                else if (t.IsArray)
                {
                    f.SetValue(target, Array.CreateInstance(t.GetElementType(), 0));
                }
                else if (t.IsClass && t.GetConstructor(Type.EmptyTypes) != null)
                {
                    object value = Activator.CreateInstance(t);
                    SetSerializedDefaults(value);
                    f.SetValue(target, value);
                }
            }
        }

        static object CopyValue(object v, Dictionary<Object, Object> map)
        {
            if (v == null)
            {
                return null;
            }
            Object o = v as Object;
            if (!ReferenceEquals(o, null))
            {
                Object mapped;
                return map.TryGetValue(o, out mapped) ? mapped : o;
            }
            Type t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string || v is Delegate || t.IsValueType)
            {
                return v;
            }
            if (t.IsArray)
            {
                Array src = (Array)v;
                Array dst = Array.CreateInstance(t.GetElementType(), src.Length);
                for (int i = 0; i < src.Length; i++)
                {
                    dst.SetValue(CopyValue(src.GetValue(i), map), i);
                }
                return dst;
            }
            if (v is IList && t.IsGenericType)
            {
                IList dst = (IList)Activator.CreateInstance(t);
                foreach (object item in (IList)v)
                {
                    dst.Add(CopyValue(item, map));
                }
                return dst;
            }
            if (t.IsSerializable && t.Assembly != typeof(object).Assembly)
            {
                object copy = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    f.SetValue(copy, CopyValue(f.GetValue(v), map));
                }
                return copy;
            }
            return v;
        }

        internal static Object Instantiate(Object original)
        {
            GameObject src = original as GameObject;
            if (src == null)
            {
                src = ((Component)original).gameObject;
            }
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
            GameObject clone = CloneTree(src, null, map, pairs);
            clone.name = src.name + "(Clone)";
            foreach (KeyValuePair<Component, Component> p in pairs)
            {
                bool stub = p.Key.GetType().Assembly == typeof(Object).Assembly;
                foreach (FieldInfo f in Fields(p.Key.GetType(), stub))
                {
                    f.SetValue(p.Value, CopyValue(f.GetValue(p.Key), map));
                }
            }
            if (original is Component)
            {
                Object mapped;
                map.TryGetValue(original, out mapped);
                AwakeTree(clone);
                return mapped;
            }
            AwakeTree(clone);
            return clone;
        }

        static GameObject CloneTree(GameObject src, Transform parent, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            bool wasBuilding = s_BuildingAsset;
            s_BuildingAsset = false;
            GameObject go = new GameObject(src.name);
            s_BuildingAsset = wasBuilding;
            go.layer = src.layer;
            go.tag = src.tag;
            go.m_ActiveSelf = src.m_ActiveSelf;
            map[src] = go;
            map[src.m_Transform] = go.m_Transform;
            go.m_Transform.SetParentRaw(parent);
            go.m_Transform.localPosition = src.m_Transform.localPosition;
            go.m_Transform.localRotation = src.m_Transform.localRotation;
            go.m_Transform.localScale = src.m_Transform.localScale;
            foreach (Component c in src.m_Components)
            {
                if (c is Transform || c.m_Destroyed)
                {
                    continue;
                }
                Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.m_GameObject = go;
                go.m_Components.Add(copy);
                if (c is Behaviour)
                {
                    ((Behaviour)copy).enabled = ((Behaviour)c).enabled;
                }
                map[c] = copy;
                pairs.Add(new KeyValuePair<Component, Component>(c, copy));
            }
            foreach (Transform child in src.m_Transform.m_Children)
            {
                CloneTree(child.gameObject, go.m_Transform, map, pairs);
            }
            return go;
        }
    }
}
