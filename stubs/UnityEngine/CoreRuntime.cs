// Stand-in for the Unity engine's player loop, coroutines, time, scenes, resources, PlayerPrefs and
// Application (no Unity here). Host is the stand-in's own entry point: the example and the tests drive frames with it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>
    /// Holds the simulated player's static state (live objects, scene builders keyed by name,
    /// registered assets, a destroy queue and queued scene operations) and moves it on one frame
    /// per Frame call, which sends Start, FixedUpdate, Update and LateUpdate through Messages.Call
    /// and steps coroutines in three phases. Behaviours created inside WithDeferredAwake, as during
    /// scene builds, get Awake and OnEnable only after the build returns, and prefab builds get
    /// neither. Scheduled destroys that are due and queued scene loads run after LateUpdate, so a
    /// scene load asked for mid-frame replaces objects only at that point. Reset empties all of
    /// this state and resets time, prefs and input.
    /// </summary>
    public static class Host
    {
        internal const string DontDestroyScene = "DontDestroyOnLoad";
        public const float FrameTime = 1f / 30f;
        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();
        static readonly List<(Object obj, float due)> destroyQueue = new List<(Object, float)>();
        static readonly List<Action> sceneOps = new List<Action>();
        internal static readonly List<string> loadedScenes = new List<string>();
        static List<MonoBehaviour> deferred;
        internal static string CurrentBuildScene;
        internal static string ActiveSceneName = "";

        public static string ResourcesRoot = Path.Combine(AppContext.BaseDirectory, "Resources");
        public static string PersistentDataPath = Env("UNITY_PERSISTENT_DATA_PATH", Path.Combine(Environment.CurrentDirectory, "save"));
        public static string StreamingAssetsPath = Env("UNITY_STREAMING_ASSETS_PATH", Path.Combine(AppContext.BaseDirectory, "StreamingAssets"));
        public static string PrefsFolder => PersistentDataPath;
        public static SystemLanguage Language = Enum.TryParse(Env("UNITY_SYSTEM_LANGUAGE", "English"), true, out SystemLanguage l) ? l : SystemLanguage.English;
        public static RuntimePlatform Platform = Enum.TryParse(Env("UNITY_PLATFORM", "Android"), true, out RuntimePlatform p) ? p : RuntimePlatform.Android;
        static string Env(string name, string fallback) => Environment.GetEnvironmentVariable(name) is string v && v.Length > 0 ? v : fallback;

        public static event Action PhysicsStep, AfterFrame;
        // Unity logs an exception thrown by a script and goes on; the errors are kept here too, for the tests.
        public static readonly List<Exception> Errors = new List<Exception>();
        internal static void Report(Exception e) { Errors.Add(e); Debug.LogException(e); }

        // Clears every object, scene, asset and timer: a fresh start of the player.
        public static void Reset()
        {
            foreach (var go in objects.Concat(assets.Values.OfType<GameObject>()).ToList())
                foreach (var t in go.GetComponentsInChildren<Transform>(true))
                {
                    foreach (var c in t.gameObject.components) c.destroyed = true;
                    t.gameObject.destroyed = true;
                }
            objects.Clear(); scenes.Clear(); Errors.Clear(); running.Clear(); assets.Clear(); destroyQueue.Clear(); sceneOps.Clear(); loadedScenes.Clear();
            ActiveSceneName = ""; CurrentBuildScene = null; deferred = null;
            Time.Reset(); PlayerPrefs.Reload(); Input.ResetInput(); Resources.ClearCache();
        }

        public static void RegisterScene(string name, Action build) => scenes[name] = build;
        public static void RegisterAsset(string path, Object asset)
        {
            if (asset is GameObject go)
            {
                go.isPrefab = true; go.sceneName = null;
                objects.Remove(go);
                foreach (var t in go.GetComponentsInChildren<Transform>(true)) objects.Remove(t.gameObject);
            }
            assets[path] = asset;
        }
        // Builds a prefab: its objects are not awoken and belong to no scene.
        public static GameObject RegisterPrefab(string path, Func<GameObject> build)
        {
            GameObject go = WithDeferredAwake(build, false);
            RegisterAsset(path, go);
            return go;
        }
        internal static Object FindAsset(string path) => assets.TryGetValue(path, out var a) ? a : null;
        internal static IEnumerable<Object> AssetsUnder(string folder) => assets.Where(a => a.Key.StartsWith(folder)).Select(a => a.Value);

        public static IEnumerable<GameObject> AllObjects => objects.Where(o => !o.destroyed && !o.IsPrefabPart).ToList();
        internal static IEnumerable<GameObject> SceneObjects() => AllObjects;
        internal static void Register(GameObject go) => objects.Add(go);

        internal static T WithDeferredAwake<T>(Func<T> build, bool awake = true)
        {
            var outer = deferred;
            deferred = new List<MonoBehaviour>();
            T result;
            var mine = deferred;
            try { result = build(); }
            finally { deferred = outer; }
            if (!awake) return result;
            if (result is GameObject g) foreach (var mb in g.GetComponentsInChildren<MonoBehaviour>(true)) if (!mine.Contains(mb)) mine.Add(mb);
            foreach (var mb in mine) AwakeIfActive(mb);
            return result;
        }

        internal static void ComponentAdded(Component c)
        {
            if (c is not MonoBehaviour mb) return;
            if (deferred != null) { deferred.Add(mb); return; }
            if (!c.gameObject.IsPrefabPart) AwakeIfActive(mb);
        }

        static void AwakeIfActive(MonoBehaviour mb)
        {
            if (mb.destroyed || mb.gameObject.IsPrefabPart || !mb.gameObject.activeInHierarchy) return;
            if (!mb.awoken) { mb.awoken = true; Messages.Call(mb, "Awake"); }
            if (mb.enabledField && !mb.onEnableCalled && mb.gameObject.activeInHierarchy && !mb.destroyed) { mb.onEnableCalled = true; Messages.Call(mb, "OnEnable"); }
        }

        internal static void ActivationChanged(GameObject go, bool nowActive)
        {
            if (go.IsPrefabPart) return;
            var list = go.GetComponentsInChildren<MonoBehaviour>(true).ToList();
            if (nowActive)
            {
                if (deferred != null) { deferred.AddRange(list); return; }
                foreach (var mb in list) AwakeIfActive(mb);
            }
            else foreach (var mb in list) Disable(mb);
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (b is not MonoBehaviour mb || !mb.gameObject.activeInHierarchy || mb.gameObject.IsPrefabPart) return;
            if (mb.enabledField) { if (deferred != null) deferred.Add(mb); else AwakeIfActive(mb); }
            else if (mb.onEnableCalled) { mb.onEnableCalled = false; Messages.Call(mb, "OnDisable"); }
        }

        static void Disable(MonoBehaviour mb)
        {
            foreach (var c in mb.coroutines.ToList()) c.Stop();
            if (mb.onEnableCalled) { mb.onEnableCalled = false; Messages.Call(mb, "OnDisable"); }
        }

        internal static void ScheduleDestroy(Object obj, float due) => destroyQueue.Add((obj, due));
        internal static void DestroyNow(Object obj)
        {
            if (!Object.Alive(obj)) return;
            if (obj is GameObject go)
            {
                foreach (var ch in go.transform.children.ToList()) DestroyNow(ch.gameObject);
                foreach (var c in go.components.ToList()) if (!(c is Transform)) DestroyNow(c);
                go.transform.SetParentRaw(null);
                go.destroyed = true; go.transform.destroyed = true;
                objects.Remove(go);
            }
            else if (obj is Component c)
            {
                if (c is Transform) { DestroyNow(c.gameObject); return; }
                if (c is MonoBehaviour mb)
                {
                    if (mb.gameObject.activeInHierarchy) Disable(mb);
                    if (mb.awoken) Messages.Call(mb, "OnDestroy");
                    mb.invokes.Clear();
                }
                c.gameObject.components.Remove(c);
                c.destroyed = true;
            }
            else obj.destroyed = true;
        }

        // Runs one frame of game time: Start, FixedUpdate, physics, Update, coroutines, animation, LateUpdate, then destroys and scene loads.
        public static void Frame(float dt = FrameTime)
        {
            Time.Advance(dt);
            foreach (var mb in Behaviours()) if (!mb.started && Live(mb) && !Doomed(mb)) { mb.started = true; Messages.Call(mb, "Start"); }
            // FixedUpdate runs exactly once per Frame whatever dt is, unlike Unity, which runs it
            // zero or more times per frame at its fixed timestep.
            foreach (var mb in Behaviours()) if (Live(mb)) Messages.Call(mb, "FixedUpdate");
            RunCoroutines(Coroutine.Phase.Fixed);
            PhysicsStep?.Invoke();
            foreach (var mb in Behaviours()) if (Live(mb) && mb.started) Messages.Call(mb, "Update");
            RunInvokes();
            RunCoroutines(Coroutine.Phase.Update);
            Animator.StepAll(Time.deltaTime);
            foreach (var mb in Behaviours()) if (Live(mb) && mb.started) Messages.Call(mb, "LateUpdate");
            RunCoroutines(Coroutine.Phase.EndOfFrame);
            foreach (var d in destroyQueue.Where(d => d.due <= Time.time).ToList()) { destroyQueue.Remove(d); DestroyNow(d.obj); }
            var ops = sceneOps.ToList(); sceneOps.Clear();
            foreach (var op in ops) op();
            AfterFrame?.Invoke();
            Input.EndFrame();
            PlayerPrefs.Flush();
        }
        public static void Wait(float seconds) { for (float t = 0; t < seconds - 1e-4f; t += FrameTime) Frame(); }

        // As in Unity, a behaviour destroyed before its first frame (in Awake, say) never starts.
        static bool Doomed(MonoBehaviour mb) => destroyQueue.Any(d => d.due <= Time.time && (d.obj == mb || d.obj == mb.gameObject));
        static bool Live(MonoBehaviour mb) => !mb.destroyed && mb.enabledField && mb.gameObject.activeInHierarchy && mb.awoken;
        static List<MonoBehaviour> Behaviours()
        {
            var list = new List<MonoBehaviour>();
            foreach (var go in objects.ToList())
                if (!go.destroyed && go.activeInHierarchy && !go.IsPrefabPart)
                    foreach (var c in go.components) if (c is MonoBehaviour mb) list.Add(mb);
            return list;
        }

        internal class InvokeCall { public string name; public float due; }
        static void RunInvokes()
        {
            foreach (var mb in objects.ToList().Where(o => !o.destroyed && !o.IsPrefabPart).SelectMany(o => o.components.OfType<MonoBehaviour>()).ToList())
                foreach (var call in mb.invokes.ToList())
                {
                    if (call.due > Time.time || mb.destroyed || !mb.invokes.Contains(call)) continue;
                    mb.invokes.Remove(call);
                    Messages.Call(mb, call.name);
                }
        }

        static readonly List<Coroutine> running = new List<Coroutine>();
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string name)
        {
            var co = new Coroutine(owner, routine, name);
            if (!owner.gameObject.activeInHierarchy) { Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!"); return co; }
            owner.coroutines.Add(co);
            running.Add(co);
            co.Step();
            return co;
        }
        internal static void Finished(Coroutine co) { running.Remove(co); co.owner.coroutines.Remove(co); }
        static void RunCoroutines(Coroutine.Phase phase)
        {
            foreach (var co in running.ToList())
                if (!co.done && co.Ready(phase)) co.Step();
        }

        // Scene loading happens at the end of the frame, as in Unity.
        internal static void QueueSceneOp(Action op) => sceneOps.Add(op);
        internal static void LoadSceneNow(string name, LoadSceneMode mode)
        {
            if (!scenes.TryGetValue(name, out var build)) { Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded."); return; }
            if (mode == LoadSceneMode.Single)
            {
                foreach (var go in objects.ToList())
                    if (!go.destroyed && go.transform.parent == null && go.sceneName != DontDestroyScene && !go.isPrefab) DestroyNow(go);
                loadedScenes.Clear();
                destroyQueue.RemoveAll(d => !Object.Alive(d.obj));
            }
            loadedScenes.Add(name);
            if (mode == LoadSceneMode.Single || ActiveSceneName == "") ActiveSceneName = name;
            string outer = CurrentBuildScene;
            CurrentBuildScene = name;
            try { WithDeferredAwake(() => { build(); return 0; }); }
            finally { CurrentBuildScene = outer; }
        }
        internal static void UnloadSceneNow(string name)
        {
            foreach (var go in objects.ToList()) if (!go.destroyed && go.transform.parent == null && go.sceneName == name) DestroyNow(go);
            loadedScenes.Remove(name);
            if (ActiveSceneName == name) ActiveSceneName = loadedScenes.FirstOrDefault() ?? "";
        }
    }

    public class YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction { internal float seconds; public WaitForSeconds(float seconds) { this.seconds = seconds; } }
    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        readonly float until;
        public WaitForSecondsRealtime(float time) { until = Time.realtimeSinceStartup + time; }
        public override bool keepWaiting => Time.realtimeSinceStartup < until;
    }
    public sealed class WaitForFixedUpdate : YieldInstruction { }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset() { }
    }

    public class AsyncOperation : YieldInstruction
    {
        bool done;
        public virtual bool isDone => done;
        public float progress { get; protected set; }
        public bool allowSceneActivation { get; set; } = true;
        protected internal void SetDone() { progress = 1f; done = true; }
        internal void SetProgress(float p) => progress = p;
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal enum Phase { Update, Fixed, EndOfFrame }
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator root;
        internal readonly string methodName;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        object waitingFor;
        float resumeAt;
        internal bool done;
        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string name) { this.owner = owner; root = routine; methodName = name; stack.Push(routine); }
        internal void Stop() { done = true; Host.Finished(this); }

        internal bool Ready(Phase phase)
        {
            switch (waitingFor)
            {
                case WaitForFixedUpdate _: return phase == Phase.Fixed;
                case WaitForEndOfFrame _: return phase == Phase.EndOfFrame;
                case WaitForSeconds _: return phase == Phase.Update && Time.time >= resumeAt - 1e-5f;
                case Coroutine c: return phase == Phase.Update && c.done;
                case AsyncOperation op: return phase == Phase.Update && op.isDone;
                case CustomYieldInstruction cy: return phase == Phase.Update && !cy.keepWaiting;
                default: return phase == Phase.Update;
            }
        }

        internal void Step()
        {
            while (!done)
            {
                if (Object.Alive(owner) == false || !owner.gameObject.activeInHierarchy) { Stop(); return; }
                var top = stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Host.Report(e); Stop(); return; }
                if (!more)
                {
                    stack.Pop();
                    if (stack.Count == 0) { done = true; Host.Finished(this); return; }
                    continue;
                }
                var y = top.Current;
                if (y is IEnumerator nested && !(y is CustomYieldInstruction)) { stack.Push(nested); continue; }
                waitingFor = y;
                if (y is WaitForSeconds w) resumeAt = Time.time + w.seconds;
                if (y is AsyncOperation op && op.isDone) continue;
                return;
            }
        }
    }

    public static class Time
    {
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        /// <summary>
        /// Advances only with the dt given to Frame, unlike Unity, where it follows wall-clock
        /// time, so WaitForSecondsRealtime waits in simulated frames here.
        /// </summary>
        public static float realtimeSinceStartup => unscaledTime;
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; private set; }
        internal static void Advance(float dt)
        {
            frameCount++;
            unscaledDeltaTime = dt; unscaledTime += dt;
            deltaTime = dt * timeScale; time += deltaTime;
        }
        internal static void Reset() { deltaTime = unscaledDeltaTime = time = unscaledTime = 0; timeScale = 1; frameCount = 0; }
    }

    public static class Debug
    {
        public static Action<string> Sink = Console.WriteLine;
        public static void Log(object message) => Sink(message?.ToString() ?? "Null");
        /// <summary>
        /// Goes to Sink exactly as Log does, unlike Unity, which logs it as an error.
        /// </summary>
        public static void LogError(object message) => Log(message);
        public static void LogException(Exception e) => Log(e.ToString());
    }

    public enum RuntimePlatform { OSXPlayer = 1, IPhonePlayer = 8, Android = 11 }
    public enum SystemLanguage { English = 10, Japanese = 22, Korean = 23 }

    public static class Application
    {
        public static string persistentDataPath => Host.PersistentDataPath;
        public static string streamingAssetsPath => Host.StreamingAssetsPath;
        public static RuntimePlatform platform => Host.Platform;
        public static SystemLanguage systemLanguage => Host.Language;
        /// <summary>
        /// Always 1.0 here, unlike Unity, which returns the version set for the project.
        /// </summary>
        public static string version => "1.0";
        /// <summary>
        /// Only stored: Frame never reads it. Unity's default is -1, not 30.
        /// </summary>
        public static int targetFrameRate { get; set; } = 30;
        public static bool quitRequested { get; private set; }
        /// <summary>
        /// Only sets quitRequested and logs; Unity closes the player, while frames can still be run
        /// here.
        /// </summary>
        public static void Quit() { quitRequested = true; Debug.Log("Application.Quit"); }
    }

    public static class SleepTimeout { public const int NeverSleep = -1; }
    public static class Screen
    {
        /// <summary>
        /// Stays 1280 by 720 until SetResolution, unlike Unity, which reports the real screen or
        /// window size.
        /// </summary>
        public static int width { get; private set; } = 1280;
        public static int height { get; private set; } = 720;
        public static int sleepTimeout { get; set; }
        public static void SetResolution(int w, int h, bool full) { width = w; height = h; }
    }

    // Kept in <persistentDataPath>/playerprefs.txt, written at the end of each frame that changed it.
    public static class PlayerPrefs
    {
        static Dictionary<string, object> data;
        static bool dirty;
        static string FilePath => Path.Combine(Host.PrefsFolder, "playerprefs.txt");
        static Dictionary<string, object> Data => data ??= Read();
        static Dictionary<string, object> Read()
        {
            var d = new Dictionary<string, object>();
            if (!File.Exists(FilePath)) return d;
            foreach (var line in File.ReadAllLines(FilePath))
            {
                var p = line.Split('\t');
                if (p.Length < 3) continue;
                string v = Uri.UnescapeDataString(p[2]);
                d[Uri.UnescapeDataString(p[0])] = p[1] == "i" ? int.Parse(v) : p[1] == "f" ? float.Parse(v, System.Globalization.CultureInfo.InvariantCulture) : (object)v;
            }
            return d;
        }
        internal static void Reload() { Flush(); data = null; }
        internal static void Flush() { if (dirty) Save(); }
        public static void Save()
        {
            dirty = false;
            Directory.CreateDirectory(Host.PrefsFolder);
            File.WriteAllLines(FilePath, Data.Select(kv => Uri.EscapeDataString(kv.Key) + "\t" + (kv.Value is int ? "i" : kv.Value is float ? "f" : "s") + "\t" +
                Uri.EscapeDataString(kv.Value is float f ? f.ToString("R", System.Globalization.CultureInfo.InvariantCulture) : kv.Value.ToString())));
        }
        static void Set(string key, object v) { Data[key] = v; dirty = true; }
        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetFloat(string key, float value) => Set(key, value);
        public static void SetString(string key, string value) => Set(key, value);
        public static int GetInt(string key, int defaultValue = 0) => Data.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0) => Data.TryGetValue(key, out var v) && v is float f ? f : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Data.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
        public static bool HasKey(string key) => Data.ContainsKey(key);
        public static void DeleteAll() { Data.Clear(); dirty = true; }
    }

    public class TextAsset : Object
    {
        readonly byte[] data;
        public TextAsset(string text) { data = System.Text.Encoding.UTF8.GetBytes(text); }
        public TextAsset(byte[] bytes, string name) { data = bytes; this.name = name; }
        public string text => System.Text.Encoding.UTF8.GetString(data).TrimStart('\uFEFF');
    }
    public class Sprite : Object { }
    public class Material : Object
    {
        public Material() { }
        /// <summary>
        /// Copies only color and name, unlike Unity's copy constructor, which copies the shader and
        /// all properties.
        /// </summary>
        public Material(Material source) { color = source.color; name = source.name; }
        public Color color { get; set; } = Color.white;
        public Vector2 mainTextureOffset { get; set; }
        // Shader properties are not kept: nothing is drawn.
        public void SetFloat(string name, float value) { }
        public void SetColor(string name, Color value) { if (name == "_Color") color = value; }
    }

    public static class Resources
    {
        static readonly Dictionary<string, Sprite[]> sheets = new Dictionary<string, Sprite[]>();
        internal static void ClearCache() => sheets.Clear();
        static string FileOf(string path, params string[] exts)
        {
            foreach (var e in exts) { var f = Path.Combine(Host.ResourcesRoot, path + e); if (File.Exists(f)) return f; }
            return null;
        }
        static Sprite[] Sheet(string file)
        {
            if (sheets.TryGetValue(file, out var s)) return s;
            return sheets[file] = File.ReadAllLines(file).Select(l => l.Trim()).Where(l => l.Length > 0).Select(n => new Sprite { name = n }).ToArray();
        }
        public static Object Load(string path) => Load(path, typeof(Object));
        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));
        public static Object Load(string path, Type type)
        {
            var a = Host.FindAsset(path);
            if (a != null) return type.IsInstanceOfType(a) ? a : null;
            if (type == typeof(Sprite) || type == typeof(Object) && FileOf(path, ".sprites") != null)
            {
                var f = FileOf(path, ".sprites");
                return f == null ? null : Sheet(f).FirstOrDefault();
            }
            if (type.IsAssignableFrom(typeof(TextAsset)))
            {
                var f = FileOf(path, ".txt", ".csv", ".bytes", ".json");
                if (f != null) return new TextAsset(File.ReadAllBytes(f), Path.GetFileName(path));
            }
            return null;
        }
        public static T[] LoadAll<T>(string path) where T : Object => LoadAll(path, typeof(T)).Cast<T>().ToArray();
        public static Object[] LoadAll(string path, Type type)
        {
            var list = new List<Object>();
            var f = FileOf(path.TrimEnd('/'), ".sprites");
            if (f != null) list.AddRange(Sheet(f));
            var dir = Path.Combine(Host.ResourcesRoot, path);
            if (Directory.Exists(dir))
                foreach (var sf in Directory.GetFiles(dir, "*.sprites").OrderBy(x => x, StringComparer.Ordinal)) list.AddRange(Sheet(sf));
            list.AddRange(Host.AssetsUnder(path.TrimEnd('/') + "/"));
            return list.Where(type.IsInstanceOfType).ToArray();
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }
    public struct Scene
    {
        public Scene(string name) { this.name = name; }
        public string name { get; }
        public bool isLoaded => Host.loadedScenes.Contains(name);
    }
    public static class SceneManager
    {
        public static Scene GetActiveScene() => new Scene(Host.ActiveSceneName);
        /// <summary>
        /// Any name gives a Scene with that name, unlike Unity, which returns an invalid Scene for
        /// one that is not loaded; isLoaded still checks the loaded list.
        /// </summary>
        public static Scene GetSceneByName(string name) => new Scene(name);
        public static void LoadScene(string name) => LoadScene(name, LoadSceneMode.Single);
        public static void LoadScene(string name, LoadSceneMode mode) => Host.QueueSceneOp(() => Host.LoadSceneNow(name, mode));
        public static AsyncOperation LoadSceneAsync(string name) => LoadSceneAsync(name, LoadSceneMode.Single);
        public static AsyncOperation LoadSceneAsync(string name, LoadSceneMode mode)
        {
            var op = new AsyncOperation();
            void Try()
            {
                if (!op.allowSceneActivation) { op.SetProgress(0.9f); Host.QueueSceneOp(Try); return; }
                Host.LoadSceneNow(name, mode);
                op.SetDone();
            }
            Host.QueueSceneOp(Try);
            return op;
        }
        public static AsyncOperation UnloadSceneAsync(string name)
        {
            var op = new AsyncOperation();
            Host.QueueSceneOp(() => { Host.UnloadSceneNow(name); op.SetDone(); });
            return op;
        }
        public static AsyncOperation UnloadSceneAsync(Scene scene) => UnloadSceneAsync(scene.name);
    }
}
