// Stand-in for the Unity engine's objects: Object, GameObject, Component, MonoBehaviour and their lifecycle.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal static readonly List<Object> all = new List<Object>();
        internal bool destroyed, kept;
        public virtual string name { get; set; }

        public Object() { all.Add(this); }

        // Unity's serializer: fields that it writes are never left null.
        internal static void Serialize(object o, int depth = 0)
        {
            foreach (var f in o.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                var t = f.FieldType;
                if (f.GetValue(o) != null || depth > 7 || !(f.IsPublic || f.IsDefined(typeof(SerializeField))) || typeof(Object).IsAssignableFrom(t)) continue;
                var v = t == typeof(string) ? "" : t.IsArray ? Array.CreateInstance(t.GetElementType(), 0)
                    : (t.IsSerializable || t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) && t.IsClass && t.GetConstructor(Type.EmptyTypes) != null ? Activator.CreateInstance(t) : null;
                if (v == null) continue;
                f.SetValue(o, v);
                if (!t.IsArray && t != typeof(string)) Serialize(v, depth + 1);
            }
        }

        public static implicit operator bool(Object o) => o is not null && !o.destroyed;
        public static bool operator ==(Object a, Object b) => a ? ReferenceEquals(a, b) : !b;
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object o) => o is Object b ? this == b : o == null && !this;
        public override int GetHashCode() => base.GetHashCode();
        public override string ToString() => name;

        public static T Instantiate<T>(T original) where T : Object
        {
            // Only a GameObject can be cloned here: for a Component, go is null and Clone throws,
            // while Unity clones the component's whole GameObject and returns the matching
            // component.
            var go = original as GameObject;
            var map = new Dictionary<Object, Object>();
            var copy = go.Clone(null, map);
            foreach (var c in map.Values.OfType<Component>())
                foreach (var f in c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    if (f.GetValue(c) is Object o && map.TryGetValue(o, out var m)) f.SetValue(c, m);
            copy.name += "(Clone)";
            copy.transform.Refresh();
            return copy as T;
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            var o = Instantiate(original);
            var t = (o as GameObject).transform;
            t.position = position;
            t.rotation = rotation;
            return o;
        }

        public static void Destroy(Object o, float t = 0) => Frames.At(Time.time + t, () => DestroyImmediate(o));

        public static void DestroyImmediate(Object o)
        {
            if (!o) return;
            var go = o as GameObject;
            // Anything that is neither a GameObject nor a Component, such as a ScriptableObject,
            // fails this cast, while Unity's DestroyImmediate accepts any Object.
            var comps = go ? go.GetComponentsInChildren<Component>(true).Reverse().ToArray() : new[] { (Component)o };
            foreach (var t in comps.OfType<Transform>()) all.Remove(t.gameObject);
            all.RemoveAll(comps.Contains);
            foreach (var b in comps.OfType<Behaviour>()) b.Refresh(true);
            foreach (var c in comps)
            {
                if (c is MonoBehaviour mb && mb.awoken) mb.Message("OnDestroy");
                c.destroyed = true;
                if (c is Transform t) t.gameObject.destroyed = true;
            }
            if (go is not null) go.transform.SetParent(null);
            else ((Component)o).gameObject.components.Remove((Component)o);
        }

        public static void DontDestroyOnLoad(Object o) => ((o as Component)?.gameObject ?? (GameObject)o).kept = true;

        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();
        public static T[] FindObjectsOfType<T>() where T : Object =>
            all.OfType<T>().Where(x => x is GameObject g ? g.activeInHierarchy : x is Component c && c.gameObject.activeInHierarchy).ToArray();
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        bool active = true;
        public string tag = "Untagged";
        public Transform transform { get; }
        public GameObject gameObject => this;

        public GameObject(string name, params Type[] types)
        {
            this.name = name;
            transform = Add(typeof(RectTransform).IsAssignableFrom(types.FirstOrDefault()) ? new RectTransform() : new Transform());
            foreach (var t in types.Where(t => t != typeof(Transform) && t != typeof(RectTransform))) AddComponent(t);
        }

        T Add<T>(T c) where T : Component
        {
            c.gameObject = this;
            components.Add(c);
            return c;
        }

        public bool activeSelf => active;
        public bool activeInHierarchy => active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (active == value) return;
            active = value;
            transform.Refresh();
        }

        public Component AddComponent(Type type)
        {
            if (type == typeof(Transform)) return transform;
            var c = Add((Component)Activator.CreateInstance(type));
            Serialize(c);
            (c as Behaviour)?.Refresh();
            return c;
        }
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component GetComponent(Type type) => components.FirstOrDefault(type.IsInstanceOfType);
        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public T[] GetComponents<T>() => components.OfType<T>().ToArray();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) =>
            includeInactive || activeInHierarchy
                ? GetComponents<T>().Concat(transform.children.SelectMany(c => c.gameObject.GetComponentsInChildren<T>(includeInactive))).ToArray()
                : new T[0];

        public static GameObject[] FindGameObjectsWithTag(string tag) => FindObjectsOfType<GameObject>().Where(g => g.tag == tag).ToArray();

        public void SendMessage(string method, object value)
        {
            // A method that no component defines is skipped silently, while Unity's SendMessage,
            // by default, logs an error when nothing receives it.
            foreach (var c in components.OfType<MonoBehaviour>().ToArray()) c.Message(method, value);
        }

        internal GameObject Clone(Transform parent, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(name) { active = active, tag = tag };
            map[this] = copy;
            foreach (var c in components)
            {
                var cc = c == transform ? copy.transform : copy.Add(c.Copy());
                cc.CopyFrom(c);
                map[c] = cc;
            }
            copy.transform.SetParent(parent, false);
            foreach (var child in transform.children.ToArray()) child.gameObject.Clone(copy.transform, map);
            return copy;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public Transform transform => gameObject.transform;
        public string tag { get => gameObject.tag; set => gameObject.tag = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public Component GetComponent(Type type) => gameObject.GetComponent(type);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);
        public void SendMessage(string method, object value) => gameObject.SendMessage(method, value);
        /// <summary>
        /// The clone is shallow, so lists, arrays and other reference fields are shared with the
        /// original, while Unity's Instantiate gives the copy its own serialized fields.
        /// </summary>
        internal Component Copy() { var c = (Component)MemberwiseClone(); all.Add(c); return c; }
        internal virtual void CopyFrom(Component c) { }
    }

    public class Behaviour : Component
    {
        bool _enabled = true;
        internal bool on, awoken;
        public bool enabled { get => _enabled; set { _enabled = value; Refresh(); } }
        public bool isActiveAndEnabled => on;

        internal override void CopyFrom(Component c)
        {
            on = awoken = false;
            if (this is MonoBehaviour m) (m.started, m.routines) = (false, new List<Coroutine>());
        }

        internal void Refresh(bool ending = false)
        {
            if (Frames.loading || destroyed) return;
            var act = !ending && gameObject.activeInHierarchy;
            if (act && !awoken) { awoken = true; (this as MonoBehaviour)?.Message("Awake"); }
            var want = act && _enabled;
            if (want == on) return;
            on = want;
            if (this is MonoBehaviour mb)
            {
                if (!act) mb.StopAllCoroutines();
                mb.Message(want ? "OnEnable" : "OnDisable");
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        internal bool started;
        internal List<Coroutine> routines = new List<Coroutine>();

        internal void Message(string method, object arg = null)
        {
            var key = (GetType(), method);
            if (!methods.TryGetValue(key, out var m))
            {
                for (var t = GetType(); m == null && t != typeof(MonoBehaviour); t = t.BaseType)
                    m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(x => x.Name == method && x.GetParameters().Length <= 1);
                methods[key] = m;
            }
            if (m == null) return;
            try { m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { arg }); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            // The coroutine starts even when the object is inactive or the behaviour is disabled,
            // while Unity refuses to start it on an inactive object and logs an error.
            var c = new Coroutine(this, routine);
            routines.Add(c);
            c.Step();
            return c;
        }
        public void StopCoroutine(Coroutine c) => c?.Stop();
        public void StopAllCoroutines() { foreach (var c in routines.ToArray()) c.Stop(); }
    }

    public class ScriptableObject : Object
    {
        /// <summary>
        /// No Awake or OnEnable is sent here, while Unity's CreateInstance calls both on the new
        /// ScriptableObject.
        /// </summary>
        public static T CreateInstance<T>() where T : ScriptableObject, new() { var o = new T(); Serialize(o); return o; }
    }

    public static class Resources
    {
        public static T[] FindObjectsOfTypeAll<T>() where T : Object => Object.all.OfType<T>().ToArray();
    }

    public class SerializeField : Attribute { }
    public class HideInInspector : Attribute { }
    public class DisallowMultipleComponent : Attribute { }
    public class PropertyAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class HeaderAttribute : PropertyAttribute { public HeaderAttribute(string header) { } }
    public class TooltipAttribute : PropertyAttribute { public TooltipAttribute(string tooltip) { } }
}
