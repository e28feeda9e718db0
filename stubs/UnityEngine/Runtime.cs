// Stand-in for the Unity engine's runtime services and built-in components that the scripts use:
// Time, Input (set by the host for a frame), Screen, Application, PlayerPrefs (kept in a file in the
// data folder), Debug (to standard output), Resources (what the host registers, and text files in
// the Resources folder beside the program), WWW (a file path or an http URL), the orthographic
// Camera, sprites and renderers, particles, audio (a clip plays for its length and its name is
// printed, in place of the speakers), lights, bodies, colliders and GUI labels.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Holds the engine state that the scripts read: the clock, input, preferences, assets and
    /// components. Internal methods for the host advance the clock and feed queued presses in one
    /// frame at a time.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public class CreateAssetMenuAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Method)] public class RuntimeInitializeOnLoadMethodAttribute : Attribute { }

    public static class Time
    {
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        public static int frameCount { get; private set; }
        public static float timeScale = 1;

        internal static void Advance(float a_unscaled)
        {
            unscaledDeltaTime = a_unscaled;
            deltaTime = a_unscaled * timeScale;
            time += deltaTime;
            unscaledTime += a_unscaled;
            frameCount++;
        }
    }

    public enum TouchPhase
    {
        Began,
        Moved,
        Ended
    }

    public struct Touch
    {
        public TouchPhase phase { get; set; }
        public Vector2 position { get; set; }
    }

    /// <summary>
    /// A press is one frame with the button going down (a touch beginning), then one with it going
    /// up (the touch ending); a device reports a touch as a mouse press too.
    /// </summary>
    public static class Input
    {
        private static readonly Queue<KeyValuePair<Vector3, bool>> _presses = new Queue<KeyValuePair<Vector3, bool>>();
        private static bool _down;
        private static bool _up;
        private static bool _releaseNext;
        private static Touch[] _touches = new Touch[0];

        public static Vector3 mousePosition { get; private set; }
        internal static bool PressIsUI { get; private set; }

        /// <summary>
        /// Only button 0 is ever down or up here, whereas Unity also reports the right and middle
        /// mouse buttons.
        /// </summary>
        public static bool GetMouseButtonDown(int a_button) { return a_button == 0 && _down; }
        public static bool GetMouseButtonUp(int a_button) { return a_button == 0 && _up; }
        public static int touchCount { get { return _touches.Length; } }
        public static Touch[] touches { get { return (Touch[])_touches.Clone(); } }
        public static Touch GetTouch(int a_index) { return _touches[a_index]; }

        internal static void QueuePress(Vector3 a_screen, bool a_isUI)
        {
            _presses.Enqueue(new KeyValuePair<Vector3, bool>(a_screen, a_isUI));
        }

        internal static void BeginFrame()
        {
            if (_releaseNext)
            {
                _releaseNext = false;
                _up = true;
                _touches = new[] { new Touch { phase = TouchPhase.Ended, position = mousePosition } };
            }
            else if (_presses.Count > 0)
            {
                KeyValuePair<Vector3, bool> press = _presses.Dequeue();
                mousePosition = press.Key;
                PressIsUI = press.Value;
                _down = true;
                _releaseNext = true;
                _touches = new[] { new Touch { phase = TouchPhase.Began, position = mousePosition } };
            }
        }

        internal static void EndFrame()
        {
            _down = false;
            _up = false;
            if (!_releaseNext)
            {
                _touches = new Touch[0];
            }
        }

        internal static void Clear()
        {
            _presses.Clear();
            _releaseNext = false;
            EndFrame();
        }
    }

    public static class Screen
    {
        /// <summary>
        /// These are settable fields that default to a portrait 1080 by 1920 screen, whereas
        /// Unity's read-only Screen.width and Screen.height follow the real window.
        /// </summary>
        public static int width = 1080;
        public static int height = 1920;
    }

    public static class Application
    {
        public static string persistentDataPath { get; internal set; } = "data";
        public static string streamingAssetsPath { get; internal set; } = "StreamingAssets";
        public static int targetFrameRate = -1;
    }

    /// <summary>Kept in PlayerPrefs.txt in the data folder, written on every change.</summary>
    public static class PlayerPrefs
    {
        private static Dictionary<string, string> _values = new Dictionary<string, string>();

        private static string file
        {
            get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); }
        }

        internal static void Load()
        {
            _values = new Dictionary<string, string>();
            if (File.Exists(file))
            {
                foreach (string line in File.ReadAllLines(file))
                {
                    int tab = line.IndexOf('\t');
                    if (tab > 0)
                    {
                        _values[line.Substring(0, tab)] = line.Substring(tab + 1);
                    }
                }
            }
        }

        private static void set(string a_key, string a_value)
        {
            _values[a_key] = a_value;
            // Unity keeps changes in memory until PlayerPrefs.Save or quitting, but here each set
            // rewrites the whole file at once.
            File.WriteAllLines(file, _values.Select(kv => kv.Key + "\t" + kv.Value));
        }

        public static bool HasKey(string a_key) { return _values.ContainsKey(a_key); }
        public static void SetInt(string a_key, int a_value) { set(a_key, a_value.ToString(CultureInfo.InvariantCulture)); }
        /// <summary>
        /// Line breaks become spaces because each entry is one tab-separated line in the file,
        /// whereas Unity stores the string unchanged.
        /// </summary>
        public static void SetString(string a_key, string a_value) { set(a_key, a_value.Replace("\n", " ")); }

        public static int GetInt(string a_key, int a_default = 0)
        {
            // A value stored with SetString still parses here if it reads as a whole number,
            // whereas Unity returns the default for a key stored as another type.
            return _values.TryGetValue(a_key, out string v) && int.TryParse(v, NumberStyles.Integer, CultureInfo.InvariantCulture, out int i) ? i : a_default;
        }

        public static float GetFloat(string a_key, float a_default = 0)
        {
            return _values.TryGetValue(a_key, out string v) && float.TryParse(v, NumberStyles.Float, CultureInfo.InvariantCulture, out float f) ? f : a_default;
        }

        public static string GetString(string a_key, string a_default = "")
        {
            return _values.TryGetValue(a_key, out string v) ? v : a_default;
        }
    }

    public static class Debug
    {
        public static void Log(object a_message)
        {
            string text;
            if (a_message is Array array)
            {
                // An array prints as its elements in brackets, such as "[1, 2, 3]", whereas Unity
                // prints only its type name.
                text = "[" + string.Join(", ", array.Cast<object>()) + "]";
            }
            else
            {
                text = a_message == null ? "Null" : a_message.ToString();
            }
            Engine.Log.Add(text);
            Console.WriteLine(text);
        }
    }

    public class TextAsset : Object
    {
        public string text { get; internal set; }
    }

    public static class Resources
    {
        private static readonly Dictionary<string, Object> _registered = new Dictionary<string, Object>();

        /// <summary>Host side: what Resources.Load returns for a path, as the project's Resources folders would hold it.</summary>
        public static void Register(string a_path, Object a_asset)
        {
            _registered[a_path] = a_asset;
        }

        public static Object Load(string a_path)
        {
            if (_registered.TryGetValue(a_path, out Object asset))
            {
                return asset;
            }
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", a_path + ".txt");
            return File.Exists(file) ? new TextAsset { name = a_path, text = File.ReadAllText(file) } : null;
        }

        public static T Load<T>(string a_path) where T : Object
        {
            return Load(a_path) as T;
        }
    }

    /// <summary>Reads a file path or an http URL at once; isDone is then true.</summary>
    public class WWW : IDisposable
    {
        private static readonly System.Net.Http.HttpClient _client = new System.Net.Http.HttpClient();

        public byte[] bytes { get; private set; } = new byte[0];
        public string error { get; private set; }
        public bool isDone { get; private set; }

        /// <summary>
        /// The read finishes inside the constructor and blocks the caller, whereas Unity's WWW
        /// loads in the background and keeps isDone false until it ends.
        /// </summary>
        public WWW(string a_url)
        {
            try
            {
                if (a_url.StartsWith("http://") || a_url.StartsWith("https://"))
                {
                    bytes = _client.GetByteArrayAsync(a_url).GetAwaiter().GetResult();
                }
                else
                {
                    bytes = File.ReadAllBytes(a_url.StartsWith("file://") ? a_url.Substring(7) : a_url);
                }
            }
            catch (Exception e)
            {
                error = e.Message;
            }
            isDone = true;
        }

        public void Dispose()
        {
        }
    }

    public class Texture2D : Object
    {
        public int width;
        public int height;

        public Texture2D(int a_width, int a_height)
        {
            width = a_width;
            height = a_height;
        }
    }

    /// <summary>Its size in world units is its rect at 100 pixels a unit, around its pivot.</summary>
    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; }

        public static Sprite Create(Texture2D a_texture, Rect a_rect, Vector2 a_pivot, float a_pixelsPerUnit = 100)
        {
            return new Sprite { texture = a_texture, rect = a_rect, pivot = a_pivot, pixelsPerUnit = a_pixelsPerUnit, name = a_texture != null ? a_texture.name : "sprite" };
        }

        public Bounds bounds
        {
            get
            {
                Vector3 size = new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0);
                return new Bounds(new Vector3((0.5f - pivot.x) * size.x, (0.5f - pivot.y) * size.y, 0), size);
            }
        }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public int sortingOrder;

        public virtual Bounds bounds
        {
            get { return new Bounds(transform.position, Vector3.zero); }
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
        public bool flipX;
        private Vector2 _size;
        private bool _sizeSet;

        public Vector2 size
        {
            // A size that has been assigned sets the bounds in every case here, whereas Unity's
            // bounds ignore size in the simple draw mode.
            get { return _sizeSet || sprite == null ? _size : (Vector2)sprite.bounds.size; }
            set { _size = value; _sizeSet = true; }
        }

        public override Bounds bounds
        {
            get
            {
                Vector3 s = transform.localScale;
                Vector2 local = size;
                Vector3 offset = sprite == null ? Vector3.zero : sprite.bounds.center;
                // Flipping mirrors the sprite around its pivot.
                offset.x = flipX ? -offset.x : offset.x;
                // Rotation plays no part in these bounds, unlike Unity.
                return new Bounds(transform.position + new Vector3(offset.x * s.x, offset.y * s.y, 0), new Vector3(Math.Abs(local.x * s.x), Math.Abs(local.y * s.y), 0));
            }
        }
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5;

        public static Camera main
        {
            // Unity's Camera.main takes the first enabled camera tagged MainCamera, but this takes
            // the first enabled camera with any tag.
            get { return Engine.AllObjects(true).Select(go => go.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled); }
        }

        private float unitsPerPixel
        {
            get { return orthographicSize * 2 / Screen.height; }
        }

        public Vector3 ScreenToWorldPoint(Vector3 a_screen)
        {
            Vector3 p = transform.position;
            // Camera rotation plays no part in either conversion, unlike Unity.
            return new Vector3(p.x + (a_screen.x - Screen.width / 2f) * unitsPerPixel, p.y + (a_screen.y - Screen.height / 2f) * unitsPerPixel, p.z + a_screen.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 a_world)
        {
            Vector3 p = transform.position;
            return new Vector3((a_world.x - p.x) / unitsPerPixel + Screen.width / 2f, (a_world.y - p.y) / unitsPerPixel + Screen.height / 2f, a_world.z - p.z);
        }
    }

    public class Light : Behaviour
    {
        public float intensity = 1;
    }

    /// <summary>Physics is not simulated: a body holds its settings, and a force moves nothing.</summary>
    public class Rigidbody : Component
    {
        /// <summary>
        /// Bodies start kinematic here, whereas Unity's Rigidbody starts with isKinematic false.
        /// </summary>
        public bool isKinematic = true;

        public void AddForceAtPosition(Vector3 a_force, Vector3 a_position)
        {
        }
    }

    public class Collider2D : Behaviour
    {
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;

        public bool OverlapPoint(Vector2 a_point)
        {
            Vector3 s = transform.localScale;
            float r = radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y));
            Vector2 d = a_point - (Vector2)transform.position;
            return d.x * d.x + d.y * d.y <= r * r;
        }
    }

    /// <summary>Play emits its particles, which live for their lifetime; children play too.</summary>
    public class ParticleSystem : Component
    {
        public int emitCount = 10;
        public float lifetime = 1;
        private float _playedAt = float.NegativeInfinity;

        public int particleCount
        {
            get { return Time.time - _playedAt <= lifetime ? emitCount : 0; }
        }

        public void Play()
        {
            Play(true);
        }

        public void Play(bool a_withChildren)
        {
            _playedAt = Time.time;
            if (a_withChildren)
            {
                foreach (ParticleSystem child in GetComponentsInChildren<ParticleSystem>(true))
                {
                    child._playedAt = Time.time;
                }
            }
        }
    }

    public class AudioClip : Object
    {
        public float length { get; private set; }

        public static AudioClip Create(string a_name, int a_lengthSamples, int a_channels, int a_frequency, bool a_stream)
        {
            return new AudioClip { name = a_name, length = a_lengthSamples / (float)a_frequency };
        }
    }

    /// <summary>Plays its clip for the clip's length in real time, printing the clip's name when it starts.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1;
        public float pitch = 1;
        public bool mute;
        private float _startsAt;
        private bool _playing;

        public bool isPlaying
        {
            // The clip counts as playing for its full length whatever the pitch, whereas in Unity
            // pitch changes the playback speed.
            get { return _playing && clip != null && Time.unscaledTime < _startsAt + clip.length; }
        }

        public void Play()
        {
            PlayDelayed(0);
        }

        public void PlayDelayed(float a_delay)
        {
            _playing = true;
            _startsAt = Time.unscaledTime + a_delay;
            Debug.Log("Sound: " + (clip != null ? clip.name : "(no clip)") + (mute ? " (muted)" : string.Empty) + FormattableString.Invariant($" volume {volume:0.##}") + (pitch != 1 ? FormattableString.Invariant($" pitch {pitch:0.##}") : string.Empty));
        }

        public void Stop()
        {
            _playing = false;
        }
    }

    public enum TextAnchor
    {
        UpperLeft
    }

    public class GUIStyleState
    {
        public Color textColor;
    }

    public class GUIStyle
    {
        public TextAnchor alignment;
        public int fontSize;
        public GUIStyleState normal = new GUIStyleState();
    }

    public static class GUI
    {
        public static void Label(Rect a_position, string a_text, GUIStyle a_style)
        {
            // Only the text is recorded; the position and style are ignored and nothing is drawn,
            // unlike Unity.
            Engine.GuiLabels.Add(a_text);
        }
    }

    public class Canvas : Behaviour
    {
    }
}
