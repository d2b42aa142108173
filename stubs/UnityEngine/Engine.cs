// Stand-in for the rest of the Unity engine API the game calls: game time, input, logging, yield
// instructions, Resources (reading the Resources folder beside the program), and the art components, which
// keep their state and draw nothing.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static int frameCount { get; private set; }

        internal static void Advance(float dt) { frameCount++; deltaTime = dt; time += dt; }
        internal static void Reset() { time = 0; deltaTime = 0; frameCount = 0; }
    }

    public enum KeyCode { None = 0, F = 102 }

    /// <summary>Answers what the host has set: the pointer and its button, and keys. A press or release counts in the next frame.</summary>
    public static class Input
    {
        private static bool _button;
        private static int _downFrame = -1, _upFrame = -1;

        public static Vector3 mousePosition { get; private set; }
        /// <summary>
        /// Only button 0 is tracked, so any other button always reads as up, where Unity also
        /// reports the right and middle buttons.
        /// </summary>
        public static bool GetMouseButton(int button) { return button == 0 && _button; }
        public static bool GetMouseButtonDown(int button) { return button == 0 && _downFrame == Time.frameCount; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && _upFrame == Time.frameCount; }
        /// <summary>No keyboard is here: no key goes down.</summary>
        public static bool GetKeyDown(KeyCode key) { return false; }

        /// <summary>Host side: the pointer goes down at a screen position.</summary>
        public static void Press(Vector3 screenPos) { mousePosition = screenPos; _button = true; _downFrame = Time.frameCount + 1; }

        /// <summary>Host side: the pointer moves.</summary>
        public static void Move(Vector3 screenPos) { mousePosition = screenPos; }

        /// <summary>Host side: the pointer is released.</summary>
        public static void Release() { _button = false; _upFrame = Time.frameCount + 1; }

        internal static void Reset() { _button = false; _downFrame = _upFrame = -1; mousePosition = Vector3.zero; }
    }

    /// <summary>Writes to standard error, so that standard output is the start's own.</summary>
    public static class Debug
    {
        public static bool Silent;
        private static void Write(string kind, object message) { if (!Silent) Console.Error.WriteLine(kind + message); }
        public static void Log(object message) { Write("", message); }
        public static void LogError(object message) { Write("Error: ", message); }
        public static void LogException(Exception e) { Write("Exception: ", e); }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public abstract class CustomYieldInstruction : System.Collections.IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public void Reset() { }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        private readonly Func<bool> _predicate;
        public WaitUntil(Func<bool> predicate) { _predicate = predicate; }
        public override bool keepWaiting { get { return !_predicate(); } }
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        private readonly Func<bool> _predicate;
        public WaitWhile(Func<bool> predicate) { _predicate = predicate; }
        public override bool keepWaiting { get { return _predicate(); } }
    }

    public class TextAsset : Object
    {
        private readonly byte[] _bytes;
        public TextAsset() : this(new byte[0]) { }
        internal TextAsset(byte[] bytes) { _bytes = bytes; }
        public string text { get { return Encoding.UTF8.GetString(_bytes); } }
        public byte[] bytes { get { return _bytes; } }
    }

    /// <summary>
    /// Reads the Resources folder (Host.ResourcesPath): a text file gives a TextAsset, a .prefab view file a
    /// prefab object; any other asset with no file is a blank placeholder named after its path.
    /// </summary>
    public static class Resources
    {
        private static readonly Dictionary<string, Object> _cache = new Dictionary<string, Object>();

        static Resources() { Host.ResetHandlers += () => _cache.Clear(); }

        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

        public static Object Load(string path, Type type)
        {
            string key = path + "|" + type.FullName;
            if (_cache.TryGetValue(key, out var cached) && cached) return cached;
            var res = LoadFile(path, type);
            if (res != null) _cache[key] = res;
            return res;
        }

        private static string FindFile(string path)
        {
            string full = Path.Combine(Host.ResourcesPath, path);
            string dir = Path.GetDirectoryName(full);
            if (!Directory.Exists(dir)) return null;
            string file = Path.GetFileName(full);
            return Directory.GetFiles(dir).Where(f => Path.GetFileNameWithoutExtension(f) == file || Path.GetFileName(f) == file)
                .OrderBy(f => f).FirstOrDefault();
        }

        private static Object LoadFile(string path, Type type)
        {
            string file = FindFile(path);
            string name = Path.GetFileNameWithoutExtension(path);
            if (file != null && file.EndsWith(".prefab"))
            {
                var go = Host.FromView(name, File.ReadAllLines(file));
                if (type == typeof(GameObject) || type == typeof(Object)) return go;
                return typeof(Component).IsAssignableFrom(type) ? go.GetComponent(type) : null;
            }
            if (file != null && (type == typeof(TextAsset) || type == typeof(Object)))
                return new TextAsset(File.ReadAllBytes(file)) { name = name };
            if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type) || type == typeof(TextAsset) || type.IsAbstract)
                return null;
            var asset = typeof(ScriptableObject).IsAssignableFrom(type) ? ScriptableObject.CreateInstance(type) : (Object)Activator.CreateInstance(type, true);
            asset.name = name;
            return asset;
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            string dir = Path.Combine(Host.ResourcesPath, path);
            if (!Directory.Exists(dir)) return new T[0];
            // Each file yields an entry, not just files of type T: for an asset type other than
            // TextAsset, a file that is not a view file makes Load return a new blank asset, so
            // LoadAll<Sprite> over text files gives blank sprites, where Unity returns only assets
            // of the type asked for.
            return Directory.GetFiles(dir).OrderBy(f => f)
                .Select(f => Load<T>(Path.Combine(path, Path.GetFileNameWithoutExtension(f)))).Where(a => a != null).ToArray();
        }
    }

    /// <summary>The platform's leaderboards: no service here, so each score reported is recorded and accepted.</summary>
    public static class Social
    {
        public static readonly List<KeyValuePair<string, long>> Reported = new List<KeyValuePair<string, long>>();

        static Social() { Host.ResetHandlers += () => Reported.Clear(); }

        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            Reported.Add(new KeyValuePair<string, long>(board, score));
            callback?.Invoke(true);
        }
    }

    public static class Screen
    {
        /// <summary>
        /// The screen is a fixed 1080 by 1920 held in assignable fields, where Unity's width and
        /// height are read-only and come from the display.
        /// </summary>
        public static int width = 1080;
        public static int height = 1920;
        public static int sleepTimeout = SleepTimeout.SystemSetting;
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    // ---- art: state only, nothing is drawn ----

    public class Sprite : Object
    {
        /// <summary>
        /// Every sprite has these same unit bounds and 100-pixel rect, where Unity takes them from
        /// the sprite's texture area.
        /// </summary>
        public Bounds bounds = new Bounds(Vector3.zero, Vector3.one);
        public Rect rect = new Rect(0, 0, 100, 100);
    }

    public class Material : Object
    {
        /// <summary>
        /// Both setters ignore their arguments, so nothing set on a material is kept, unlike Unity.
        /// </summary>
        public void SetFloat(string name, float value) { }
        public void SetTextureOffset(string name, Vector2 value) { }
    }

    public class Renderer : Component
    {
        private Material _material;
        public bool enabled = true;
        public int sortingOrder;
        /// <summary>
        /// The first read makes a new blank material named after the object, where Unity's
        /// renderer.material gives a copy of the shared material.
        /// </summary>
        public Material material { get { return _material ?? (_material = new Material { name = name }); } set { _material = value; } }
        /// <summary>
        /// The bounds are the transform's position and world scale, where Unity measures the drawn
        /// mesh or sprite.
        /// </summary>
        public Bounds bounds { get { return new Bounds(transform.position, transform.lossyScale); } }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class MeshRenderer : Renderer { }

    public class AnimationClip : Object
    {
        /// <summary>A blank clip lasts a quarter of a second.</summary>
        public float length = 0.25f;
    }

    public class AnimationState
    {
        public AnimationClip clip;
        public string name;
        public float length { get { return clip.length; } }
    }

    /// <summary>A clip plays for its length; a name with no clip plays a blank one.</summary>
    public class Animation : Behaviour, IEnumerable
    {
        private readonly Dictionary<string, AnimationState> _states = new Dictionary<string, AnimationState>();
        private readonly Dictionary<string, float> _playing = new Dictionary<string, float>();
        public AnimationClip clip;

        /// <summary>
        /// An unknown name creates a state with a blank clip, which then shows up in GetClip and in
        /// the enumeration, where Unity's indexer gives null for a name it has no clip for.
        /// </summary>
        public AnimationState this[string name] { get { return State(name); } }

        private AnimationState State(string name)
        {
            if (!_states.TryGetValue(name, out var s))
                _states[name] = s = new AnimationState { name = name, clip = new AnimationClip { name = name } };
            return s;
        }

        public void AddClip(AnimationClip c, string newName) { _states[newName] = new AnimationState { name = newName, clip = c }; }
        public AnimationClip GetClip(string name) { return _states.TryGetValue(name, out var s) ? s.clip : null; }

        /// <summary>
        /// With no clip set, this plays a blank state named Default and returns true, where Unity
        /// plays nothing and returns false.
        /// </summary>
        public bool Play() { return Play(clip != null ? clip.name : "Default"); }

        public bool Play(string name)
        {
            _playing.Clear();
            _playing[name] = Time.time + State(name).length;
            return true;
        }

        /// <summary>Plays the clip once the ones playing now have ended.</summary>
        public void PlayQueued(string name)
        {
            float start = _playing.Values.Where(end => end > Time.time).DefaultIfEmpty(Time.time).Max();
            _playing[name] = start + State(name).length;
        }

        public void Stop() { _playing.Clear(); }
        public void Stop(string name) { _playing.Remove(name); }
        public bool IsPlaying(string name) { return _playing.TryGetValue(name, out float end) && Time.time < end; }
        public bool isPlaying { get { return _playing.Values.Any(end => Time.time < end); } }

        /// <summary>The states of its clips, as Unity enumerates them.</summary>
        public IEnumerator GetEnumerator() { return _states.Values.ToList().GetEnumerator(); }
    }

    public struct AnimatorStateInfo
    {
        public float length;
    }

    public class Animator : Behaviour
    {
        /// <summary>
        /// The value is ignored here; nothing holds animator parameters.
        /// </summary>
        public void SetInteger(string name, int value) { }

        /// <summary>
        /// Every layer and state reports a fixed 0.25 s length, where Unity reports the current
        /// state's own.
        /// </summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer)
        {
            return new AnimatorStateInfo { length = 0.25f };
        }
    }

    /// <summary>A curve as the editor leaves it blank: the straight line from 0 to 1.</summary>
    [Serializable]
    public class AnimationCurve
    {
        public float Evaluate(float t) { return Mathf.Clamp01(t); }
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
        public void Clear() { }
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
    }

    /// <summary>A fixed orthographic camera: world units map to screen pixels around the camera's position.</summary>
    public class Camera : Behaviour
    {
        public float orthographicSize = 8f;

        private float PixelsPerUnit { get { return Screen.height / (2f * orthographicSize); } }

        /// <summary>
        /// Only the camera's position is used, and its rotation is ignored, where Unity projects
        /// through the camera's full transform.
        /// </summary>
        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            var d = p - transform.position;
            return new Vector3(Screen.width / 2f + d.x * PixelsPerUnit, Screen.height / 2f + d.y * PixelsPerUnit, d.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            var c = transform.position;
            return new Vector3(c.x + (p.x - Screen.width / 2f) / PixelsPerUnit, c.y + (p.y - Screen.height / 2f) / PixelsPerUnit, c.z + p.z);
        }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
}

namespace UnityEngine.Assertions
{
    /// <summary>The game names this namespace and calls nothing of it.</summary>
    public static class Assert
    {
    }
}
