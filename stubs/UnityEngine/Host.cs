// Stand-in for the Unity engine (not Unity itself): what the engine does that no script calls.
// The scene's objects, the serializer's filling of a new script's fields, the player loop that
// calls the scripts' messages through reflection (logging what they throw), Invoke and
// coroutines, the prefab and resource registry, and the input, screen, network and
// Android state that the host program (the example or a test) sets. The host drives it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Host
    {
        static readonly List<GameObject> s_Objects = new List<GameObject>();
        static bool s_Building;
        static int s_MakingPrefab;

        class Invocation { public MonoBehaviour target; public string method; public float time; }
        class Routine { public MonoBehaviour owner; public Stack<IEnumerator> stack = new Stack<IEnumerator>(); public Func<bool> wait; public int resumeFrame; }
        static readonly List<Invocation> s_Invokes = new List<Invocation>();
        static readonly List<Routine> s_Routines = new List<Routine>();
        static readonly Dictionary<string, MethodInfo> s_Methods = new Dictionary<string, MethodInfo>();

        /// <summary>What Resources.Load finds before it looks for a text file: prefabs, skins, textures, by path.</summary>
        public static readonly Dictionary<string, Object> Resources = new Dictionary<string, Object>();
        /// <summary>Answers for WWW requests, by URL. A request with no answer completes with an error.</summary>
        public static readonly Dictionary<string, string> WebAnswers = new Dictionary<string, string>();
        /// <summary>Each call made to the Android activity, by method name.</summary>
        public static readonly List<string> AndroidCalls = new List<string>();
        public static readonly List<string> OpenedUrls = new List<string>();
        public static readonly List<string> Logs = new List<string>();
        /// <summary>What OnGUI drew in the last frame, and what OnDrawGizmos drew in the last DrawGizmos.</summary>
        public static readonly List<Drawn> GUI = new List<Drawn>();
        public static readonly List<Drawn> Gizmos = new List<Drawn>();
        public static bool QuitCalled;
        /// <summary>The scene that SceneManager or an allowed async load last made active.</summary>
        public static string ActiveScene = "";

        /// <summary>Back to a new process's engine: no objects, time 0, no saved settings, no input.</summary>
        public static void Reset()
        {
            foreach (GameObject g in s_Objects) g.m_Destroyed = true;
            s_Objects.Clear();
            s_Invokes.Clear();
            s_Routines.Clear();
            s_Building = false;
            s_MakingPrefab = 0;
            Resources.Clear();
            WebAnswers.Clear();
            AndroidCalls.Clear();
            OpenedUrls.Clear();
            Logs.Clear();
            GUI.Clear();
            Gizmos.Clear();
            QuitCalled = false;
            ActiveScene = "";
            Time.Reset();
            Input.Reset();
            Screen.Reset();
            PlayerPrefs.DeleteAll();
            Application.platform = RuntimePlatform.Android;
            AudioListener.pause = false;
            QualitySettings.level = 0;
            UnityEngine.GUI.Reset();
            EventSystems.EventSystem.current = null;
        }

        // ---- building scenes and prefabs ----

        /// <summary>Objects made until EndScene wait, as a scene's objects do while it loads.</summary>
        public static void BeginScene() { s_Building = true; }

        /// <summary>The scene is loaded: Awake and OnEnable for each object, in the order made.</summary>
        public static void EndScene()
        {
            s_Building = false;
            foreach (GameObject g in s_Objects.ToArray())
                if (g.activeInHierarchy) Activate(g);
        }

        /// <summary>What loading another scene does to this one: its objects are destroyed, but those kept by DontDestroyOnLoad.</summary>
        public static void UnloadScene()
        {
            foreach (GameObject g in Objects().Where(g => g.transform.parent == null && !g.m_Kept)) Destroy(g);
            s_Invokes.RemoveAll(i => !i.target);
        }

        /// <summary>A prefab kept outside the scene, that Resources.Load finds under path.</summary>
        public static GameObject Prefab(string path)
        {
            s_MakingPrefab++;
            GameObject g = new GameObject(path.Substring(path.LastIndexOf('/') + 1));
            s_MakingPrefab--;
            Resources[path] = g;
            return g;
        }

        internal static void Add(GameObject g)
        {
            g.m_InScene = s_MakingPrefab == 0;
            s_Objects.Add(g);
        }

        internal static IEnumerable<GameObject> Objects() { return s_Objects.Where(g => g.m_InScene && !g.m_Destroyed).ToList(); }

        internal static List<Object> SceneObjects(Type type)
        {
            var found = new List<Object>();
            foreach (GameObject g in Objects())
            {
                if (!g.activeInHierarchy) continue;
                if (type.IsInstanceOfType(g)) found.Add(g);
                found.AddRange(g.GetComponents(type));
            }
            return found;
        }

        static IEnumerable<MonoBehaviour> Behaviours(GameObject g) { return g.m_Components.OfType<MonoBehaviour>().Where(b => !b.m_Destroyed).ToList(); }

        static bool Waiting(GameObject g) { return s_Building || !g.m_InScene; }

        internal static void Added(Component c)
        {
            GameObject g = c.gameObject;
            if (c is MonoBehaviour) Serialize(c, 0);
            if (c is MonoBehaviour b && !Waiting(g) && g.activeInHierarchy)
            {
                b.m_Awoken = true;
                Message(b, "Awake");
                if (b.isActiveAndEnabled) { b.m_OnEnabled = true; Message(b, "OnEnable"); }
            }
        }

        /// <summary>What the engine's serializer leaves on a new script: in each field that it fills (public or
        /// [SerializeField]), a new instance of a [System.Serializable] class, nested up to 7 levels, and an
        /// empty array or list, where the field was null. References to engine objects stay as they are.</summary>
        static void Serialize(object o, int depth)
        {
            for (Type t = o.GetType(); t != null; t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsNotSerialized || !(f.IsPublic || f.IsDefined(typeof(SerializeField)))) continue;
                    Type type = f.FieldType;
                    bool list = type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>);
                    Type element = type.IsArray && type.GetArrayRank() == 1 ? type.GetElementType() : list ? type.GetGenericArguments()[0] : null;
                    if (element != null && f.GetValue(o) == null && Serialized(element))
                        f.SetValue(o, list ? Activator.CreateInstance(type) : Array.CreateInstance(element, 0));
                    else if (SerializableClass(type) && depth < 7)
                    {
                        // A class with no constructor that takes nothing is made without running one.
                        object v = f.GetValue(o) ?? (type.GetConstructor(Type.EmptyTypes) != null ? Activator.CreateInstance(type) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type));
                        Serialize(v, depth + 1);
                        f.SetValue(o, v);
                    }
                }
        }

        static bool Serialized(Type t)
        {
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || (t.IsValueType && t.Namespace == "UnityEngine") || SerializableClass(t);
        }

        static bool SerializableClass(Type t)
        {
            return t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Object).IsAssignableFrom(t) && !t.IsAbstract && !t.IsGenericType && !t.IsArray && t.Assembly != typeof(object).Assembly;
        }

        static void Activate(GameObject g)
        {
            foreach (MonoBehaviour b in Behaviours(g))
            {
                if (!g.activeInHierarchy) return;
                if (!b.m_Awoken) { b.m_Awoken = true; Message(b, "Awake"); }
                if (b.isActiveAndEnabled && !b.m_OnEnabled) { b.m_OnEnabled = true; Message(b, "OnEnable"); }
            }
        }

        static void Deactivate(GameObject g)
        {
            foreach (MonoBehaviour b in Behaviours(g))
                if (b.m_OnEnabled) { b.m_OnEnabled = false; Message(b, "OnDisable"); }
        }

        internal static void ActiveChanged(GameObject g, bool was)
        {
            bool inScene = g.transform.parent == null ? g.m_InScene : g.transform.parent.gameObject.m_InScene;
            foreach (GameObject d in g.SelfAndDescendants(true)) d.m_InScene = inScene;
            bool now = g.activeInHierarchy;
            if (was == now || Waiting(g)) return;
            foreach (GameObject d in g.SelfAndDescendants(true).ToList())
            {
                if (d.activeInHierarchy != now) continue;
                if (now) Activate(d); else Deactivate(d);
            }
        }

        internal static void EnabledChanged(Behaviour b, bool was)
        {
            MonoBehaviour m = b as MonoBehaviour;
            if (m == null || Waiting(b.gameObject) || !m.m_Awoken) return;
            if (!was && b.isActiveAndEnabled) { m.m_OnEnabled = true; Message(m, "OnEnable"); }
            else if (was && !b.isActiveAndEnabled) { m.m_OnEnabled = false; Message(m, "OnDisable"); }
        }

        internal static Transform TransformOf(Object o) { return o is GameObject g ? g.transform : ((Component)o).transform; }

        internal static Object Instantiate(Object original, Vector3? position, Quaternion? rotation)
        {
            if (!(original is GameObject) && !(original is Component))
            {
                Object copy = original.Clone();
                copy.name = original.name + "(Clone)";
                return copy;
            }
            GameObject source = original is GameObject go ? go : ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>();
            GameObject clone = CloneTree(source, map);
            foreach (GameObject g in clone.SelfAndDescendants(true))
                foreach (Component c in g.m_Components) Remap(c, map);
            clone.name = source.name + "(Clone)";
            if (position.HasValue) clone.transform.position = position.Value;
            if (rotation.HasValue) clone.transform.rotation = rotation.Value;
            if (!Waiting(clone))
                foreach (GameObject g in clone.SelfAndDescendants(false).ToList()) Activate(g);
            return map[original];
        }

        static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            GameObject g = new GameObject(source.name);
            map[source] = g;
            g.layer = source.layer;
            g.tag = source.tag;
            g.SetActiveQuiet(source.activeSelf);
            Transform st = source.transform, t = g.transform;
            map[st] = t;
            t.localPosition = st.localPosition;
            t.localRotation = st.localRotation;
            t.localScale = st.localScale;
            foreach (Component c in source.m_Components)
            {
                if (c is Transform || c.m_Destroyed) continue;
                Component copy = (Component)c.Clone();
                copy.m_GameObject = g;
                copy.m_Awoken = copy.m_OnEnabled = copy.m_Started = false;
                g.m_Components.Add(copy);
                map[c] = copy;
            }
            foreach (Transform child in st.m_Children)
            {
                if (child.m_Destroyed) continue;
                GameObject cg = CloneTree(child.gameObject, map);
                cg.transform.SetParent(t, false);
            }
            return g;
        }

        /// <summary>References into the copied hierarchy point at the copies; a script's arrays and lists are its own.</summary>
        static void Remap(Component c, Dictionary<Object, Object> map)
        {
            for (Type t = c.GetType(); t != typeof(Component) && t != null; t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    object v = f.GetValue(c);
                    if (v is Object o)
                    {
                        if (map.TryGetValue(o, out Object n)) f.SetValue(c, n);
                    }
                    else if (c is MonoBehaviour && v is Array a && typeof(Object).IsAssignableFrom(a.GetType().GetElementType()))
                    {
                        Array n = (Array)a.Clone();
                        for (int i = 0; i < n.Length; i++)
                            if (n.GetValue(i) is Object e && map.TryGetValue(e, out Object m)) n.SetValue(m, i);
                        f.SetValue(c, n);
                    }
                    else if (c is MonoBehaviour && v is IList l && v.GetType().IsGenericType && typeof(Object).IsAssignableFrom(v.GetType().GetGenericArguments()[0]))
                    {
                        IList n = (IList)Activator.CreateInstance(v.GetType());
                        foreach (object e in l) n.Add(e is Object eo && map.TryGetValue(eo, out Object m) ? m : e);
                        f.SetValue(c, n);
                    }
                }
            }
        }

        /// <summary>
        /// Destruction happens at once, with OnDisable and OnDestroy sent during this call; Unity's
        /// Object.Destroy waits until the end of the current frame before it destroys the object.
        /// </summary>
        internal static void Destroy(Object o)
        {
            if (!o) return;
            if (o is GameObject g)
            {
                foreach (GameObject d in g.SelfAndDescendants(true).Reverse().ToList())
                {
                    foreach (Component c in d.m_Components.ToList()) DestroyComponent(c);
                    d.m_Destroyed = true;
                }
                g.transform.parent?.m_Children.Remove(g.transform);
                s_Objects.RemoveAll(x => x.m_Destroyed);
            }
            else if (o is Component c)
            {
                DestroyComponent(c);
                c.gameObject.m_Components.Remove(c);
            }
            else o.m_Destroyed = true;
        }

        static void DestroyComponent(Component c)
        {
            if (c is MonoBehaviour b)
            {
                if (b.m_OnEnabled) { b.m_OnEnabled = false; Message(b, "OnDisable"); }
                if (b.m_Awoken) Message(b, "OnDestroy");
            }
            c.m_Destroyed = true;
        }

        // ---- the player loop ----

        /// <summary>One frame: Start where due, FixedUpdate, Update, due Invokes, coroutines, LateUpdate, OnGUI.</summary>
        public static void Frame(float deltaTime = 0.02f)
        {
            Time.Advance(deltaTime);
            foreach (MonoBehaviour b in Live(false))
                if (!b.m_Started && b.isActiveAndEnabled) { b.m_Started = true; Message(b, "Start"); }
            // FixedUpdate runs exactly once per frame here, whatever deltaTime is, while Unity
            // runs it zero or more times per frame to keep its fixed timestep.
            foreach (MonoBehaviour b in Live(true)) if (b.isActiveAndEnabled) Message(b, "FixedUpdate");
            foreach (MonoBehaviour b in Live(true)) if (b.isActiveAndEnabled) Message(b, "Update");
            RunInvokes();
            RunRoutines();
            foreach (MonoBehaviour b in Live(true)) if (b.isActiveAndEnabled) Message(b, "LateUpdate");
            GUI.Clear();
            UnityEngine.GUI.Reset();
            // OnGUI is called once per frame here, while Unity may call it several times per
            // frame, for layout, repaint and input events.
            foreach (MonoBehaviour b in Live(true)) if (b.isActiveAndEnabled) Message(b, "OnGUI");
            Input.EndFrame();
        }

        public static void Frames(int count, float deltaTime = 0.02f)
        {
            for (int i = 0; i < count; i++) Frame(deltaTime);
        }

        /// <summary>Frames until the given seconds have passed.</summary>
        public static void Run(float seconds, float deltaTime = 0.02f)
        {
            float end = Time.time + seconds - deltaTime / 2;
            while (Time.time < end) Frame(deltaTime);
        }

        static List<MonoBehaviour> Live(bool started)
        {
            return Objects().Where(g => g.activeInHierarchy).SelectMany(Behaviours).Where(b => b.m_Awoken && (!started || b.m_Started)).ToList();
        }

        /// <summary>What the editor does to draw gizmos: OnDrawGizmos on each active script, recorded in Gizmos.</summary>
        public static List<Drawn> DrawGizmos()
        {
            Gizmos.Clear();
            foreach (GameObject g in Objects().Where(g => g.activeInHierarchy))
                foreach (MonoBehaviour b in Behaviours(g)) Message(b, "OnDrawGizmos");
            return Gizmos;
        }

        /// <summary>The physics engine's trigger and collision messages, sent to every script on target.</summary>
        public static void TriggerEnter(GameObject target, Collider other) { SendMessage(target, "OnTriggerEnter", other); }
        public static void TriggerExit(GameObject target, Collider other) { SendMessage(target, "OnTriggerExit", other); }
        public static void CollisionEnter(GameObject target, Collider other)
        {
            SendMessage(target, "OnCollisionEnter", new Collision(other));
        }

        internal static void SendMessage(GameObject g, string method, object value)
        {
            if (!g.activeInHierarchy) return;
            foreach (MonoBehaviour b in Behaviours(g)) Message(b, method, value);
        }

        // ---- messages by name ----

        static MethodInfo Find(Type type, string name, int args)
        {
            string key = type.FullName + ":" + name + ":" + args;
            if (s_Methods.TryGetValue(key, out MethodInfo found)) return found;
            for (Type t = type; t != null && found == null; t = t.BaseType)
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == args);
            s_Methods[key] = found;
            return found;
        }

        static object Message(MonoBehaviour b, string name, object arg = null)
        {
            MethodInfo m = Find(b.GetType(), name, 1);
            if (m != null && (arg == null || m.GetParameters()[0].ParameterType.IsInstanceOfType(arg)))
                return Call(b, m, new object[] { arg });
            m = Find(b.GetType(), name, 0);
            if (m == null) return null;
            object r = Call(b, m, null);
            if (r is IEnumerator e && m.ReturnType == typeof(IEnumerator)) b.StartCoroutine(e);
            return r;
        }

        static object Call(object target, MethodInfo m, object[] args)
        {
            try { return m.Invoke(target, args); }
            catch (TargetInvocationException e) { Debug.LogError(e.InnerException); return null; }
        }

        /// <summary>Calls a method by name, public or not, as a UI button or the Android side would: an exception is logged.</summary>
        public static object Call(Object target, string method, params object[] args)
        {
            MethodInfo m = Find(target.GetType(), method, args.Length);
            if (m == null) throw new MissingMethodException(target.GetType().Name, method);
            return Call(target, m, args.Length == 0 ? null : args);
        }

        // ---- Invoke ----

        internal static void Invoke(MonoBehaviour b, string method, float time)
        {
            s_Invokes.Add(new Invocation { target = b, method = method, time = Time.time + time });
        }

        internal static void CancelInvoke(MonoBehaviour b)
        {
            s_Invokes.RemoveAll(i => i.target == (object)b);
        }

        internal static bool IsInvoking(MonoBehaviour b)
        {
            return s_Invokes.Any(i => i.target == (object)b);
        }

        static void RunInvokes()
        {
            foreach (Invocation i in s_Invokes.OrderBy(i => i.time).ToList())
            {
                if (!s_Invokes.Contains(i) || i.time > Time.time + 1e-4f) continue;
                s_Invokes.Remove(i);
                if (i.target) Call(i.target, Find(i.target.GetType(), i.method, 0), null);
            }
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var r = new Routine { owner = owner };
            r.stack.Push(routine);
            s_Routines.Add(r);
            Step(r);
            return new Coroutine();
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            s_Routines.RemoveAll(r => r.owner == (object)owner);
        }

        static void RunRoutines()
        {
            foreach (Routine r in s_Routines.ToList())
            {
                if (!s_Routines.Contains(r)) continue;
                if (!r.owner || !r.owner.gameObject.activeInHierarchy) { s_Routines.Remove(r); continue; }
                if (Time.frameCount < r.resumeFrame || (r.wait != null && r.wait())) continue;
                Step(r);
            }
        }

        static void Step(Routine r)
        {
            r.wait = null;
            while (r.stack.Count > 0)
            {
                IEnumerator top = r.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogError(e); break; }
                if (!more) { r.stack.Pop(); continue; }
                object y = top.Current;
                r.resumeFrame = Time.frameCount + 1;
                if (y is CustomYieldInstruction cy) r.wait = () => cy.keepWaiting;
                else if (y is IEnumerator e) { r.stack.Push(e); continue; }
                return;
            }
            s_Routines.Remove(r);
        }
    }
}
