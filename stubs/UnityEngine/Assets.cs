// Stand-in for the UnityEngine engine's assets and asset components (Resources.Load, TextAsset, Font, Sprite, AudioClip, Shader, Material, AudioSource, SpriteRenderer, Camera) and attributes; not the engine itself. No art or sound ships: those are blank placeholders.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public partial class Resources
    {
        internal static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));
        public static Object Load(string path) => Load(path, typeof(Object));

        // A TextAsset is the text of the file at that path (any extension) under Resources/ beside the running assembly; missing file: null.
        public static Object Load(string path, Type type)
        {
            string key = type.FullName + ":" + path;
            if (cache.TryGetValue(key, out Object found)) return found;
            Object asset;
            string stem = Path.GetFileName(path);
            if (type == typeof(Object) || type == typeof(TextAsset))
            {
                string dir = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path) ?? "");
                string file = null;
                if (Directory.Exists(dir))
                    foreach (string f in Directory.GetFiles(dir))
                        if (Path.GetFileNameWithoutExtension(f) == stem) { file = f; break; }
                if (file == null) return null;
                asset = new TextAsset(File.ReadAllText(file));
            }
            else if (typeof(Component).IsAssignableFrom(type) || type == typeof(GameObject) || type.IsAbstract) return null;
            else asset = (Object)Object.CreateRaw(type);
            asset.name = stem;
            return cache[key] = asset;
        }
    }

    public partial class TextAsset : Object
    {
        public string text { get; }
        public TextAsset(string text) { this.text = text; }
        public override string ToString() => text;
    }

    public partial class Font : Object { }

    public partial class Sprite : Object
    {
        // Blank placeholder art: 100 x 100 unless the host sets another size.
        public Rect rect = new Rect(0, 0, 100, 100);
        public Rect textureRect => rect;
    }

    public partial class AudioClip : Object { }

    public partial class Shader : Object { }

    // Nothing renders here, so the shader values go nowhere.
    public partial class Material : Object
    {
        public Material(Shader shader) { }

        public Material(Material source)
        {
            if (source != null) name = source.name;
        }

        public void SetFloat(string property, float value) { }
        public void SetColor(string property, Color value) { }
    }

    // Plays nothing; keeps the state a caller can read.
    public partial class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public float volume = 1f;
        bool paused;
        public bool isPlaying { get; private set; }

        public void Play() { isPlaying = true; paused = false; }
        public void Stop() { isPlaying = false; paused = false; }
        public void Pause() { if (isPlaying) { isPlaying = false; paused = true; } }
        public void UnPause() { if (paused) { isPlaying = true; paused = false; } }
        public void PlayOneShot(AudioClip clip, float volumeScale = 1f) { }
    }

    public partial class SpriteRenderer : Behaviour
    {
        Material own;
        public Material sharedMaterial;

        // Reading material gives this renderer its own copy, as the engine does.
        public Material material
        {
            get => own ?? (own = sharedMaterial = new Material(sharedMaterial));
            set => own = sharedMaterial = value;
        }
    }

    public partial class Camera : Behaviour
    {
        static Camera screen;

        // The scene has no camera of its own: the main camera is the screen.
        public static Camera main => screen ?? (screen = new Camera());
        public int pixelWidth => Screen.width;
        public int pixelHeight => Screen.height;
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class TooltipAttribute : Attribute
    {
        public readonly string tooltip;
        public TooltipAttribute(string tooltip) { this.tooltip = tooltip; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RangeAttribute : Attribute
    {
        public readonly float min, max;
        public RangeAttribute(float min, float max) { this.min = min; this.max = max; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public readonly Type[] types;
        public RequireComponent(params Type[] types) { this.types = types; }
    }
}

namespace UnityEngine.Assertions
{
    // src/ only imports the namespace.
    public static partial class Assert
    {
    }
}

namespace UnityEngine.SceneManagement
{
    // Scenes are built by the host in code, so there is nothing to load.
    public static partial class SceneManager
    {
    }
}
