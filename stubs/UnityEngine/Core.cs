// Stand-in for the Unity engine's value types, maths, random numbers, log, animator, renderers,
// materials, shaders, audio sources and scenes (not the engine): only what the code calls.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Holds only the members the code calls: Random draws from System.Random, so a seed gives
    /// other numbers than in Unity, and Debug writes prefixed lines to standard output rather than
    /// the Unity log.
    /// </summary>
    [Serializable]
    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 zero => new Vector3(0f, 0f, 0f);
        public static Vector3 one => new Vector3(1f, 1f, 1f);
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public override string ToString() => $"({x:0.00}, {y:0.00}, {z:0.00})";
    }

    [Serializable]
    public struct Quaternion
    {
        public float x, y, z, w;
        public static Quaternion identity => new Quaternion { w = 1f };
    }

    [Serializable]
    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color white => new Color(1f, 1f, 1f, 1f);
    }

    public static class Mathf
    {
        public static int Max(int a, int b) => Math.Max(a, b);
        public static float Max(float a, float b) => Math.Max(a, b);
    }

    public static class Random
    {
        private static System.Random s_random = new System.Random();

        public static void InitState(int seed) => s_random = new System.Random(seed);

        /// <summary>The upper bound is excluded.</summary>
        public static int Range(int minInclusive, int maxExclusive) =>
            maxExclusive <= minInclusive ? minInclusive : s_random.Next(minInclusive, maxExclusive);
    }

    public static class Debug
    {
        public static void Log(object message) => Console.Out.WriteLine("[Info   :   Unity] " + message);
        public static void LogWarning(object message) => Console.Out.WriteLine("[Warning:   Unity] " + message);
        public static void LogError(object message) => Console.Out.WriteLine("[Error  :   Unity] " + message);
    }

    public class RuntimeAnimatorController : Object
    {
    }

    public class Sprite : Object
    {
    }

    public class Animator : Behaviour
    {
        private readonly Dictionary<string, float> m_floats = new Dictionary<string, float>();
        public RuntimeAnimatorController runtimeAnimatorController;

        public void SetFloat(string name, float value) => m_floats[name] = value;
        public float GetFloat(string name) => m_floats.TryGetValue(name, out float value) ? value : 0f;
    }

    public class Shader : Object
    {
        private static readonly List<Shader> s_loaded = new List<Shader>();

        /// <summary>
        /// Shaders made through this constructor, as the bundle loader makes them, are not added to
        /// the list, so Shader.Find never returns them, unlike a loaded shader in Unity.
        /// </summary>
        internal Shader()
        {
        }

        /// <summary>A shader that the game has loaded; only these are found by <see cref="Find"/>.</summary>
        public Shader(string name)
        {
            this.name = name;
            s_loaded.Add(this);
        }

        public static Shader Find(string name) => s_loaded.Find(s => s != null && s.name == name);
    }

    public class Material : Object
    {
        public Shader shader;

        public Material(Shader shader)
        {
            this.shader = shader;
        }
    }

    public class Renderer : Component
    {
        public Material[] sharedMaterials = new Material[0];

        public Material sharedMaterial
        {
            get => sharedMaterials.Length > 0 ? sharedMaterials[0] : null;
            set => sharedMaterials = new[] { value };
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SkinnedMeshRenderer : Renderer
    {
    }

    public class AudioSource : Behaviour
    {
        public Audio.AudioMixerGroup outputAudioMixerGroup;
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object
    {
    }
}

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode
    {
        Off,
        On
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        private static Scene s_active = new Scene { name = string.Empty };

        public static Scene GetActiveScene() => s_active;

        /// <summary>Makes the named scene the active one; its objects are built by the host.</summary>
        public static void LoadScene(string sceneName) => s_active = new Scene { name = sceneName };
    }
}
