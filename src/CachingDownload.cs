/*
 * Downloads the asset bundle at bundleURL when the component starts, and hands it to
 * BundleSceneLoader through the static zoneBundle field.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

public class CachingDownload : MonoBehaviour
{
	public int version;
	public string bundleURL = "https://firebasestorage.googleapis.com/v0/b/example-project.appspot.com/o/BundleAssets%2Fzones?alt=media&token=YOUR_STORAGE_TOKEN";

	void Start()
	{
		StartCoroutine(DownloadAndCache());
	}

	IEnumerator DownloadAndCache()
	{
		// Polls once per frame until Unity's cache system is ready.
		while (!Caching.ready)
		{
			yield return null;
		}

		// The 0 is the CRC argument, so no checksum is checked.
		using (UnityWebRequest request = UnityWebRequestAssetBundle.GetAssetBundle(bundleURL, 0))
		{
			yield return request.SendWebRequest();

			if (request.error != null)
			{
				// Throwing ends the coroutine, and zoneBundle is left unassigned.
				throw new System.Exception("request 다운로드에 에러가 생겼습니다. :" + request.error);
			}
			else
			{
				BundleSceneLoader.zoneBundle = DownloadHandlerAssetBundle.GetContent(request);
			}
		}
	}
}
