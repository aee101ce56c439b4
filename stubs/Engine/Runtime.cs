// Stands in for the Unity player loop: live objects, messages, activation, coroutines, Instantiate, Destroy, scene loads, scene references.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Runtime
    {
        internal static readonly List<GameObject> Objects = new List<GameObject>();
        internal static readonly List<(Object obj, float time)> Destroys = new List<(Object, float)>();
        internal static readonly List<Coroutine> Coroutines = new List<Coroutine>();
        internal static readonly List<MonoBehaviour> Pending = new List<MonoBehaviour>();
        internal static readonly List<Action> NextFrame = new List<Action>();   // plug-in callbacks that answer after the call
        internal static readonly Dictionary<int, (string name, Action build)> Scenes = new Dictionary<int, (string, Action)>();
        internal static readonly Dictionary<string, Func<GameObject>> PrefabBuilders = new Dictionary<string, Func<GameObject>>(StringComparer.OrdinalIgnoreCase);
        internal static readonly Dictionary<string, GameObject> Prefabs = new Dictionary<string, GameObject>(StringComparer.OrdinalIgnoreCase);
        internal static readonly List<(AsyncOperation op, int index, int frame)> AsyncLoads = new List<(AsyncOperation, int, int)>();
        internal static int ActiveScene, Loading;
        internal static int? NextScene;
        internal static bool BuildingTemplate;
        static readonly Assembly Engine = typeof(Object).Assembly;
        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
        const BindingFlags Declared = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        // ---- messages ----
        internal static MethodInfo Method(Type type, string name, int argc)
        {
            if (methods.TryGetValue((type, name, argc), out var mi)) return mi;
            for (var t = type; t != null && t != typeof(Object) && mi == null; t = t.BaseType)
                mi = t.GetMethods(Declared).FirstOrDefault(m => m.Name == name && m.GetParameters().Length == argc && !m.ContainsGenericParameters);
            return methods[(type, name, argc)] = mi;
        }
        internal static object Invoke(MonoBehaviour m, MethodInfo mi, object[] args)
        {
            try { var r = mi.Invoke(m, mi.GetParameters().Length == 0 ? null : args); if (r is IEnumerator e) StartCoroutine(m, e, null); return r; }
            catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException); return null; }
        }
        internal static void Call(MonoBehaviour m, string name, params object[] args)
        {
            var mi = Method(m.GetType(), name, args.Length) ?? (args.Length > 0 ? Method(m.GetType(), name, 0) : null);
            if (mi != null) Invoke(m, mi, args);
        }
        internal static bool SendMessage(GameObject go, string name, object value, bool publicOnly)
        {
            bool any = false;
            foreach (var m in go.components.OfType<MonoBehaviour>().ToArray())
            {
                var mi = Method(m.GetType(), name, value == null ? 0 : 1) ?? Method(m.GetType(), name, value == null ? 1 : 0);
                if (mi == null || publicOnly && !mi.IsPublic || m.wasDestroyed) continue;
                var ps = mi.GetParameters();
                any = true;
                Invoke(m, mi, ps.Length == 0 ? null : new[] { Convert(value, ps[0].ParameterType) });
            }
            if (!any && !publicOnly) Debug.LogError("SendMessage " + name + " has no receiver!");
            return any;
        }
        internal static object Convert(object v, Type t)
        {
            // Unity's SendMessage passes its argument on without conversion. Here the argument is
            // matched to the parameter type. A null becomes that type's default, a string such as
            // "hover" is parsed case-insensitively into an enum, and other values go through
            // Convert.ChangeType with the invariant culture, so "1.5" reaches a float parameter as
            // 1.5.
            if (v == null || t.IsInstanceOfType(v)) return v ?? (t.IsValueType ? Activator.CreateInstance(t) : null);
            if (t.IsEnum) return Enum.Parse(t, v.ToString(), true);
            // A component argument (a button passing its label) is named by its object's path.
            if (v is string path && typeof(Component).IsAssignableFrom(t)) return FindByPath(path)?.GetComponent(t);
            return System.Convert.ChangeType(v, t, CultureInfo.InvariantCulture);
        }
        static IEnumerable<MonoBehaviour> Behaviours(bool activeOnly)
        {
            foreach (var g in Objects.ToArray())
                if (!activeOnly || g.activeInHierarchy)
                    foreach (var m in g.components.OfType<MonoBehaviour>().ToArray()) if (!m.wasDestroyed) yield return m;
        }
        internal static void Broadcast(string name, params object[] args) { foreach (var m in Behaviours(true)) Call(m, name, args); }

        // ---- activation ----
        internal static void Refresh(MonoBehaviour m)
        {
            if (m.wasDestroyed || m.go == null || m.go.template) return;
            if (Loading > 0) { Pending.Add(m); return; }
            if (m.go.activeInHierarchy && !m.awoken) { m.awoken = true; Call(m, "Awake"); }
            bool want = m.go.activeInHierarchy && m.enabled && m.awoken && !m.wasDestroyed;
            if (want != m.onEnabled) { m.onEnabled = want; Call(m, want ? "OnEnable" : "OnDisable"); }
            if (!m.go.activeInHierarchy) StopCoroutines(m, c => true);
        }
        internal static List<GameObject> Subtree(GameObject g, List<GameObject> into = null)
        {
            into = into ?? new List<GameObject>();
            into.Add(g);
            foreach (var c in g.transform.children.ToArray()) Subtree(c.gameObject, into);
            return into;
        }
        internal static void ChangeActivity(GameObject go, Action change)
        {
            var tree = Subtree(go);
            var before = tree.Select(g => g.activeInHierarchy).ToArray();
            change();
            for (int i = 0; i < tree.Count; i++)
                if (tree[i].activeInHierarchy != before[i])
                    foreach (var m in tree[i].components.OfType<MonoBehaviour>().ToArray()) Refresh(m);
        }
        internal static Component AddComponent(GameObject go, Type type, bool settle)
        {
            if (typeof(Transform).IsAssignableFrom(type)) return go.transform;
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (go.GetComponent(rc.m_Type0) == null) AddComponent(go, rc.m_Type0, false);
            var c = (Component)Activator.CreateInstance(type, true);
            c.go = go;
            go.components.Add(c);
            c.Added();
            if (c is MonoBehaviour m && !go.template) { Pending.Add(m); if (settle) Settle(); }
            return c;
        }
        // Fills the scene references of the behaviours added since the last settle, then runs Awake and OnEnable on them.
        internal static void Settle()
        {
            if (Loading > 0 || Pending.Count == 0) return;
            Loading++;
            try { for (int i = 0; i < Pending.Count; i++) Fill(Pending[i]); }
            finally { Loading--; }
            var list = Pending.Distinct().ToArray();
            Pending.Clear();
            foreach (var m in list) Refresh(m);
        }
        internal static void Build(Action build)
        {
            Loading++;
            try { build(); } finally { Loading--; }
            Settle();
        }

        // ---- scene references ----
        static void Fill(MonoBehaviour m)
        {
            if (m.filled || m.wasDestroyed) return;
            m.filled = true;
            for (var t = m.GetType(); t != null && t.Assembly != Engine; t = t.BaseType)
                foreach (var f in t.GetFields(Declared))
                {
                    if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute)) || !(f.IsPublic || f.IsDefined(typeof(SerializeField)))) continue;
                    var ft = f.FieldType;
                    var v = f.GetValue(m);
                    if (ft.IsArray) { if (v == null && ft.GetArrayRank() == 1) f.SetValue(m, Array.CreateInstance(ft.GetElementType(), 0)); }
                    else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) { if (v == null) f.SetValue(m, Activator.CreateInstance(ft)); }
                    else if (typeof(Object).IsAssignableFrom(ft) && !(v as Object)) { var b = Blank(ft, f.Name, m); if (b != null) f.SetValue(m, b); }
                }
        }
        /// <summary>
        /// Unity leaves an unassigned reference null; this stub fills it instead. A project
        /// component type takes the first instance found, inactive ones included. In a behaviour
        /// copied by Instantiate it stays null when none exists. Otherwise the owner gets a new
        /// child named after the field, carrying that component or its Transform, and a GameObject
        /// field also gets such a child. Any other Object type gets a bare instance bearing the
        /// field's name. Abstract and base types stay null.
        /// </summary>
        static Object Blank(Type ft, string name, Component owner)
        {
            if (ft.IsAbstract || ft.ContainsGenericParameters || ft == typeof(Object) || ft == typeof(Component) || ft == typeof(Behaviour) || ft == typeof(MonoBehaviour)) return null;
            if (typeof(Component).IsAssignableFrom(ft))
            {
                if (ft.Assembly != Engine) { var found = FindAll(ft, true).FirstOrDefault(); if (found || (owner as MonoBehaviour)?.copied == true) return found; }
                var g = NewChild(name, owner.gameObject);
                return typeof(Transform).IsAssignableFrom(ft) ? g.transform : AddComponent(g, ft, false);
            }
            if (ft == typeof(GameObject)) return NewChild(name, owner.gameObject);
            var a = NewObject(ft);
            a.name = name;
            return a;
        }
        internal static GameObject NewChild(string name, GameObject parent, params Type[] components)
        {
            var g = new GameObject(name);
            if (parent.template && !g.template) { g.template = true; Objects.Remove(g); }
            g.transform.parentTr = parent.transform;
            parent.transform.children.Add(g.transform);
            foreach (var t in components) AddComponent(g, t, false);
            return g;
        }
        static Object NewObject(Type t)
        {
            try { return (Object)Activator.CreateInstance(t, true); }
            catch (MissingMethodException) { return (Object)RuntimeHelpers.GetUninitializedObject(t); }
        }

        // ---- Instantiate ----
        internal static Object Instantiate(Object original, Transform parent)
        {
            if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
            var map = new Dictionary<Object, Object>();
            var src = original as GameObject ?? (original as Component)?.gameObject;
            if (src == null)
            {
                var copy = NewObject(original.GetType());
                CopyFields(original, copy, map);
                copy.name = original.name + "(Clone)";
                return copy;
            }
            bool tmpl = BuildingTemplate;
            BuildingTemplate = false;
            Loading++;
            GameObject root;
            try
            {
                root = CopyTree(src, map);
                root.name = src.name + "(Clone)";
                foreach (var kv in map) if (kv.Key is Component c) CopyFields(c, kv.Value, map);
                if (parent != null) root.transform.SetParent(parent, false);
                else root.transform.position = src.transform.position;
            }
            finally { Loading--; BuildingTemplate = tmpl; }
            Settle();
            return original is GameObject ? root : map[original];
        }
        static GameObject CopyTree(GameObject src, Dictionary<Object, Object> map)
        {
            var g = new GameObject(src.name) { tag = src.tag, layer = src.layer, active = src.active };
            map[src] = g;
            map[src.transform] = g.transform;
            foreach (var c in src.components)
            {
                if (c is Transform || c.wasDestroyed) continue;
                var d = (Component)NewObject(c.GetType());
                d.go = g;
                g.components.Add(d);
                map[c] = d;
                if (d is MonoBehaviour m) { m.copied = true; Pending.Add(m); }
            }
            foreach (var ch in src.transform.children)
            {
                var cg = CopyTree(ch.gameObject, map);
                cg.transform.parentTr = g.transform;
                g.transform.children.Add(cg.transform);
            }
            return g;
        }
        static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth = 0)
        {
            for (var t = src.GetType(); t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(Declared))
                {
                    if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute))) continue;
                    if (t.Assembly != Engine && !f.IsPublic && !f.IsDefined(typeof(SerializeField))) continue;
                    if (Clone(f.GetValue(src), map, depth, out var v)) f.SetValue(dst, v);
                }
        }
        static bool Clone(object v, Dictionary<Object, Object> map, int depth, out object r)
        {
            r = v;
            if (v == null || v is string) return true;
            if (v is Object o) { if (map.TryGetValue(o, out var m)) r = m; return true; }
            var vt = v.GetType();
            // Unity does not serialize a project struct that lacks [Serializable], so a copy would
            // hold that field's default. Here such a struct is copied as it stands.
            if (vt.IsValueType && (vt.IsPrimitive || vt.IsEnum || vt.Assembly == Engine || vt.Namespace?.StartsWith("System") == true || !vt.IsDefined(typeof(SerializableAttribute), false))) return true; // a project [Serializable] struct is copied field by field, its references remapped
            if (depth > 7) return false;
            if (v is Array a)
            {
                if (a.Rank != 1) return false;
                var na = Array.CreateInstance(vt.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) { if (!Clone(a.GetValue(i), map, depth + 1, out var e)) return false; na.SetValue(e, i); }
                r = na;
                return true;
            }
            if (vt.IsGenericType && vt.GetGenericTypeDefinition() == typeof(List<>))
            {
                var l = (IList)Activator.CreateInstance(vt);
                foreach (var x in (IList)v) { if (!Clone(x, map, depth + 1, out var e)) return false; l.Add(e); }
                r = l;
                return true;
            }
            if (vt.IsDefined(typeof(SerializableAttribute), false) && !(v is Delegate) && vt.Namespace?.StartsWith("System") != true)
            {
                r = RuntimeHelpers.GetUninitializedObject(vt);
                CopyFields(v, r, map, depth + 1);
                return true;
            }
            return false;
        }

        // ---- Destroy ----
        internal static void DestroyNow(Object o)
        {
            if (!o) return;
            if (o is GameObject g)
            {
                var tree = Subtree(g);
                var ms = tree.SelectMany(x => x.components.OfType<MonoBehaviour>()).ToList();
                foreach (var m in ms) if (m.onEnabled) { m.onEnabled = false; Call(m, "OnDisable"); }
                foreach (var m in ms) if (m.awoken && !m.wasDestroyed) Call(m, "OnDestroy");
                foreach (var m in ms) StopCoroutines(m, c => true);
                g.transform.parentTr?.children.Remove(g.transform);
                g.transform.parentTr = null;
                foreach (var x in tree) { x.wasDestroyed = true; foreach (var c in x.components) c.wasDestroyed = true; }
                Objects.RemoveAll(x => x.wasDestroyed);
            }
            else if (o is Component c)
            {
                if (c is Transform) { Debug.LogError("Can't destroy Transform component of '" + c.name + "'."); return; }
                if (c is MonoBehaviour m)
                {
                    if (m.onEnabled) { m.onEnabled = false; Call(m, "OnDisable"); }
                    if (m.awoken) Call(m, "OnDestroy");
                    StopCoroutines(m, x => true);
                }
                c.go.components.Remove(c);
                c.wasDestroyed = true;
            }
            else o.wasDestroyed = true;
        }

        // ---- coroutines ----
        internal static Coroutine StartCoroutine(MonoBehaviour m, IEnumerator e, string name)
        {
            if (e == null) throw new NullReferenceException("routine is null");
            if (!m.go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + m.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = m, root = e, methodName = name };
            c.stack.Push(e);
            Coroutines.Add(c);
            Step(c);
            return c;
        }
        internal static void StopCoroutines(MonoBehaviour m, Func<Coroutine, bool> which)
        {
            foreach (var c in Coroutines) if (c.owner == (object)m && !c.done && which(c)) c.done = true;
        }
        static void Step(Coroutine c)
        {
            while (!c.done)
            {
                if (c.stack.Count == 0) { c.done = true; return; }
                var e = c.stack.Peek();
                bool more;
                try { more = e.MoveNext(); }
                catch (Exception ex) { Debug.LogException(ex); c.done = true; return; }
                if (c.done) return;
                if (!more) { c.stack.Pop(); continue; }
                var y = e.Current;
                c.frame = Time.frameCount;
                c.kind = 0;
                c.on = null;
                c.until = float.MinValue;
                switch (y)
                {
                    case WaitForSeconds w: c.until = Time.time + w.m_Seconds; return;
                    case WaitForEndOfFrame _: c.kind = 2; return;
                    case WaitForFixedUpdate _: c.kind = 1; return;
                    case Coroutine k: if (k.done) continue; c.on = k; return;
                    case AsyncOperation op: c.on = op; return;
                    case IEnumerator n: c.stack.Push(n); continue;
                    default: return;
                }
            }
        }
        internal static void Resume(int kind)
        {
            foreach (var c in Coroutines.ToArray())
            {
                if (c.done || c.kind != kind) continue;
                if (!c.owner || !c.owner.go.activeInHierarchy) { c.done = true; continue; }
                if (kind != 2 && c.frame >= Time.frameCount) continue;
                if (Time.time < c.until || c.on is Coroutine k && !k.done || c.on is AsyncOperation op && !op.isDone) continue;
                Step(c);
            }
        }

        // ---- frame ----
        internal static void Frame()
        {
            Time.BeginFrame();
            Input.BeginFrame();
            var due = NextFrame.ToArray();
            NextFrame.Clear();
            foreach (var a in due) try { a(); } catch (Exception e) { Debug.LogException(e); }
            Starts();
            // Unity runs FixedUpdate on a fixed time step, so zero or several times in one frame.
            // Here it runs once per frame, and WaitForFixedUpdate likewise resumes once per frame.
            Each("FixedUpdate");
            Resume(1);
            Starts();
            Each("Update");
            Resume(0);
            Each("LateUpdate");
            Resume(2);
            foreach (var d in Destroys.ToArray()) if (d.time <= Time.time) { Destroys.Remove(d); DestroyNow(d.obj); }
            foreach (var a in AsyncLoads.ToArray())
            {
                a.op.progress = 0.9f;
                if (!a.op.allowSceneActivation || a.frame >= Time.frameCount) continue;
                AsyncLoads.Remove(a);
                LoadNow(a.index);
                a.op.progress = 1f;
                a.op.isDone = true;
            }
            if (NextScene is int n) { NextScene = null; LoadNow(n); }
            Coroutines.RemoveAll(c => c.done);
        }
        static void Starts()
        {
            foreach (var m in Behaviours(true)) if (m.onEnabled && !m.started) { m.started = true; Call(m, "Start"); }
        }
        static void Each(string name)
        {
            foreach (var m in Behaviours(true)) if (m.onEnabled && m.started && !m.wasDestroyed) Call(m, name);
        }

        // ---- scenes ----
        internal static int SceneIndex(string name)
        {
            foreach (var s in Scenes) if (s.Value.name == name) return s.Key;
            return -1;
        }
        internal static void LoadNow(int index)
        {
            if (!Scenes.TryGetValue(index, out var s)) { Debug.LogError("Scene with build index " + index + " couldn't be loaded because it has not been added to the build settings"); return; }
            foreach (var g in Objects.Where(g => g.transform.parent == null && g.scene != -1).ToArray()) DestroyNow(g);
            ActiveScene = index;
            Build(s.build);
            Broadcast("OnLevelWasLoaded", index);
        }
        internal static GameObject Template(string path)
        {
            if (Prefabs.TryGetValue(path, out var g)) return g;
            if (!PrefabBuilders.TryGetValue(path, out var build)) return null;
            bool was = BuildingTemplate;
            BuildingTemplate = true;
            try { g = build(); } finally { BuildingTemplate = was; }
            return Prefabs[path] = g;
        }

        // ---- find ----
        internal static List<Object> FindAll(Type type, bool inactive)
        {
            var gs = Objects.Where(g => !g.wasDestroyed && (inactive || g.activeInHierarchy));
            if (type == typeof(GameObject)) return gs.Cast<Object>().ToList();
            return gs.SelectMany(g => g.components).Where(c => !c.wasDestroyed && type.IsInstanceOfType(c)).Cast<Object>().ToList();
        }
        internal static GameObject FindByPath(string path)
        {
            bool abs = path.StartsWith("/");
            var parts = path.Trim('/').Split('/');
            foreach (var g in Objects)
            {
                if (g.name != parts[parts.Length - 1] || !g.activeInHierarchy) continue;
                var t = g.transform;
                int i = parts.Length - 1;
                while (i > 0 && t.parent != null && t.parent.name == parts[i - 1]) { t = t.parent; i--; }
                if (i == 0 && (!abs || t.parent == null)) return g;
            }
            return null;
        }

        internal static void Reset()
        {
            foreach (var g in Objects.Where(g => g.transform.parent == null).ToArray()) DestroyNow(g);
            Objects.Clear(); Destroys.Clear(); Coroutines.Clear(); Pending.Clear(); NextFrame.Clear(); Scenes.Clear();
            PrefabBuilders.Clear(); Prefabs.Clear(); AsyncLoads.Clear();
            ActiveScene = 0; Loading = 0; NextScene = null; BuildingTemplate = false;
        }
    }
}
