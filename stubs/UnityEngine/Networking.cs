// Stand-in for Unity's UnityEngine.Networking web requests (no Unity here): real HTTP GETs through System.Net.Http on a
// background task. If UNITY_STORAGE_URL is set (e.g. http://127.0.0.1:8765), it replaces the scheme and host of every
// URL (path and query kept), so the game's storage URLs reach the local StorageServer; unset, only loopback hosts are
// asked and any other host fails as a network error. No request leaves this machine.
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        internal byte[] bytes;
        public byte[] data => bytes;
    }

    public class DownloadHandlerAssetBundle : DownloadHandler
    {
        AssetBundle bundle;
        public AssetBundle assetBundle => bundle ??= bytes == null ? null : AssetBundle.Parse(bytes, "memory");
        public static AssetBundle GetContent(UnityWebRequest www) => (www.downloadHandler as DownloadHandlerAssetBundle)?.assetBundle;
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; }
        internal UnityWebRequestAsyncOperation(UnityWebRequest www) { webRequest = www; }
        public override bool isDone
        {
            get { if (!base.isDone && webRequest.isDone) SetDone(); return base.isDone; }
        }
    }

    public class UnityWebRequest : IDisposable
    {
        static readonly HttpClient client = new HttpClient();
        Task task;
        public string url { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public long responseCode { get; private set; }
        public string error { get; private set; }
        public bool isNetworkError { get; private set; }
        public bool isHttpError => !isNetworkError && responseCode >= 400;
        // A pending request holds the poll up to one frame (1/30 s) of real time, as a frame lasts on a device.
        public bool isDone => task != null && task.Wait(33);

        public UnityWebRequest(string url, DownloadHandler handler) { this.url = url; downloadHandler = handler; }
        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, new DownloadHandler());

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            task ??= Task.Run(Fetch);
            return new UnityWebRequestAsyncOperation(this);
        }

        async Task Fetch()
        {
            string target = Target(url);
            if (target == null) { isNetworkError = true; error = "Cannot resolve destination host"; return; }
            try
            {
                using var res = await client.GetAsync(target);
                downloadHandler.bytes = await res.Content.ReadAsByteArrayAsync();
                responseCode = (long)res.StatusCode;
                if (responseCode >= 400) error = "HTTP/1.1 " + responseCode + " " + res.ReasonPhrase;
            }
            catch (Exception) { isNetworkError = true; error = "Cannot connect to destination host"; }
        }

        static string Target(string url)
        {
            string storage = Environment.GetEnvironmentVariable("UNITY_STORAGE_URL");
            if (string.IsNullOrEmpty(storage))
                return Uri.TryCreate(url, UriKind.Absolute, out Uri u) && u.IsLoopback ? url : null;
            int s = url.IndexOf("://"), p = s < 0 ? -1 : url.IndexOf('/', s + 3);
            return storage.TrimEnd('/') + (p < 0 ? "/" : url.Substring(p));
        }

        public void Dispose() { }
    }

    public static class UnityWebRequestAssetBundle
    {
        public static UnityWebRequest GetAssetBundle(string uri) => new UnityWebRequest(uri, new DownloadHandlerAssetBundle());
        public static UnityWebRequest GetAssetBundle(string uri, uint crc) => GetAssetBundle(uri);
    }
}
