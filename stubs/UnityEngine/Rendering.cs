// Stand-in for the Unity engine's renderers, meshes, particles, lights, fog, gizmos and audio (no Unity here):
// plain state, nothing is drawn or heard. Particle systems and audio sources keep time (Time.time) so that
// isPlaying turns false when a one-shot play ends; AudioSource.Played tells the host what was played.
using System;
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off, On, TwoSided, ShadowsOnly }
}

namespace UnityEngine
{
    public class Renderer : Component
    {
        [SerializeField] bool m_Enabled = true;
        [SerializeField] Material[] m_Materials = new Material[0];
        [SerializeField] int m_SortingOrder;
        [SerializeField] string m_SortingLayerName = "Default";
        [SerializeField] ShadowCastingMode m_CastShadows = ShadowCastingMode.On;
        [SerializeField] bool m_ReceiveShadows = true;
        bool instanced;
        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
        public bool isVisible => m_Enabled && gameObject != null && gameObject.activeInHierarchy;
        public int sortingOrder { get => m_SortingOrder; set => m_SortingOrder = value; }
        public string sortingLayerName { get => m_SortingLayerName; set => m_SortingLayerName = value; }
        public ShadowCastingMode shadowCastingMode { get => m_CastShadows; set => m_CastShadows = value; }
        public bool receiveShadows { get => m_ReceiveShadows; set => m_ReceiveShadows = value; }
        public Bounds bounds => new Bounds(transform.position, Vector3.zero);

        public Material sharedMaterial { get => m_Materials.Length > 0 ? m_Materials[0] : null; set { m_Materials = new[] { value }; instanced = false; } }
        public Material[] sharedMaterials { get => (Material[])m_Materials.Clone(); set { m_Materials = value ?? new Material[0]; instanced = false; } }
        // Like Unity: the first access copies the shared materials, and this renderer keeps the copies.
        public Material material { get { Instance(); return m_Materials[0]; } set { m_Materials = new[] { value }; instanced = true; } }
        public Material[] materials { get { Instance(); return (Material[])m_Materials.Clone(); } set { m_Materials = value ?? new Material[0]; instanced = true; } }
        void Instance()
        {
            if (instanced) return;
            instanced = true;
            var mats = m_Materials.Length > 0 ? m_Materials : new Material[] { null };
            var copies = new Material[mats.Length];
            for (int i = 0; i < mats.Length; i++)
                copies[i] = mats[i] == null ? new Material { name = "Default-Material (Instance)" } : new Material(mats[i]) { name = mats[i].name + " (Instance)" };
            m_Materials = copies;
        }
    }

    public class MeshRenderer : Renderer { }

    public class SpriteRenderer : Renderer
    {
        [SerializeField] Sprite m_Sprite;
        [SerializeField] Color m_Color = Color.white;
        [SerializeField] bool m_FlipX, m_FlipY;
        public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
        public Color color { get => m_Color; set => m_Color = value; }
        public bool flipX { get => m_FlipX; set => m_FlipX = value; }
        public bool flipY { get => m_FlipY; set => m_FlipY = value; }
    }

    public class Mesh : Object
    {
        public Vector3[] vertices { get; set; } = new Vector3[0];
        public int[] triangles { get; set; } = new int[0];
        public Vector2[] uv { get; set; } = new Vector2[0];
        public Vector3[] normals { get; set; } = new Vector3[0];
        public Color[] colors { get; set; } = new Color[0];
        public Bounds bounds { get; set; }
        public int vertexCount => vertices.Length;
        public void Clear() { vertices = new Vector3[0]; triangles = new int[0]; uv = new Vector2[0]; normals = new Vector3[0]; colors = new Color[0]; }
        public void RecalculateNormals() { }
        public void RecalculateBounds()
        {
            if (vertices.Length == 0) { bounds = new Bounds(Vector3.zero, Vector3.zero); return; }
            Vector3 min = vertices[0], max = vertices[0];
            foreach (var v in vertices) { min = Vector3.Min(min, v); max = Vector3.Max(max, v); }
            bounds = new Bounds((min + max) * 0.5f, max - min);
        }
    }

    public class MeshFilter : Component
    {
        [SerializeField] Mesh m_Mesh;
        public Mesh sharedMesh { get => m_Mesh; set => m_Mesh = value; }
        public Mesh mesh { get => m_Mesh; set => m_Mesh = value; }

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
            public MinMaxCurve startSize { get => ps.m_StartSize; set => ps.m_StartSize = value; }
            public MinMaxCurve startSpeed { get => ps.m_StartSpeed; set => ps.m_StartSpeed = value; }
            public MinMaxGradient startColor { get => ps.m_StartColor; set => ps.m_StartColor = value; }
            public float simulationSpeed { get => ps.m_SimulationSpeed; set => ps.m_SimulationSpeed = value; }
        }

        [SerializeField] float m_Duration = 5f;
        [SerializeField] bool m_Loop = true;
        [SerializeField] bool m_PlayOnAwake = true;
        [SerializeField] MinMaxCurve m_StartLifetime = 5f, m_StartSize = 1f, m_StartSpeed = 5f;
        [SerializeField] MinMaxGradient m_StartColor = Color.white;
        [SerializeField] float m_SimulationSpeed = 1f;
        bool playing, paused;
        float startTime, pausedAt;

        public MainModule main => new MainModule(this);
        float Elapsed => paused ? pausedAt : (Time.time - startTime) * m_SimulationSpeed;
        // A one-shot system plays for its duration plus the last particles' lifetime.
        public bool isPlaying => playing && !paused && (m_Loop || Elapsed < m_Duration + m_StartLifetime.constant);
        public bool isPaused => paused;
        public bool isStopped => !isPlaying && !paused;
        public float time => isPlaying || paused ? (m_Loop && m_Duration > 0 ? Elapsed % m_Duration : Mathf.Min(Elapsed, m_Duration)) : 0f;

        IEnumerable<ParticleSystem> Systems(bool withChildren) => withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };
        public void Play() => Play(true);
        public void Play(bool withChildren)
        {
            foreach (var ps in Systems(withChildren))
            {
                if (ps.paused) ps.startTime = Time.time - ps.pausedAt / Mathf.Max(ps.m_SimulationSpeed, 1e-6f);
                else if (!ps.isPlaying) ps.startTime = Time.time;
                ps.playing = true; ps.paused = false;
            }
        }
        public void Stop() => Stop(true);
        public void Stop(bool withChildren) { foreach (var ps in Systems(withChildren)) ps.playing = ps.paused = false; }
        public void Pause() => Pause(true);
        public void Pause(bool withChildren)
        {
            foreach (var ps in Systems(withChildren))
                if (ps.isPlaying) { ps.pausedAt = ps.Elapsed; ps.paused = true; }
        }
        public void Clear() => Clear(true);
        public void Clear(bool withChildren) { }
        public bool IsAlive() => isPlaying;
    }

    public enum LightType { Spot, Directional, Point, Area }
    public enum LightShadows { None, Hard, Soft }

    public class Light : Behaviour
    {
        [SerializeField] Color m_Color = Color.white;
        [SerializeField] float m_Intensity = 1f, m_Range = 10f;
        [SerializeField] LightType m_Type = LightType.Point;
        [SerializeField] LightShadows m_Shadows;
        public Color color { get => m_Color; set => m_Color = value; }
        public float intensity { get => m_Intensity; set => m_Intensity = value; }
        public float range { get => m_Range; set => m_Range = value; }
        public LightType type { get => m_Type; set => m_Type = value; }
        public LightShadows shadows { get => m_Shadows; set => m_Shadows = value; }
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
        public static Color ambientLight { get; set; } = Color.gray;
        public static Material skybox { get; set; }
    }

    // Editor-only drawing: nothing is kept.
    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;
        public static void DrawCube(Vector3 center, Vector3 size) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
        public static void DrawLine(Vector3 from, Vector3 to) { }
    }

    public class AudioClip : Object
    {
        public float length { get; set; }
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, length = frequency > 0 ? (float)lengthSamples / frequency : 0f };
    }

    public static class AudioListener
    {
        public static float volume { get; set; } = 1f;
        public static bool pause { get; set; }
    }

    public class AudioSource : Behaviour
    {
        // Called on every Play and PlayOneShot (source, clip, volume scale): the host's ear.
        public static Action<AudioSource, AudioClip, float> Played;
        [SerializeField] AudioClip m_Clip;
        [SerializeField] float m_Volume = 1f, m_Pitch = 1f;
        [SerializeField] bool m_Loop, m_Mute, m_PlayOnAwake = true;
        bool playing, paused;
        float startTime, pausedAt;
        public AudioClip clip { get => m_Clip; set => m_Clip = value; }
        public float volume { get => m_Volume; set => m_Volume = Mathf.Clamp01(value); }
        public float pitch { get => m_Pitch; set => m_Pitch = value; }
        public bool loop { get => m_Loop; set => m_Loop = value; }
        public bool mute { get => m_Mute; set => m_Mute = value; }
        public bool playOnAwake { get => m_PlayOnAwake; set => m_PlayOnAwake = value; }
        // Name of the clip last started here by Play or PlayOneShot.
        public string lastPlayed { get; private set; }

        float Elapsed => paused ? pausedAt : (Time.time - startTime) * Mathf.Abs(m_Pitch);
        public bool isPlaying => playing && !paused && m_Clip != null && (m_Loop || Elapsed < m_Clip.length);
        public float time
        {
            get => isPlaying || paused ? (m_Loop && m_Clip.length > 0 ? Elapsed % m_Clip.length : Elapsed) : 0f;
            set { startTime = Time.time - value / Mathf.Max(Mathf.Abs(m_Pitch), 1e-6f); pausedAt = value; }
        }
        public void Play()
        {
            playing = true; paused = false; startTime = Time.time;
            if (m_Clip != null) { lastPlayed = m_Clip.name; Played?.Invoke(this, m_Clip, 1f); }
        }
        public void Stop() => playing = paused = false;
        public void Pause() { if (isPlaying) { pausedAt = Elapsed; paused = true; } }
        public void UnPause() { if (paused) { paused = false; time = pausedAt; } }
        public void PlayOneShot(AudioClip clip) => PlayOneShot(clip, 1f);
        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (clip == null) return;
            lastPlayed = clip.name;
            Played?.Invoke(this, clip, volumeScale);
        }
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
