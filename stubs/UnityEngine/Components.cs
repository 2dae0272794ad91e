// Stand-in for the Unity engine (not Unity's code): rendering, physics, audio and animation
// components and assets as plain holders of the values the scripts set and read. Nothing is drawn,
// simulated or played; collisions and triggers reach scripts from the host through SendMessage.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace UnityEngine
{
    public enum PrimitiveType { Sphere, Capsule, Cylinder, Cube, Plane, Quad }

    public class Mesh : Object
    {
        Vector3[] m_vertices = new Vector3[0], m_normals = new Vector3[0];
        Vector2[] m_uv = new Vector2[0];
        Color[] m_colors = new Color[0];
        int[] m_triangles = new int[0];
        public Vector3[] vertices { get => (Vector3[])m_vertices.Clone(); set => m_vertices = (Vector3[])value.Clone(); }
        public Vector3[] normals { get => (Vector3[])m_normals.Clone(); set => m_normals = (Vector3[])value.Clone(); }
        public Vector2[] uv { get => (Vector2[])m_uv.Clone(); set => m_uv = (Vector2[])value.Clone(); }
        public Color[] colors { get => (Color[])m_colors.Clone(); set => m_colors = (Color[])value.Clone(); }
        public int[] triangles { get => (int[])m_triangles.Clone(); set => m_triangles = (int[])value.Clone(); }
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;
        public Mesh mesh { get => sharedMesh; set => sharedMesh = value; }
    }

    public class Shader : Object
    {
        /// <summary>
        /// Returns a new Shader even for an unknown name; Unity's Shader.Find gives null then.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Texture : Object { }

    public class Texture2D : Texture
    {
        readonly Color[] pixels;
        public int width { get; }
        public int height { get; }

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
            pixels = new Color[width * height];
        }

        public void SetPixel(int x, int y, Color color)
        {
            // Coordinates outside the texture are dropped; Unity clamps or repeats them by the
            // wrap mode.
            if (x >= 0 && y >= 0 && x < width && y < height) pixels[y * width + x] = color;
        }

        public void Apply() { }

        /// <summary>An 8-bit RGBA PNG, top row first as the format wants.</summary>
        public byte[] EncodeToPNG()
        {
            var raw = new MemoryStream();
            for (int y = height - 1; y >= 0; y--)
            {
                raw.WriteByte(0);
                for (int x = 0; x < width; x++)
                {
                    var c = pixels[y * width + x];
                    foreach (var v in new[] { c.r, c.g, c.b, c.a }) raw.WriteByte((byte)Mathf.RoundToInt(Mathf.Clamp01(v) * 255f));
                }
            }
            var packed = new MemoryStream();
            using (var z = new ZLibStream(packed, CompressionLevel.Optimal, true)) raw.WriteTo(z);
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            var header = new byte[13];
            BigEndian(header, 0, width);
            BigEndian(header, 4, height);
            header[8] = 8;
            header[9] = 6;
            Chunk(png, "IHDR", header);
            Chunk(png, "IDAT", packed.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static void BigEndian(byte[] b, int at, int v)
        {
            b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v;
        }

        static void Chunk(Stream s, string type, byte[] data)
        {
            var len = new byte[4];
            BigEndian(len, 0, data.Length);
            s.Write(len);
            var body = System.Text.Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
            s.Write(body);
            uint crc = 0xFFFFFFFF;
            foreach (var b in body)
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
            }
            var c = new byte[4];
            BigEndian(c, 0, (int)~crc);
            s.Write(c);
        }
    }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth) { }
    }

    public class Material : Object
    {
        public Color color = Color.white;
        public Texture mainTexture;
        public Vector2 mainTextureScale = Vector2.one;
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        /// <summary>
        /// The shader is not kept here; a Unity material keeps the shader it was made with.
        /// </summary>
        public Material(Shader shader) { }
        public Material(Material source) { color = source.color; mainTexture = source.mainTexture; mainTextureScale = source.mainTextureScale; floats = new Dictionary<string, float>(source.floats); }
        public void SetFloat(string name, float value) => floats[name] = value;
        public float GetFloat(string name) => floats.TryGetValue(name, out var v) ? v : 0f;
    }

    public class Renderer : Component
    {
        [SerializeField] Material m_shared = new Material((Shader)null);
        [NonSerialized] bool instanced;
        public bool enabled = true;

        public Material sharedMaterial { get => m_shared; set { m_shared = value; instanced = false; } }

        /// <summary>The first read makes the renderer's own copy, as the engine does.</summary>
        public Material material
        {
            get
            {
                if (!instanced) { m_shared = new Material(m_shared) { name = m_shared.name + " (Instance)" }; instanced = true; }
                return m_shared;
            }
            set { m_shared = value; instanced = true; }
        }
    }

    public class MeshRenderer : Renderer { }

    public class LineRenderer : Renderer
    {
        public Vector3[] positions = new Vector3[0];
        public bool useWorldSpace = true;
        public int positionCount { get => positions.Length; set => Array.Resize(ref positions, value); }
        public void SetPosition(int index, Vector3 position) => positions[index] = position;
        public void SetVertexCount(int count) => positionCount = count;
        public void SetWidth(float start, float end) { }
    }

    public static class RenderSettings
    {
        public static Material skybox = new Material((Shader)null) { name = "Skybox" };
    }

    public static class Graphics
    {
        public static void Blit(Texture source, RenderTexture dest) { }
        public static void Blit(Texture source, RenderTexture dest, Material mat) { }
    }

    public static class Gizmos
    {
        public static Color color;
        public static void DrawSphere(Vector3 center, float radius) { }
    }

    public class Camera : Behaviour
    {
        public RenderTexture targetTexture;
        public int cullingMask = -1;
        public Shader replacementShader;

        public static Camera main => Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.tag == "MainCamera");
        public void Render() { }
        public void SetReplacementShader(Shader shader, string replacementTag) => replacementShader = shader;
    }

    public class RuntimeAnimatorController : Object { }
    public class AnimationClip : Object { }

    public class Animator : Behaviour
    {
        public RuntimeAnimatorController runtimeAnimatorController;
        public readonly Dictionary<int, object> parameters = new Dictionary<int, object>();
        /// <summary>
        /// Uses .NET's string hash, which changes between runs on .NET Core; Unity's ids stay
        /// fixed, so ids from here must not be saved.
        /// </summary>
        public static int StringToHash(string name) => name.GetHashCode();
        public void SetBool(string name, bool value) => parameters[StringToHash(name)] = value;
        public void SetInteger(int id, int value) => parameters[id] = value;
    }

    public class Animation : Behaviour
    {
        public string lastCrossFade;
        public void CrossFade(string animation, float fadeLength) => lastCrossFade = animation;
    }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public float volume = 1f, pitch = 1f, time;
        public bool isPlaying;
        public void Play() => isPlaying = true;

        /// <summary>
        /// The position is ignored and the object is never destroyed; Unity places it there and
        /// destroys it when the clip ends.
        /// </summary>
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position)
        {
            var source = new GameObject("One shot audio").AddComponent<AudioSource>();
            source.clip = clip;
            source.Play();
        }
    }

    public enum FFTWindow { Rectangular, Triangle, Hamming, Hanning, Blackman, BlackmanHarris }

    public static class AudioListener
    {
        /// <summary>
        /// Zeros of any length here; Unity returns live spectrum data and needs a power of two from
        /// 64 to 8192.
        /// </summary>
        public static float[] GetSpectrumData(int numSamples, int channel, FFTWindow window) => new float[numSamples];
    }

    public static class Microphone
    {
        internal static readonly HashSet<string> recording = new HashSet<string>();
        /// <summary>
        /// Only the device name is used and the clip has no samples, unlike Unity's
        /// lengthSec-second clip.
        /// </summary>
        public static AudioClip Start(string deviceName, bool loop, int lengthSec, int frequency)
        {
            recording.Add(deviceName);
            return new AudioClip { name = "Microphone" };
        }
        public static bool IsRecording(string deviceName) => recording.Contains(deviceName);
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public Vector3 position { get => transform.position; set => transform.position = value; }
        /// <summary>
        /// Moves the transform at once; Unity applies it in the next physics step.
        /// </summary>
        public void MovePosition(Vector3 p) => transform.position = p;
        public void MoveRotation(Quaternion r) => transform.rotation = r;
    }

    public class Rigidbody2D : Component
    {
        public float angularVelocity;
        /// <summary>
        /// Torque is added to angularVelocity with no inertia or time step, unlike Unity.
        /// </summary>
        public void AddTorque(float torque) => angularVelocity += torque;
    }

    public class Collider : Component
    {
        public bool enabled = true;
        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();
    }

    public class BoxCollider : Collider { }
    public class SphereCollider : Collider { }
    public class BoxCollider2D : Component { }

    public struct ContactPoint
    {
        public Vector3 normal;
    }

    /// <summary>What the host hands to OnCollisionEnter.</summary>
    public class Collision
    {
        public Collider collider;
        public ContactPoint[] contacts = new ContactPoint[0];
        public Vector3 impulse;
        public Component other => collider;
    }

    public class Font : Object { }

    public class TextAsset : Object
    {
        public string text { get; }
        public TextAsset(string text) { this.text = text; }
    }

    public class ScriptableObject : Object { }

    public class GUIStyle { }

    /// <summary>Reads a file:// address at once.</summary>
    public class WWW : IDisposable
    {
        public bool isDone { get; }
        public float progress => isDone ? 1f : 0f;
        public byte[] bytes { get; } = new byte[0];
        public string error { get; }

        /// <summary>
        /// Reads any address as a local path at once; Unity's WWW loads in the background and
        /// fetches web addresses too.
        /// </summary>
        public WWW(string url)
        {
            var path = Uri.UnescapeDataString(url.StartsWith("file://") ? url.Substring(7) : url);
            try { bytes = File.ReadAllBytes(path); }
            catch (IOException e) { error = e.Message; }
            isDone = true;
        }

        public void Dispose() { }
    }
}
