// Stand-in for Unity's asset bundles, their manifest, Hash128 and Caching (no Unity here). A bundle is a plain text
// file of this stand-in's own: line 1 "bundle <name>", then "scene <path>", "asset <name>" and, in the manifest
// bundle, "hash <bundle> <32 hex digits>" lines (stubs/StorageServer/make-manifest.sh writes them). Any other line is ignored.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public class AssetBundle : Object
    {
        readonly List<string> scenes = new List<string>(), assets = new List<string>();
        readonly Dictionary<string, Hash128> hashes = new Dictionary<string, Hash128>();

        internal static AssetBundle Parse(byte[] data, string from)
        {
            string[] lines = Encoding.UTF8.GetString(data).Replace("\r", "").Split('\n');
            if (!lines[0].StartsWith("bundle "))
            {
                Debug.LogError("Failed to read data for the AssetBundle '" + from + "'.");
                return null;
            }
            var b = new AssetBundle { name = lines[0].Substring(7).Trim() };
            foreach (string line in lines)
            {
                int sp = line.IndexOf(' ');
                string key = sp < 0 ? line : line.Substring(0, sp), rest = sp < 0 ? "" : line.Substring(sp + 1).Trim();
                string[] f = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                if (key == "scene") b.scenes.Add(rest);
                else if (key == "asset") b.assets.Add(rest);
                else if (key == "hash" && f.Length == 2) b.hashes[f[0]] = Hash128.Parse(f[1]);
            }
            return b;
        }

        public static AssetBundleCreateRequest LoadFromFileAsync(string path)
        {
            if (File.Exists(path)) return new AssetBundleCreateRequest(Parse(File.ReadAllBytes(path), path));
            Debug.LogError("Unable to open archive file: " + path);
            return new AssetBundleCreateRequest(null);
        }

        public string[] GetAllScenePaths() => scenes.ToArray();

        public AssetBundleRequest LoadAssetAsync<T>(string name) where T : Object
        {
            // The stub can return only the bundle's manifest, and only when T accepts an
            // AssetBundleManifest and the name matches one of the bundle's "asset" lines, ignoring
            // case. Any other asset gives a null asset, unlike Unity, which loads the named asset
            // of any type.
            bool manifest = typeof(T).IsAssignableFrom(typeof(AssetBundleManifest)) && assets.Exists(a => a.Equals(name, StringComparison.OrdinalIgnoreCase));
            return new AssetBundleRequest(manifest ? new AssetBundleManifest(hashes) { name = name } : null);
        }

        /// <summary>
        /// The argument is ignored and only the bundle itself is destroyed; in Unity, true also
        /// unloads the objects loaded from it.
        /// </summary>
        public void Unload(bool unloadAllLoadedObjects) => DestroyImmediate(this);
    }

    public class AssetBundleCreateRequest : AsyncOperation
    {
        public AssetBundle assetBundle { get; }
        internal AssetBundleCreateRequest(AssetBundle b) { assetBundle = b; SetDone(); }
    }

    public class AssetBundleRequest : AsyncOperation
    {
        public Object asset { get; }
        internal AssetBundleRequest(Object a) { asset = a; SetDone(); }
    }

    public class AssetBundleManifest : Object
    {
        readonly Dictionary<string, Hash128> hashes;
        internal AssetBundleManifest(Dictionary<string, Hash128> h) { hashes = new Dictionary<string, Hash128>(h); }
        public Hash128 GetAssetBundleHash(string assetBundleName) => hashes.TryGetValue(assetBundleName, out Hash128 h) ? h : default;
    }

    public struct Hash128 : IEquatable<Hash128>
    {
        readonly ulong hi, lo;
        Hash128(ulong h, ulong l) { hi = h; lo = l; }
        public static Hash128 Parse(string hashString)
        {
            string s = (hashString ?? "").Trim().PadRight(32, '0');
            return ulong.TryParse(s.Substring(0, 16), System.Globalization.NumberStyles.HexNumber, null, out ulong h)
                && ulong.TryParse(s.Substring(16, 16), System.Globalization.NumberStyles.HexNumber, null, out ulong l) ? new Hash128(h, l) : default;
        }
        public override string ToString() => hi.ToString("x16") + lo.ToString("x16");
        public bool Equals(Hash128 o) => hi == o.hi && lo == o.lo;
        public override bool Equals(object o) => o is Hash128 h && Equals(h);
        public override int GetHashCode() => HashCode.Combine(hi, lo);
        public static bool operator ==(Hash128 a, Hash128 b) => a.Equals(b);
        public static bool operator !=(Hash128 a, Hash128 b) => !a.Equals(b);
    }

    public static class Caching
    {
        // No versioned download cache here: it is ready from the start.
        public static bool ready => true;
    }
}
