// Stand-in for Unity's UnityEngine.Object, GameObject, Component, Behaviour, MonoBehaviour, coroutines and script attributes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed, dying;
        string objName;

        public string name
        {
            get { return this is Component c ? c.gameObject.name : objName; }
            set { if (this is Component c) c.gameObject.name = value; else objName = value; }
        }

        // Like Unity: a destroyed object equals null.
        public static bool operator ==(Object a, Object b)
        {
            if (a is null) return b is null || b.destroyed;
            if (b is null) return a.destroyed;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object o) => o is Object ob ? this == ob : o is null && destroyed;
        public override int GetHashCode() => base.GetHashCode();
        internal Object Copy() => (Object)MemberwiseClone();

        public static void Destroy(Object obj)
        {
            if (!(obj is null)) Engine.toDestroy.Add(obj);
        }

        public static void DestroyImmediate(Object obj) => Engine.DestroyNow(obj);

        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            if (go is null) return;
            if (go.transform.parent is null) go.keep = true;
            else Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object => Engine.Clone(original, parent, false, default, default);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => Engine.Clone(original, null, true, position, rotation);
        public static T FindObjectOfType<T>() where T : Object => Engine.Find<T>().FirstOrDefault();
        public static T[] FindObjectsOfType<T>() where T : Object => Engine.Find<T>().ToArray();
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool keep, activeFlag = true;

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            Engine.objects.Add(this);
            Engine.AddComponent(this, components.Contains(typeof(RectTransform)) ? typeof(RectTransform) : typeof(Transform));
            foreach (var t in components) Engine.AddComponent(this, t);
        }

        public Transform transform { get; internal set; }
        public string tag { get; set; } = "Untagged";
        public bool activeSelf => activeFlag;
        public bool activeInHierarchy => activeFlag && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (activeFlag == value) return;
            activeFlag = value;
            Engine.SyncTree(transform);
        }

        public T AddComponent<T>() where T : Component => (T)Engine.AddComponent(this, typeof(T));
        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            if (!includeInactive && !activeInHierarchy) return default;
            foreach (var c in components) if (c is T t) return t;
            foreach (var child in transform.children.ToArray())
            {
                var r = child.gameObject.GetComponentInChildren<T>(includeInactive);
                if (r != null) return r;
            }
            return default;
        }
    }

    public class Component : Object
    {
        internal bool awoken;
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => gameObject.GetComponentInChildren<T>(includeInactive);
    }

    public class Behaviour : Component
    {
        bool on = true;
        internal bool live; // has had OnEnable without OnDisable since

        public bool enabled
        {
            get { return on; }
            set { if (on == value) return; on = value; Engine.Sync(this); }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        public void Invoke(string methodName, float time) => Engine.invokes.Add(new Engine.PendingInvoke { owner = this, name = methodName, due = Time.time + time });
        public void CancelInvoke(string methodName) => Engine.invokes.RemoveAll(i => ReferenceEquals(i.owner, this) && i.name == methodName);
        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine, null);

        public Coroutine StartCoroutine(string methodName)
        {
            if (Engine.Method(GetType(), methodName, 0) == null)
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            return Engine.StartCoroutine(this, (IEnumerator)Engine.Method(GetType(), methodName, 0).Invoke(this, null), methodName);
        }

        public void StopCoroutine(string methodName) => Engine.StopCoroutines(c => ReferenceEquals(c.owner, this) && c.name == methodName);
        public static void print(object message) => Debug.Log(message);
    }

    public sealed class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal string name;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal float wakeAt;
        internal Coroutine waitFor;
        internal bool done;
        internal int frame;
    }

    public sealed class SerializeField : Attribute { }

    public sealed class HideInInspector : Attribute { }

    public sealed class HeaderAttribute : Attribute
    {
        /// <summary>
        /// The header text is ignored in this stub; Unity's HeaderAttribute keeps it in a public
        /// header field.
        /// </summary>
        public HeaderAttribute(string header) { }
    }

    public sealed class SpaceAttribute : Attribute
    {
        /// <summary>
        /// The height is ignored here; Unity's SpaceAttribute keeps it in a public height field.
        /// </summary>
        public SpaceAttribute(float height) { }
    }

    // AddComponent adds the required component first, as Unity does.
    public sealed class RequireComponent : Attribute
    {
        /// <summary>
        /// Only one required type is held; Unity's RequireComponent also has m_Type1 and m_Type2,
        /// with constructors taking two or three types.
        /// </summary>
        public Type m_Type0;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
    }
}
