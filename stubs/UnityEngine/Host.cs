// Stand-in for the Unity engine's player loop. Host runs frames at a fixed 1/60 s: pending Awake/Start,
// Update, coroutines, Invokes, tweens (OnFrame), LateUpdate, end-of-frame waits, then destroys. It also
// makes scene and view objects blank-wired as the editor would have left them (see the README's section on the stand-ins).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object wait;
        internal float until;
        internal int readyFrame;
        internal bool done;
    }

    public static class Host
    {
        public const float FrameTime = 1f / 60f;

        private static readonly List<GameObject> _objects = new List<GameObject>();
        private static readonly List<MonoBehaviour> _behaviours = new List<MonoBehaviour>();
        private static readonly List<Coroutine> _coroutines = new List<Coroutine>();
        private static readonly List<InvokeEntry> _invokes = new List<InvokeEntry>();
        private static readonly List<KeyValuePair<Object, float>> _toDestroy = new List<KeyValuePair<Object, float>>();
        private static readonly Dictionary<string, MethodInfo> _methods = new Dictionary<string, MethodInfo>();

        private class InvokeEntry { public MonoBehaviour owner; public string name; public float time, repeat; }

        /// <summary>Called once a frame after the coroutines: the tween stand-in moves its tweens here.</summary>
        public static event Action OnFrame;

        /// <summary>Errors thrown by game code inside messages, coroutines and invokes (Unity logs and goes on).</summary>
        public static readonly List<Exception> Errors = new List<Exception>();

        /// <summary>The folder Resources.Load reads.</summary>
        public static string ResourcesPath = Path.Combine(AppContext.BaseDirectory, "Resources");

        internal static IEnumerable<GameObject> SceneObjects() { return _objects.Where(o => !o.destroyed).ToArray(); }

        /// <summary>Drops every object, coroutine and invoke without messages, and sets time back to 0.</summary>
        public static void Reset(int seed = 0)
        {
            foreach (var go in _objects) { go.destroyed = true; foreach (var c in go.components) c.destroyed = true; }
            _objects.Clear(); _behaviours.Clear(); _coroutines.Clear(); _invokes.Clear(); _toDestroy.Clear();
            Errors.Clear();
            Time.Reset();
            Input.Reset();
            Random.InitState(seed);
            ResetHandlers?.Invoke();
        }

        /// <summary>Other stand-ins clear their own state here.</summary>
        public static event Action ResetHandlers;

        /// <summary>Runs n frames.</summary>
        public static void RunFrames(int n)
        {
            for (int i = 0; i < n; i++) Frame();
        }

        /// <summary>Runs frames until the condition holds or maxSeconds of game time pass. Tells whether it held.</summary>
        public static bool RunUntil(Func<bool> condition, float maxSeconds)
        {
            float end = Time.time + maxSeconds;
            while (!condition())
            {
                if (Time.time >= end) return false;
                Frame();
            }
            return true;
        }

        public static void Frame()
        {
            // Each frame adds a fixed 1/60 s of game time whatever real time it took, where
            // Unity's deltaTime follows the real frame.
            Time.Advance(FrameTime);
            foreach (var b in _behaviours.ToArray())
                if (!b.started && !b.destroyed && b.isActiveAndEnabled)
                {
                    b.started = true;
                    Message(b, "Start");
                }
            foreach (var b in _behaviours.ToArray())
                if (b.started && !b.destroyed && b.isActiveAndEnabled) Message(b, "Update");
            foreach (var c in _coroutines.ToArray())
                if (!c.done && !(c.wait is WaitForEndOfFrame) && Ready(c)) Step(c);
            foreach (var inv in _invokes.ToArray())
            {
                if (inv.time > Time.time || !_invokes.Contains(inv)) continue;
                if (inv.repeat >= 0) inv.time += Math.Max(inv.repeat, FrameTime); else _invokes.Remove(inv);
                if (!inv.owner.destroyed) CallByName(inv.owner, inv.name, null);
            }
            OnFrame?.Invoke();
            foreach (var b in _behaviours.ToArray())
                if (b.started && !b.destroyed && b.isActiveAndEnabled) Message(b, "LateUpdate");
            foreach (var c in _coroutines.ToArray())
                if (!c.done && c.wait is WaitForEndOfFrame && c.readyFrame <= Time.frameCount) Step(c);
            _coroutines.RemoveAll(c => c.done);
            var due = _toDestroy.Where(p => p.Value <= Time.time).ToList();
            _toDestroy.RemoveAll(p => p.Value <= Time.time);
            foreach (var p in due) DestroyNow(p.Key);
        }

        // ---- lifetime ----

        internal static void Register(GameObject go) { _objects.Add(go); }

        internal static void ComponentAdded(Component c)
        {
            if (!(c is MonoBehaviour mb)) return;
            _behaviours.Add(mb);
            if (c.gameObject.activeInHierarchy)
            {
                mb.awoken = true;
                Message(mb, "Awake");
                if (mb.enabled && !mb.destroyed) Message(mb, "OnEnable");
            }
        }

        internal static void HierarchyActiveChanged(GameObject go, bool nowActive)
        {
            foreach (var c in go.components.ToArray())
            {
                if (!(c is MonoBehaviour mb) || mb.destroyed) continue;
                if (nowActive)
                {
                    if (!mb.awoken) { mb.awoken = true; Message(mb, "Awake"); }
                    if (mb.enabled) Message(mb, "OnEnable");
                }
                else
                {
                    if (mb.enabled) Message(mb, "OnDisable");
                    StopAllCoroutines(mb);
                }
            }
            foreach (var child in go.transform.children.ToArray())
                if (child.gameObject.activeSelf) HierarchyActiveChanged(child.gameObject, nowActive);
        }

        internal static void BehaviourEnabledChanged(Behaviour b, bool wasActiveAndEnabled)
        {
            if (!(b is MonoBehaviour mb) || !mb.gameObject.activeInHierarchy) return;
            if (!mb.awoken) { mb.awoken = true; Message(mb, "Awake"); }
            if (!wasActiveAndEnabled && mb.isActiveAndEnabled) Message(mb, "OnEnable");
            else if (wasActiveAndEnabled && !mb.isActiveAndEnabled) Message(mb, "OnDisable");
        }

        internal static void Destroy(Object obj, float t)
        {
            if (ReferenceEquals(obj, null) || obj.destroyed) return;
            _toDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
        }

        internal static void DestroyNow(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj.destroyed) return;
            if (obj is GameObject go)
            {
                bool active = go.activeInHierarchy;
                foreach (var child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
                foreach (var c in go.components.ToArray()) DestroyComponent(c, active);
                go.destroyed = true;
                if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
                _objects.Remove(go);
            }
            else if (obj is Transform tr) DestroyNow(tr.gameObject);
            else if (obj is Component c)
            {
                DestroyComponent(c, c.gameObject.activeInHierarchy);
                c.gameObject.components.Remove(c);
            }
            else obj.destroyed = true;
        }

        private static void DestroyComponent(Component c, bool active)
        {
            if (c is MonoBehaviour mb && !mb.destroyed)
            {
                if (active && mb.enabled) Message(mb, "OnDisable");
                if (mb.awoken) Message(mb, "OnDestroy");
                StopAllCoroutines(mb);
                _invokes.RemoveAll(i => i.owner == mb);
                _behaviours.Remove(mb);
            }
            c.destroyed = true;
        }

        // ---- messages ----

        internal static MethodInfo FindMethod(Type type, string name, int args)
        {
            string key = type.FullName + ":" + name + ":" + args;
            if (_methods.TryGetValue(key, out var m)) return m;
            for (var t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(mi => mi.Name == name && mi.GetParameters().Length == args);
            _methods[key] = m;
            return m;
        }

        private static void Message(MonoBehaviour mb, string name)
        {
            var m = FindMethod(mb.GetType(), name, 0);
            if (m != null) Call(mb, m, null);
        }

        internal static bool CallByName(MonoBehaviour mb, string name, object arg)
        {
            // With no argument, a parameterless method is tried first, but a one-parameter method
            // of that name is still found and called with null, where Unity's Invoke calls only
            // parameterless methods.
            var m = arg == null ? FindMethod(mb.GetType(), name, 0) : null;
            if (m == null) m = FindMethod(mb.GetType(), name, 1);
            if (m == null) m = FindMethod(mb.GetType(), name, 0);
            if (m == null) return false;
            Call(mb, m, m.GetParameters().Length == 1 ? new[] { arg } : null);
            return true;
        }

        private static void Call(MonoBehaviour mb, MethodInfo m, object[] args)
        {
            try
            {
                var res = m.Invoke(mb, args);
                if (res is IEnumerator e) StartCoroutine(mb, e);
            }
            catch (TargetInvocationException ex) { LogError(ex.InnerException ?? ex); }
        }

        private static void LogError(Exception ex)
        {
            Errors.Add(ex);
            Debug.LogException(ex);
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) return null;
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("StartCoroutine on " + owner.name + ", whose object is not active: nothing runs");
                return null;
            }
            var c = new Coroutine { owner = owner };
            c.stack.Push(routine);
            _coroutines.Add(c);
            Step(c);
            return c;
        }

        private static bool Ready(Coroutine c)
        {
            if (c.readyFrame > Time.frameCount) return false;
            switch (c.wait)
            {
                case WaitForSeconds _: return Time.time >= c.until - 0.0001f;
                case CustomYieldInstruction y: return !y.keepWaiting;
                case Coroutine other: return other.done;
                default: return true;
            }
        }

        private static void Step(Coroutine c)
        {
            while (true)
            {
                if (c.done || c.owner.destroyed) { c.done = true; return; }
                var top = c.stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception ex) { LogError(ex); c.done = true; return; }
                if (!moved)
                {
                    c.stack.Pop();
                    if (c.stack.Count == 0) { c.done = true; return; }
                    continue;
                }
                var y = top.Current;
                if (y is IEnumerator nested && !(y is CustomYieldInstruction)) { c.stack.Push(nested); continue; }
                c.wait = y;
                c.readyFrame = Time.frameCount + 1;
                if (y is WaitForSeconds ws) c.until = Time.time + ws.seconds;
                if (y is WaitForEndOfFrame) c.readyFrame = Time.frameCount;
                return;
            }
        }

        internal static void StopCoroutine(MonoBehaviour owner, Coroutine routine)
        {
            if (routine != null && routine.owner == owner) routine.done = true;
        }

        internal static void StopCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (var c in _coroutines) if (c.owner == owner && c.stack.Contains(routine)) c.done = true;
        }

        internal static void StopAllCoroutines(MonoBehaviour owner)
        {
            foreach (var c in _coroutines) if (c.owner == owner) c.done = true;
        }

        /// <summary>Whether a coroutine the behaviour started is still running.</summary>
        public static bool IsRunningCoroutines(MonoBehaviour owner)
        {
            return _coroutines.Any(c => c.owner == owner && !c.done);
        }

        // ---- invokes ----

        internal static void AddInvoke(MonoBehaviour owner, string name, float time, float repeat)
        {
            _invokes.Add(new InvokeEntry { owner = owner, name = name, time = Time.time + time, repeat = repeat });
        }

        internal static void CancelInvoke(MonoBehaviour owner, string name)
        {
            _invokes.RemoveAll(i => i.owner == owner && (name == null || i.name == name));
        }

        internal static bool IsInvoking(MonoBehaviour owner, string name)
        {
            return _invokes.Any(i => i.owner == owner && (name == null || i.name == name));
        }

        // ---- blank wiring and cloning ----

        private static bool Serialized(FieldInfo f)
        {
            if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), true)) return false;
            if (f.FieldType.IsArray && f.FieldType.GetArrayRank() > 1) return false;
            return f.IsPublic || f.IsDefined(typeof(SerializeField), true);
        }

        private static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (Serialized(f)) yield return f;
        }

        /// <summary>
        /// What an editor sets on a scene or view object: engine parts, assets and serializable data always; a
        /// game component only where the field is marked [SerializeField] (public ones are links made at run time)
        /// or the view file names it.
        /// </summary>
        private static bool EditorSet(FieldInfo f)
        {
            var ft = f.FieldType.IsArray ? f.FieldType.GetElementType()
                : f.FieldType.IsGenericType ? f.FieldType.GetGenericArguments()[0] : f.FieldType;
            if (!typeof(Component).IsAssignableFrom(ft) || ft.Assembly == typeof(Host).Assembly) return true;
            return f.IsDefined(typeof(SerializeField), true);
        }

        /// <summary>
        /// Fills each null serialized field of a scene or view object as the editor would have left it: a blank
        /// child carrying the component, a blank asset, an empty array or list (or one of the length a view
        /// file gives), a new serializable class.
        /// </summary>
        public static void Wire(object target, GameObject owner, Dictionary<string, string> lengths = null, int depth = 0)
        {
            // Blank parts nest at most four levels deep (Wire at depth 0 to 3), so the fields of
            // the fourth level of blanks stay null, where Unity's serializer stops nested
            // serializable classes at ten levels.
            if (depth > 3) return;
            foreach (var f in SerializedFields(target.GetType()))
            {
                var ft = f.FieldType;
                var val = f.GetValue(target);
                if (val is Object uo ? (bool)uo : val != null) continue;
                string spec = null;
                bool named = lengths != null && lengths.TryGetValue(target.GetType().Name + "." + f.Name, out spec);
                if (!named && !EditorSet(f)) continue;
                // "N" gives the length of an array; "N Type ..." also puts those components on each blank part.
                var words = (spec ?? "0").Split(' ', StringSplitOptions.RemoveEmptyEntries);
                int len = int.Parse(words[0]);
                var extra = words.Skip(1).Select(FindType).ToArray();
                if (ft.IsArray)
                {
                    var arr = Array.CreateInstance(ft.GetElementType(), len);
                    for (int i = 0; i < len; i++) arr.SetValue(WithPart(Blank(ft.GetElementType(), owner, f.Name + i, depth), extra), i);
                    f.SetValue(target, arr);
                }
                else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>))
                {
                    var list = (IList)Activator.CreateInstance(ft);
                    for (int i = 0; i < len; i++) list.Add(WithPart(Blank(ft.GetGenericArguments()[0], owner, f.Name + i, depth), extra));
                    f.SetValue(target, list);
                }
                else
                {
                    var v = WithPart(Blank(ft, owner, f.Name, depth), extra);
                    if (v != null) f.SetValue(target, v);
                }
            }
        }

        private static object WithPart(object blank, Type[] parts)
        {
            var go = blank is GameObject g ? g : (blank as Component)?.gameObject;
            foreach (var part in parts)
                if (go != null && go.GetComponent(part) == null) go.AddComponent(part);
            return blank;
        }

        /// <summary>
        /// Unity leaves an unassigned reference null, but here a GameObject or component reference
        /// gets a new child object under the owner, named after the field (plus the index for an
        /// array or list element), and an asset reference gets a new blank asset; with no owner, a
        /// GameObject or component reference stays null.
        /// </summary>
        private static object Blank(Type ft, GameObject owner, string name, int depth)
        {
            if (ft == typeof(GameObject))
            {
                if (owner == null) return null;
                var go = new GameObject(name, owner.inScene);
                go.transform.SetParent(owner.transform, false);
                return go;
            }
            if (typeof(Component).IsAssignableFrom(ft))
            {
                if (owner == null || ft.IsAbstract) return null;
                if (ft == typeof(Transform) || ft == typeof(RectTransform))
                    return ((GameObject)Blank(typeof(GameObject), owner, name, depth)).transform;
                var go = new GameObject(name, owner.inScene);
                go.transform.SetParent(owner.transform, false);
                var c = go.AddComponent(ft);
                Wire(c, go, null, depth + 1);
                return c;
            }
            if (typeof(Object).IsAssignableFrom(ft))
            {
                if (ft.IsAbstract || ft == typeof(Object)) return null;
                var asset = typeof(ScriptableObject).IsAssignableFrom(ft)
                    ? ScriptableObject.CreateInstance(ft) : (Object)Activator.CreateInstance(ft, true);
                asset.name = name;
                return asset;
            }
            if (ft.IsClass && ft != typeof(string) && !typeof(Delegate).IsAssignableFrom(ft) && ft.IsDefined(typeof(SerializableAttribute), false))
            {
                var o = Activator.CreateInstance(ft, true);
                Wire(o, owner, null, depth + 1);
                return o;
            }
            return null;
        }

        /// <summary>Makes a scene object carrying the given component, wired blank, as a scene in the editor holds it.</summary>
        public static T CreateSceneObject<T>() where T : Component
        {
            return (T)CreateSceneObject(typeof(T));
        }

        public static Component CreateSceneObject(Type type)
        {
            // The object is built outside the scene, wired, and only then activated, so Awake and
            // OnEnable already see the blank parts, just as Unity's Awake sees deserialized
            // fields.
            var go = new GameObject(type.Name, false);
            var c = go.AddComponent(type);
            Wire(c, go);
            Activate(go);
            return c;
        }

        /// <summary>Builds an object from a view file (one component type a line, "Type.field = N" for array lengths).</summary>
        internal static GameObject FromView(string name, string[] lines)
        {
            var go = new GameObject(name, false);
            var lengths = new Dictionary<string, string>();
            var values = new List<string[]>();
            var comps = new List<Component>();
            foreach (var raw in lines)
            {
                var line = raw.Trim();
                if (line.Length == 0 || line.StartsWith("#")) continue;
                if (line.Contains("="))
                {
                    var parts = line.Split('=');
                    if (parts[0].Contains("[")) values.Add(new[] { parts[0].Trim(), parts[1].Trim() });
                    else lengths[parts[0].Trim()] = parts[1].Trim();
                    continue;
                }
                var type = FindType(line);
                if (type == null) { Debug.LogError("View " + name + ": no type " + line); continue; }
                comps.Add(type == typeof(Transform) || type == typeof(RectTransform) ? go.transform : go.GetComponent(type) ?? go.AddComponent(type));
            }
            foreach (var c in comps) Wire(c, go, lengths);
            foreach (var v in values) SetViewValue(comps, v[0], v[1]);
            return go;
        }

        /// <summary>A value the editor set on an element of an array: "Type.field[i].member = value".</summary>
        private static void SetViewValue(List<Component> comps, string path, string value)
        {
            var m = System.Text.RegularExpressions.Regex.Match(path, @"^(\w+)\.(\w+)\[(\d+)\]\.(\w+)$");
            var comp = comps.First(c => c.GetType().Name == m.Groups[1].Value);
            var arr = (IList)SerializedFields(comp.GetType()).First(f => f.Name == m.Groups[2].Value).GetValue(comp);
            var item = arr[int.Parse(m.Groups[3].Value)];
            var member = item.GetType().GetField(m.Groups[4].Value);
            member.SetValue(item, member.FieldType.IsEnum ? Enum.Parse(member.FieldType, value) : Convert.ChangeType(value, member.FieldType, System.Globalization.CultureInfo.InvariantCulture));
        }

        internal static Type FindType(string name)
        {
            foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] types;
                try { types = asm.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
                var t = types.FirstOrDefault(x => x.FullName == name) ?? types.FirstOrDefault(x => x.Name == name && typeof(Component).IsAssignableFrom(x));
                if (t != null) return t;
            }
            return null;
        }

        /// <summary>Puts an object made outside the scene (a view, a prefab clone) into it: Awake and OnEnable run.</summary>
        internal static void Activate(GameObject go)
        {
            var all = go.GetComponentsInChildren<Transform>(true).Select(t => t.gameObject).ToList();
            foreach (var g in all) { g.inScene = true; _objects.Add(g); }
            foreach (var g in all)
                foreach (var c in g.components.ToArray())
                    if (c is MonoBehaviour mb) _behaviours.Add(mb);
            if (go.activeInHierarchy) HierarchyActiveChanged(go, true);
        }

        internal static Object Clone(Object original, Transform parent, bool worldPositionStays)
        {
            if (original is GameObject go) return CloneObject(go, parent, worldPositionStays);
            if (original is Component comp)
            {
                var cgo = CloneObject(comp.gameObject, parent, worldPositionStays);
                return cgo.components[comp.gameObject.components.IndexOf(comp)];
            }
            // Any other asset is copied member by member, so arrays, lists and class objects it
            // holds are shared with the original, where Unity's Instantiate copies its serialized
            // data.
            var copy = (Object)typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(original, null);
            copy.name = original.name + "(Clone)";
            return copy;
        }

        private static GameObject CloneObject(GameObject src, Transform parent, bool worldPositionStays)
        {
            var map = new Dictionary<object, object>();
            var copy = CopyTree(src, map);
            copy.name = src.name + "(Clone)";
            foreach (var pair in map.ToArray())
                if (pair.Key is Component sc && !(sc is Transform))
                    foreach (var f in SerializedFields(sc.GetType()))
                        f.SetValue(pair.Value, Remap(f.GetValue(sc), map));
            if (parent != null) copy.transform.SetParent(parent, worldPositionStays);
            Activate(copy);
            return copy;
        }

        private static GameObject CopyTree(GameObject src, Dictionary<object, object> map)
        {
            var go = new GameObject(src.name, false);
            go.SetActive(src.activeSelf);
            map[src] = go;
            var st = src.transform;
            var rt = (RectTransform)go.transform;
            map[st] = rt;
            rt.localPosition = st.localPosition; rt.localRotation = st.localRotation; rt.localScale = st.localScale;
            if (st is RectTransform srt) rt.sizeDelta = srt.sizeDelta;
            foreach (var c in src.components)
            {
                if (c is Transform || c.destroyed) continue;
                var nc = (Component)Activator.CreateInstance(c.GetType(), true);
                nc.gameObject = go;
                if (c is Behaviour b) ((Behaviour)nc).enabled = b.enabled;
                go.components.Add(nc);
                map[c] = nc;
            }
            foreach (var child in st.children)
                CopyTree(child.gameObject, map).transform.SetParent(rt, false);
            return go;
        }

        private static object Remap(object v, Dictionary<object, object> map)
        {
            if (v == null) return null;
            if (map.TryGetValue(v, out var m)) return m;
            if (v is Array arr)
            {
                var na = Array.CreateInstance(arr.GetType().GetElementType(), arr.Length);
                for (int i = 0; i < arr.Length; i++) na.SetValue(Remap(arr.GetValue(i), map), i);
                return na;
            }
            if (v is IList list && v.GetType().IsGenericType)
            {
                var nl = (IList)Activator.CreateInstance(v.GetType());
                foreach (var x in list) nl.Add(Remap(x, map));
                return nl;
            }
            var t = v.GetType();
            if (t.IsClass && !(v is Object) && !(v is string) && t.IsDefined(typeof(SerializableAttribute), false))
            {
                var copy = Activator.CreateInstance(t, true);
                foreach (var f in SerializedFields(t)) f.SetValue(copy, Remap(f.GetValue(v), map));
                return copy;
            }
            return v;
        }
    }
}
