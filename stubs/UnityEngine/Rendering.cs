// Stand-in for the Unity engine's renderers, meshes, particles, lights, fog, gizmos and audio (no Unity here):
// plain state, nothing is drawn or heard. Particle systems keep time (Time.time) so that isPlaying turns false
// when a one-shot play ends.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        [SerializeField] bool m_Enabled = true;
        [SerializeField] Material m_Material;
        bool instanced;
        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
        public Material sharedMaterial { get => m_Material; set { m_Material = value; instanced = false; } }
        // Like Unity: the first access copies the shared material, and this renderer keeps the copy.
        public Material material
        {
            get
            {
                if (!instanced)
                {
                    instanced = true;
                    m_Material = m_Material == null ? new Material { name = "Default-Material (Instance)" } : new Material(m_Material) { name = m_Material.name + " (Instance)" };
                }
                return m_Material;
            }
        }
    }

    public class MeshRenderer : Renderer { }

    public class SpriteRenderer : Renderer
    {
        [SerializeField] Sprite m_Sprite;
        [SerializeField] Color m_Color = Color.white;
        public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
        public Color color { get => m_Color; set => m_Color = value; }
    }

    public class Mesh : Object { }

    public class MeshFilter : Component
    {
        [SerializeField] Mesh m_Mesh;
        public Mesh sharedMesh { get => m_Mesh; set => m_Mesh = value; }

        // A primitive gets a MeshFilter with the type's one shared mesh, and a MeshRenderer (Collider: physics' part).
        static readonly Dictionary<PrimitiveType, Mesh> primitiveMeshes = new Dictionary<PrimitiveType, Mesh>();
#pragma warning disable CA2255 // a library's module initializer: hooks CreatePrimitive before any use
        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void HookPrimitives() => GameObject.PrimitiveFactory += (go, type) =>
        {
            if (!primitiveMeshes.TryGetValue(type, out var m)) primitiveMeshes[type] = m = new Mesh { name = type.ToString() };
            go.AddComponent<MeshFilter>().sharedMesh = m;
            go.AddComponent<MeshRenderer>();
        };
#pragma warning restore CA2255
    }

    public class ParticleSystem : Component
    {
        /// <summary>
        /// Only a constant here: Unity's MinMaxCurve, like its MinMaxGradient below with one color,
        /// also has curve and random-between modes, which this stub lacks, so any value set here is
        /// read as that one constant.
        /// </summary>
        public struct MinMaxCurve
        {
            public float constant;
            public MinMaxCurve(float constant) { this.constant = constant; }
            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
        }
        public struct MinMaxGradient
        {
            public Color color;
            public MinMaxGradient(Color color) { this.color = color; }
            public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient(color);
        }
        // A view of its system's settings: writes go to the system, as in Unity.
        public struct MainModule
        {
            readonly ParticleSystem ps;
            internal MainModule(ParticleSystem ps) { this.ps = ps; }
            public float duration { get => ps.m_Duration; set => ps.m_Duration = value; }
            public bool loop { get => ps.m_Loop; set => ps.m_Loop = value; }
            public bool playOnAwake { get => ps.m_PlayOnAwake; set => ps.m_PlayOnAwake = value; }
            public MinMaxCurve startLifetime { get => ps.m_StartLifetime; set => ps.m_StartLifetime = value; }
            public MinMaxGradient startColor { get => ps.m_StartColor; set => ps.m_StartColor = value; }
        }

        [SerializeField] float m_Duration = 5f;
        [SerializeField] bool m_Loop = true;
        [SerializeField] bool m_PlayOnAwake = true;
        [SerializeField] MinMaxCurve m_StartLifetime = 5f;
        [SerializeField] MinMaxGradient m_StartColor = Color.white;
        bool playing;
        float startTime;

        public MainModule main => new MainModule(this);
        // A one-shot system plays for its duration plus the last particles' lifetime.
        public bool isPlaying => playing && (m_Loop || Time.time - startTime < m_Duration + m_StartLifetime.constant);

        // This system and its children, as Unity's default.
        public void Play()
        {
            foreach (var ps in GetComponentsInChildren<ParticleSystem>(true))
            {
                if (!ps.isPlaying) ps.startTime = Time.time;
                ps.playing = true;
            }
        }
        public void Stop() { foreach (var ps in GetComponentsInChildren<ParticleSystem>(true)) ps.playing = false; }
    }

    public enum LightType { Directional = 1, Point = 2 }

    public class Light : Behaviour
    {
        [SerializeField] Color m_Color = Color.white;
        [SerializeField] LightType m_Type = LightType.Point;
        public Color color { get => m_Color; set => m_Color = value; }
        public LightType type { get => m_Type; set => m_Type = value; }
    }

    public enum FogMode { Linear = 1, Exponential = 2, ExponentialSquared = 3 }

    public static class RenderSettings
    {
        public static bool fog { get; set; }
        public static Color fogColor { get; set; } = Color.gray;
        public static FogMode fogMode { get; set; } = FogMode.ExponentialSquared;
        public static float fogDensity { get; set; } = 0.01f;
        public static float fogStartDistance { get; set; }
        public static float fogEndDistance { get; set; } = 300f;
    }

    // Editor-only drawing: nothing is kept.
    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;
        public static void DrawCube(Vector3 center, Vector3 size) { }
        public static void DrawSphere(Vector3 center, float radius) { }
    }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        [SerializeField] AudioClip m_Clip;
        [SerializeField] float m_Volume = 1f;
        [SerializeField] bool m_Loop;
        public AudioClip clip { get => m_Clip; set => m_Clip = value; }
        public float volume { get => m_Volume; set => m_Volume = Mathf.Clamp01(value); }
        public bool loop { get => m_Loop; set => m_Loop = value; }
        public void Play() { }
        public void PlayOneShot(AudioClip clip) { }
    }
}

namespace UnityEngine
{
    // Stand-in for Unity's LineRenderer: its points are plain state, nothing is drawn.
    public class LineRenderer : Renderer
    {
        readonly System.Collections.Generic.List<Vector3> points = new System.Collections.Generic.List<Vector3>();
        public int positionCount { get => points.Count; set { while (points.Count < value) points.Add(Vector3.zero); if (points.Count > value) points.RemoveRange(value, points.Count - value); } }
        public void SetPosition(int index, Vector3 position) => points[index] = position;
        public Vector3 GetPosition(int index) => points[index];
    }
}
