// Stand-in for Unity's engine parts (plain, no rendering or sound): Camera, Animator, AudioSource, ParticleSystem,
// renderers, assets, Screen, Application, Debug and LayerMask keep their state; only the members the game's scripts call.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0,
        OSXPlayer = 1,
        WindowsPlayer = 2,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13,
        LinuxEditor = 16,
        WebGLPlayer = 17
    }

    public enum LogType
    {
        Error = 0,
        Assert = 1,
        Warning = 2,
        Log = 3,
        Exception = 4
    }

    // An orthographic camera looking along +z, centred on its transform's position.
    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;
        public bool orthographic = true;
        public Color backgroundColor = Color.black;
        public int cullingMask = -1;
        public float depth;

        public static Camera main
        {
            get
            {
                foreach (Camera camera in FindObjectsOfType<Camera>())
                {
                    if (camera.enabled && camera.gameObject.activeInHierarchy && camera.CompareTag("MainCamera"))
                    {
                        return camera;
                    }
                }
                return null;
            }
        }

        public int pixelWidth { get { return Screen.width; } }
        public int pixelHeight { get { return Screen.height; } }
        public float aspect { get { return Screen.width / (float)Screen.height; } }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            // Unlike Unity, these conversions always use orthographic math, even when orthographic
            // is false, and ignore the camera's rotation.
            Vector3 c = transform.position;
            return new Vector3(
                (position.x - c.x) / (2f * orthographicSize * aspect) + 0.5f,
                (position.y - c.y) / (2f * orthographicSize) + 0.5f,
                position.z - c.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            Vector3 c = transform.position;
            return new Vector3(
                c.x + (position.x - 0.5f) * 2f * orthographicSize * aspect,
                c.y + (position.y - 0.5f) * 2f * orthographicSize,
                c.z + position.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = WorldToViewportPoint(position);
            return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            return ViewportToWorldPoint(new Vector3(position.x / Screen.width, position.y / Screen.height, position.z));
        }

        public Vector3 ScreenToViewportPoint(Vector3 position)
        {
            return new Vector3(position.x / Screen.width, position.y / Screen.height, position.z);
        }
    }

    public struct AnimatorStateInfo
    {
        internal int nameHash;
        internal float m_Length;
        internal float m_NormalizedTime;

        public bool IsName(string name) { return Animator.StringToHash(name) == nameHash; }
        public int shortNameHash { get { return nameHash; } }
        // A state with no motion lasts one second in Unity.
        public float length { get { return m_Length; } }
        public float normalizedTime { get { return m_NormalizedTime; } }
    }

    // Keeps its parameters and the state last played; nothing is animated.
    public class Animator : Behaviour
    {
        private readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        private string state = "";
        private float stateNormalizedTime;

        public float speed = 1f;
        public RuntimeAnimatorController runtimeAnimatorController;
        public bool applyRootMotion;

        public bool isInitialized
        {
            get { return runtimeAnimatorController != null && enabled && gameObject.activeInHierarchy; }
        }

        public static int StringToHash(string name)
        {
            // This is not Unity's hash function, so the same name gives a different number than in
            // Unity. Only hashes made by this method match each other.
            int hash = 17;
            foreach (char c in name ?? "")
            {
                hash = hash * 31 + c;
            }
            return hash;
        }

        private T Get<T>(string name)
        {
            object value;
            // A missing parameter, or one stored with another type, silently gives the default
            // here, where Unity logs a warning for an unknown name.
            return parameters.TryGetValue(name, out value) && value is T ? (T)value : default(T);
        }

        /// <summary>
        /// A trigger stays set until ResetTrigger, since nothing here consumes it the way a Unity
        /// transition does.
        /// </summary>
        public void SetTrigger(string name) { parameters[name] = true; }
        public void ResetTrigger(string name) { parameters[name] = false; }
        public void SetBool(string name, bool value) { parameters[name] = value; }
        public bool GetBool(string name) { return Get<bool>(name); }
        public void SetFloat(string name, float value) { parameters[name] = value; }
        public float GetFloat(string name) { return Get<float>(name); }
        public void SetInteger(string name, int value) { parameters[name] = value; }
        public int GetInteger(string name) { return Get<int>(name); }

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            // The new state shows at once in GetCurrentAnimatorStateInfo and its normalized time
            // never advances, where Unity changes the state at the animator's next update.
            state = stateName;
            stateNormalizedTime = float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo { nameHash = StringToHash(state), m_Length = 1f, m_NormalizedTime = stateNormalizedTime };
        }
    }

    public class AudioSource : Behaviour
    {
        private bool playing;

        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool loop;
        public bool mute;
        public bool playOnAwake = true;

        public bool isPlaying { get { return playing; } }

        /// <summary>
        /// isPlaying stays true until Stop or Pause, even for a clip that does not loop, where
        /// Unity reports false once the clip ends. PlayOneShot does nothing and leaves isPlaying
        /// unchanged, unlike Unity.
        /// </summary>
        public void Play() { playing = clip != null; }
        public void Stop() { playing = false; }
        public void Pause() { playing = false; }
        public void PlayOneShot(AudioClip clip, float volumeScale = 1f) { }
    }

    [Serializable]
    public class Gradient
    {
        public GradientColorKey[] colorKeys = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
        public GradientAlphaKey[] alphaKeys = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };

        public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys)
        {
            // The arrays are kept, not copied as Unity does, so later writes to the caller's
            // arrays change this gradient.
            this.colorKeys = colorKeys;
            this.alphaKeys = alphaKeys;
        }

        public Color Evaluate(float time)
        {
            Color c = Blend(colorKeys, k => k.time, k => k.color, time, Color.white);
            c.a = Blend(alphaKeys, k => k.time, k => new Color(0, 0, 0, k.alpha), time, Color.white).a;
            return c;
        }

        private static Color Blend<K>(K[] keys, Func<K, float> timeOf, Func<K, Color> colorOf, float time, Color none)
        {
            if (keys == null || keys.Length == 0)
            {
                return none;
            }
            if (time <= timeOf(keys[0]))
            {
                return colorOf(keys[0]);
            }
            for (int i = 1; i < keys.Length; i++)
            {
                if (time <= timeOf(keys[i]))
                {
                    float span = timeOf(keys[i]) - timeOf(keys[i - 1]);
                    float t = span > 0 ? (time - timeOf(keys[i - 1])) / span : 1f;
                    return Color.Lerp(colorOf(keys[i - 1]), colorOf(keys[i]), t);
                }
            }
            return colorOf(keys[keys.Length - 1]);
        }
    }

    [Serializable]
    public struct GradientColorKey
    {
        public Color color;
        public float time;

        public GradientColorKey(Color col, float time)
        {
            color = col;
            this.time = time;
        }
    }

    [Serializable]
    public struct GradientAlphaKey
    {
        public float alpha;
        public float time;

        public GradientAlphaKey(float alpha, float time)
        {
            this.alpha = alpha;
            this.time = time;
        }
    }

    public enum ParticleSystemGradientMode
    {
        Color,
        Gradient
    }

    public class ParticleSystem : Component
    {
        private bool playing;
        private float duration = 5f;
        private bool looping = true;
        private MinMaxGradient startColor = new MinMaxGradient(Color.white);
        private bool colorOverLifetimeEnabled;
        private MinMaxGradient colorOverLifetimeColor = new MinMaxGradient(new Gradient());

        public bool isPlaying { get { return playing; } }
        public bool isStopped { get { return !playing; } }
        public MainModule main { get { return new MainModule(this); } }
        public ColorOverLifetimeModule colorOverLifetime { get { return new ColorOverLifetimeModule(this); } }

        /// <summary>
        /// Playing never ends on its own here, even with loop off and the duration passed, and no
        /// particles are emitted. Clear does nothing because there are none.
        /// </summary>
        public void Play(bool withChildren = true) { Each(withChildren, p => p.playing = true); }
        public void Stop(bool withChildren = true) { Each(withChildren, p => p.playing = false); }
        public void Clear(bool withChildren = true) { }

        private void Each(bool withChildren, Action<ParticleSystem> action)
        {
            if (!withChildren)
            {
                action(this);
                return;
            }
            foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>(true))
            {
                action(p);
            }
        }

        // The modules are handles: setting through them writes to the particle system.
        public struct MainModule
        {
            private readonly ParticleSystem system;

            internal MainModule(ParticleSystem system)
            {
                this.system = system;
            }

            public float duration { get { return system.duration; } set { system.duration = value; } }
            public bool loop { get { return system.looping; } set { system.looping = value; } }
            public MinMaxGradient startColor { get { return system.startColor; } set { system.startColor = value; } }
        }

        public struct ColorOverLifetimeModule
        {
            private readonly ParticleSystem system;

            internal ColorOverLifetimeModule(ParticleSystem system)
            {
                this.system = system;
            }

            public bool enabled { get { return system.colorOverLifetimeEnabled; } set { system.colorOverLifetimeEnabled = value; } }
            public MinMaxGradient color { get { return system.colorOverLifetimeColor; } set { system.colorOverLifetimeColor = value; } }
        }

        [Serializable]
        public struct MinMaxGradient
        {
            public ParticleSystemGradientMode mode;
            public Color color;
            public Gradient gradient;

            public MinMaxGradient(Color color)
            {
                mode = ParticleSystemGradientMode.Color;
                this.color = color;
                gradient = null;
            }

            public MinMaxGradient(Gradient gradient)
            {
                mode = ParticleSystemGradientMode.Gradient;
                color = default(Color);
                this.gradient = gradient;
            }

            public static implicit operator MinMaxGradient(Color color) { return new MinMaxGradient(color); }
            public static implicit operator MinMaxGradient(Gradient gradient) { return new MinMaxGradient(gradient); }
        }
    }

    public class Renderer : Component
    {
        private Material material_;

        public bool enabled = true;
        public int sortingOrder;
        public string sortingLayerName = "Default";
        public Material sharedMaterial;

        public Material material
        {
            get
            {
                if (material_ == null && sharedMaterial != null)
                {
                    material_ = new Material(sharedMaterial);
                }
                return material_;
            }
            set
            {
                material_ = value;
                sharedMaterial = value;
            }
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
        public bool flipX;
        public bool flipY;
    }

    public class Shader : Object
    {
        private static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();

        public static Shader Find(string name)
        {
            Shader shader;
            // Any name gives a shader, made on the first request and reused after that, where
            // Unity returns null for a shader it cannot find.
            if (!shaders.TryGetValue(name, out shader) || shader == null)
            {
                shader = new Shader { name = name };
                shaders[name] = shader;
            }
            return shader;
        }
    }

    public class Material : Object
    {
        private readonly Dictionary<string, object> properties = new Dictionary<string, object>();

        public Shader shader;

        public Material(Shader shader)
        {
            this.shader = shader;
            name = shader != null ? shader.name : "";
        }

        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            properties = new Dictionary<string, object>(source.properties);
        }

        public Material()
        {
        }

        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }

        public void SetColor(string name, Color value) { properties[name] = value; }
        public Color GetColor(string name) { object v; return properties.TryGetValue(name, out v) ? (Color)v : Color.white; }
        public void SetFloat(string name, float value) { properties[name] = value; }
        public float GetFloat(string name) { object v; return properties.TryGetValue(name, out v) ? (float)v : 0f; }
        /// <summary>
        /// Only properties set on this material count, where Unity asks the shader. A property the
        /// shader declares reads false here until it is set.
        /// </summary>
        public bool HasProperty(string name) { return properties.ContainsKey(name); }
    }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        public Texture2D() : this(0, 0)
        {
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; } = 100f;

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
        {
            // Unity keeps the pivot in pixels, given as a fraction of the rect.
            return new Sprite
            {
                texture = texture,
                rect = rect,
                pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height),
                pixelsPerUnit = pixelsPerUnit
            };
        }
    }

    public class AudioClip : Object
    {
        public float length { get; set; }
        public int frequency { get; set; } = 44100;
        public int channels { get; set; } = 1;
        public int samples { get { return (int)(length * frequency); } }
    }

    public class Font : Object
    {
    }

    public class RuntimeAnimatorController : Object
    {
    }

    public static class Screen
    {
        public static int width { get; private set; } = 720;
        public static int height { get; private set; } = 1280;
        public static bool fullScreen { get; set; } = true;

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            // The new size holds at once, where Unity applies it at the end of the frame.
            Screen.width = width;
            Screen.height = height;
            fullScreen = fullscreen;
        }
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        // Every Debug message, as in Unity, so a host or a test can watch the log.
        public static event LogCallback logMessageReceived;

        public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxPlayer;
        public static string identifier { get; set; } = "com.Company.ProductName";
        public static bool runInBackground { get; set; }
        public static int targetFrameRate { get; set; } = -1;
        public static bool isMobilePlatform { get { return platform == RuntimePlatform.Android || platform == RuntimePlatform.IPhonePlayer; } }
        public static bool isEditor { get { return platform == RuntimePlatform.WindowsEditor || platform == RuntimePlatform.OSXEditor || platform == RuntimePlatform.LinuxEditor; } }

        internal static void Log(string condition, string stackTrace, LogType type)
        {
            if (logMessageReceived != null)
            {
                logMessageReceived(condition, stackTrace, type);
            }
        }
    }

    public static class Debug
    {
        private static void Write(LogType type, object message, string stackTrace = "")
        {
            string text = message != null ? message.ToString() : "Null";
            if (type == LogType.Log)
            {
                Console.WriteLine(text);
            }
            else
            {
                Console.Error.WriteLine(type + ": " + text);
            }
            // Only exceptions pass a stack trace to logMessageReceived; the other kinds pass an
            // empty string, where Unity passes the trace.
            Application.Log(text, stackTrace, type);
        }

        public static void Log(object message) { Write(LogType.Log, message); }
        public static void Log(object message, Object context) { Write(LogType.Log, message); }
        public static void LogFormat(string format, params object[] args) { Write(LogType.Log, string.Format(format, args)); }
        public static void LogWarning(object message) { Write(LogType.Warning, message); }
        public static void LogWarning(object message, Object context) { Write(LogType.Warning, message); }
        public static void LogWarningFormat(string format, params object[] args) { Write(LogType.Warning, string.Format(format, args)); }
        public static void LogError(object message) { Write(LogType.Error, message); }
        public static void LogError(object message, Object context) { Write(LogType.Error, message); }
        public static void LogErrorFormat(string format, params object[] args) { Write(LogType.Error, string.Format(format, args)); }
        public static void LogException(Exception exception) { Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.StackTrace); }
        public static void LogException(Exception exception, Object context) { LogException(exception); }
        /// <summary>
        /// The draw calls do nothing here; in Unity they draw in the Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 0f) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration = 0f) { }
    }

    public struct LayerMask
    {
        // Unity's built-in layers; the project's own layers get the next free user layer when first named.
        private static readonly List<string> layers = new List<string>
        {
            "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", ""
        };

        private int mask;

        public int value { get { return mask; } set { mask = value; } }

        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName))
            {
                return -1;
            }
            // A name Unity has not defined gives -1 there. This stub instead gives it the next
            // free slot from 8 up and keeps it, so the name keeps that number. It returns -1 only
            // once all 32 layers are used.
            int layer = layers.IndexOf(layerName);
            if (layer < 0 && layers.Count < 32)
            {
                layers.Add(layerName);
                layer = layers.Count - 1;
            }
            return layer;
        }

        public static string LayerToName(int layer)
        {
            return layer >= 0 && layer < layers.Count ? layers[layer] : "";
        }

        public static int GetMask(params string[] layerNames)
        {
            int result = 0;
            foreach (string layerName in layerNames)
            {
                int layer = NameToLayer(layerName);
                if (layer >= 0)
                {
                    result |= 1 << layer;
                }
            }
            return result;
        }

        public static implicit operator int(LayerMask mask) { return mask.mask; }
        public static implicit operator LayerMask(int intVal) { return new LayerMask { mask = intVal }; }
    }
}
