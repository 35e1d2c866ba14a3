// Stand-in only (Unity has no such class): the player loop that the host and the tests drive, and the engine's
// inner work (lifecycle messages, Invoke, coroutines, Destroy, Instantiate, scene loading).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using DG.Tweening;

namespace UnityEngine
{
    public static class Engine
    {
        public static event Action BeforeUpdate;
        public static Action<string> SceneBuilder;
        public static string DeviceId = "device";
        public static bool QuitRequested;
        static string prefsPath;

        public static string PlayerPrefsPath
        {
            get { return prefsPath; }
            set { prefsPath = value; PlayerPrefs.Load(); }
        }

        internal class PendingInvoke
        {
            public MonoBehaviour owner;
            public string name;
            public float due;
        }

        internal const float Eps = 1e-4f;
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Component> comps = new List<Component>();
        internal static readonly List<Object> toDestroy = new List<Object>();
        internal static readonly List<PendingInvoke> invokes = new List<PendingInvoke>();
        internal static readonly List<Coroutine> routines = new List<Coroutine>();
        internal static string pendingScene;
        static bool building;
        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();

        public static void SetMouse(Vector2 screenPosition, bool held) => Input.mouseQueue.Enqueue((screenPosition, held));
        public static void PressKey(KeyCode key) => Input.pendingKeys.Add(key);

        public static void SetPaused(bool paused)
        {
            foreach (var m in comps.OfType<MonoBehaviour>().Where(m => m.live).ToList()) Send(m, "OnApplicationPause", paused);
        }

        public static void Step(float deltaTime)
        {
            if (pendingScene != null) LoadScene();
            Time.frameCount++;
            Time.time += deltaTime;
            if (BeforeUpdate != null) foreach (Action a in BeforeUpdate.GetInvocationList()) Guard(a);
            Input.NextFrame();

            var list = comps.OfType<MonoBehaviour>().ToList();
            foreach (var m in list) if (m.live && !m.started) { m.started = true; Send(m, "Start"); }
            // Only Start and Update are sent each frame; Unity also sends FixedUpdate, LateUpdate
            // and OnGUI, which no script receives here.
            foreach (var m in list) if (m.live && m.started) Send(m, "Update");

            foreach (var i in invokes.Where(i => Time.time + Eps >= i.due).OrderBy(i => i.due).ToList())
                if (invokes.Remove(i) && !i.owner.destroyed) Guard(() => Call(i.owner, i.name));

            foreach (var c in routines.ToList())
                if (!c.done && c.frame != Time.frameCount && Time.time + Eps >= c.wakeAt && (c.waitFor == null || c.waitFor.done)) Advance(c);
            routines.RemoveAll(c => c.done);

            DOTween.Tick(deltaTime);
            FlushDestroy();
            if (pendingScene != null) LoadScene();
        }

        public static void Reset()
        {
            foreach (var go in objects.Where(g => g.transform.parent is null).ToList()) DestroyNow(go);
            objects.Clear();
            comps.Clear();
            toDestroy.Clear();
            invokes.Clear();
            routines.Clear();
            DOTween.tweens.Clear();
            pendingScene = null;
            building = false;
            Time.time = 0;
            Time.frameCount = 0;
            Input.Clear();
        }

        // Messages: the first method of that name and parameter count, walking from the runtime type to its bases.
        internal static MethodInfo Method(Type type, string name, int argc)
        {
            if (methods.TryGetValue((type, name, argc), out var m)) return m;
            for (var t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == argc);
            return methods[(type, name, argc)] = m;
        }

        static void Send(Component c, string name, params object[] args)
        {
            var m = Method(c.GetType(), name, args.Length);
            if (m != null) Guard(() => m.Invoke(c, args));
        }

        static void Call(MonoBehaviour c, string name)
        {
            var m = Method(c.GetType(), name, 0);
            if (m == null) Debug.LogError("Trying to Invoke method: " + c.GetType().Name + "." + name + " couldn't be called.");
            else m.Invoke(c, null);
        }

        internal static void Guard(Action a)
        {
            try
            {
                a();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        internal static IEnumerable<T> Find<T>() where T : Object =>
            comps.Where(c => c is T && !c.destroyed && c.gameObject.activeInHierarchy && (!(c is Behaviour b) || b.enabled)).Cast<T>();

        internal static Component AddComponent(GameObject go, Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type))
            {
                var old = go.transform;
                if (!(old is null) && (type == typeof(Transform) || old is RectTransform)) return old;
                var t = (Transform)Activator.CreateInstance(type);
                t.gameObject = go;
                go.transform = t;
                if (old is null)
                {
                    go.components.Add(t);
                    comps.Add(t);
                }
                else
                {
                    t.TakeOver(old);
                    go.components[go.components.IndexOf(old)] = t;
                    comps[comps.IndexOf(old)] = t;
                }
                return t;
            }
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (!go.components.Any(x => r.m_Type0.IsInstanceOfType(x))) AddComponent(go, r.m_Type0);
            var c = (Component)Activator.CreateInstance(type);
            c.gameObject = go;
            go.components.Add(c);
            comps.Add(c);
            Sync(c);
            return c;
        }

        // Brings a component up to date with its object's state: Awake on first activation, then OnEnable/OnDisable.
        internal static void Sync(Component c)
        {
            if (building || c.destroyed || c.dying) return;
            if (c.gameObject.activeInHierarchy && !c.awoken)
            {
                c.awoken = true;
                Send(c, "Awake");
            }
            bool active = c.gameObject.activeInHierarchy;
            if (c is Behaviour b && !c.destroyed && !c.dying)
            {
                bool want = active && b.enabled;
                if (want != b.live)
                {
                    b.live = want;
                    Send(c, want ? "OnEnable" : "OnDisable");
                }
            }
            if (!active && c is MonoBehaviour m) StopCoroutines(r => ReferenceEquals(r.owner, m));
        }

        internal static void SyncTree(Transform t)
        {
            if (building) return;
            foreach (var c in t.gameObject.components.ToArray()) Sync(c);
            foreach (var child in t.children.ToArray()) SyncTree(child);
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string name)
        {
            if (routine == null) return null;
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = owner, name = name };
            c.stack.Push(routine);
            routines.Add(c);
            Advance(c);
            return c;
        }

        internal static void StopCoroutines(Predicate<Coroutine> match)
        {
            foreach (var c in routines.Where(c => match(c))) c.done = true;
            routines.RemoveAll(c => c.done);
        }

        // Runs a coroutine up to its next yield; a yielded IEnumerator runs nested, in place; a coroutine waiting
        // for this one goes on as soon as it ends.
        static void Advance(Coroutine c)
        {
            c.frame = Time.frameCount;
            c.waitFor = null;
            c.wakeAt = 0;
            while (!c.done)
            {
                if (c.stack.Count == 0)
                {
                    c.done = true;
                    foreach (var w in routines.Where(r => r.waitFor == c && !r.done).ToList()) Advance(w);
                    return;
                }
                var e = c.stack.Peek();
                bool more;
                try
                {
                    more = e.MoveNext();
                }
                catch (Exception ex)
                {
                    Debug.LogException(ex);
                    c.done = true;
                    return;
                }
                if (c.done) return;
                if (!more)
                {
                    c.stack.Pop();
                    continue;
                }
                switch (e.Current)
                {
                    case WaitForSeconds w: c.wakeAt = Time.time + w.seconds; return;
                    case Coroutine co: c.waitFor = co; return;
                    case IEnumerator inner: c.stack.Push(inner); continue;
                    // Any other yielded value, such as null, WaitForEndOfFrame or
                    // WaitForFixedUpdate, waits one frame, since Step skips a coroutine already
                    // advanced in the current frame; in Unity, WaitForEndOfFrame resumes at the
                    // end of the same frame.
                    default: return;
                }
            }
        }

        internal static void FlushDestroy()
        {
            while (toDestroy.Count > 0)
            {
                var list = toDestroy.ToList();
                toDestroy.Clear();
                foreach (var o in list) DestroyNow(o);
            }
        }

        internal static void DestroyNow(Object o)
        {
            // Destroying a Transform is silently ignored here, while Unity logs an error for it.
            if (o is null || o.destroyed || o.dying || o is Transform) return;
            var gos = new List<GameObject>();
            if (o is GameObject go) Collect(go.transform, gos);
            var dead = o is Component one ? new List<Component> { one } : gos.SelectMany(g => g.components).ToList();
            o.dying = true;
            foreach (var g in gos) g.dying = true;
            foreach (var c in dead) c.dying = true;
            foreach (var c in dead)
            {
                if (c is Behaviour b && b.live)
                {
                    b.live = false;
                    Send(c, "OnDisable");
                }
            }
            foreach (var c in dead) if (c.awoken) Send(c, "OnDestroy");
            foreach (var c in dead)
            {
                c.destroyed = true;
                comps.Remove(c);
                c.gameObject.components.Remove(c);
                if (c is MonoBehaviour m) StopCoroutines(r => ReferenceEquals(r.owner, m));
            }
            foreach (var g in gos)
            {
                g.destroyed = true;
                objects.Remove(g);
            }
            if (o is GameObject root) root.transform.parent?.children.Remove(root.transform);
            o.destroyed = true;
        }

        static void Collect(Transform t, List<GameObject> into)
        {
            into.Add(t.gameObject);
            foreach (var child in t.children) Collect(child, into);
        }

        static void LoadScene()
        {
            string name = pendingScene;
            pendingScene = null;
            FlushDestroy();
            foreach (var go in objects.Where(g => g.transform.parent is null && !g.keep).ToList()) DestroyNow(go);
            building = true;
            Guard(() => SceneBuilder?.Invoke(name));
            building = false;
            foreach (var c in comps.ToList()) Sync(c);
            FlushDestroy();
        }

        // Instantiate: a new GameObject tree with shallow copies of every component; references into the
        // original tree are pointed at the copy.
        internal static T Clone<T>(T original, Transform parent, bool world, Vector3 position, Quaternion rotation) where T : Object
        {
            var src = original as GameObject ?? (original as Component).gameObject;
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            bool wasBuilding = building;
            building = true;
            var copy = CopyTree(src, map);
            copy.name = src.name + "(Clone)";
            foreach (var c in Tree(copy).Where(c => !(c is Transform))) Remap(c, map);
            if (!(parent is null)) copy.transform.SetParent(parent, false);
            if (world)
            {
                copy.transform.position = position;
                copy.transform.rotation = rotation;
            }
            building = wasBuilding;
            SyncTree(copy.transform);
            return (T)map[original];
        }

        static IEnumerable<Component> Tree(GameObject go) =>
            go.components.Concat(go.transform.children.SelectMany(t => Tree(t.gameObject))).ToList();

        static GameObject CopyTree(GameObject src, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name, src.transform is RectTransform ? new[] { typeof(RectTransform) } : Type.EmptyTypes);
            go.activeFlag = src.activeFlag;
            go.tag = src.tag;
            go.transform.localPosition = src.transform.localPosition;
            go.transform.localRotation = src.transform.localRotation;
            go.transform.localScale = src.transform.localScale;
            map[src] = go;
            map[src.transform] = go.transform;
            foreach (var c in src.components.Where(c => !(c is Transform)))
            {
                var k = (Component)c.Copy();
                k.gameObject = go;
                k.awoken = false;
                if (k is Behaviour b) b.live = false;
                if (k is MonoBehaviour m) m.started = false;
                go.components.Add(k);
                comps.Add(k);
                map[c] = k;
            }
            foreach (var child in src.transform.children) CopyTree(child.gameObject, map).transform.SetParent(go.transform, false);
            return go;
        }

        /// <summary>
        /// Only fields that hold an Object directly are pointed at the copy; references inside
        /// arrays or lists still lead into the original tree, whereas Unity's Instantiate remaps
        /// those as well.
        /// </summary>
        static void Remap(Component k, Dictionary<Object, Object> map)
        {
            for (var t = k.GetType(); t != typeof(Component); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    if (f.GetValue(k) is Object o && map.TryGetValue(o, out var n)) f.SetValue(k, n);
        }
    }
}
