// Stand-in for Unity's networking, cache and asset bundles, not Unity's code: real downloads of
// http and file URLs on a background task. A bundle file is plain text, an asset name a line; its
// assets are the ones the host registered.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class AsyncOperation
	{
		static readonly HttpClient http = new HttpClient ();
		public volatile bool isDone;
		public volatile float progress;
		internal byte[] data;
		internal string error;

		/// <summary>Downloads url, progress from bytes read over the length; saves it when savePath is given.</summary>
		internal AsyncOperation Fetch (string url, string savePath = null)
		{
			Task.Run (async () => {
				try {
					Stream stream;
					long length;
					if (url.StartsWith ("file:")) {
						FileStream file = File.OpenRead (new Uri (url).LocalPath);
						length = file.Length;
						stream = file;
					} else {
						HttpResponseMessage response = await http.GetAsync (url, HttpCompletionOption.ResponseHeadersRead);
						response.EnsureSuccessStatusCode ();
						length = response.Content.Headers.ContentLength ?? 0;
						stream = await response.Content.ReadAsStreamAsync ();
					}
					MemoryStream received = new MemoryStream ();
					byte[] buffer = new byte[65536];
					int count;
					using (stream)
						while ((count = await stream.ReadAsync (buffer)) > 0) {
							received.Write (buffer, 0, count);
							if (length > 0)
								progress = (float)received.Length / length;
						}
					data = received.ToArray ();
					if (savePath != null) {
						Directory.CreateDirectory (Path.GetDirectoryName (savePath));
						string part = savePath + Guid.NewGuid ();
						File.WriteAllBytes (part, data);
						File.Move (part, savePath, true);
					}
					progress = 1;
				} catch (Exception e) {
					error = e.Message;
				}
				isDone = true;
			});
			return this;
		}
	}

	/// <summary>Keeps each download in a cache folder by url and version, and serves it from there.</summary>
	public class WWW
	{
		readonly AsyncOperation operation = new AsyncOperation ();
		string cachedFile;
		AssetBundle bundle;

		public static WWW LoadFromCacheOrDownload (string url, int version)
		{
			string key = Convert.ToHexString (SHA1.HashData (Encoding.UTF8.GetBytes (url)));
			WWW www = new WWW { cachedFile = Path.Combine (Caching.Folder, key + "_" + version) };
			if (File.Exists (www.cachedFile)) {
				www.operation.progress = 1;
				www.operation.isDone = true;
			} else
				www.operation.Fetch (url, www.cachedFile);
			return www;
		}

		public bool isDone => operation.isDone;
		public float progress => operation.progress;
		public string error => operation.error;
		public AssetBundle assetBundle => isDone && error == null ? bundle ??= AssetBundle.LoadFromFile (cachedFile) : null;
	}

	public static class Caching
	{
		public static bool compressionEnabled = true;
		internal static string Folder => Path.Combine (Application.persistentDataPath, "Cache");

		public static bool ClearCache ()
		{
			if (Directory.Exists (Folder))
				Directory.Delete (Folder, true);
			return true;
		}
	}

	public class AssetBundle : Object
	{
		string[] assetNames;

		public static AssetBundle LoadFromFile (string path) =>
			File.Exists (path) ? new AssetBundle { assetNames = File.ReadAllLines (path).Where (l => l.Length > 0).ToArray () } : null;

		public string[] GetAllAssetNames () => assetNames;

		public T LoadAsset<T> (string name) where T : Object =>
			assetNames.Contains (name) ? Host.assets.GetValueOrDefault (name) as T : null;
	}
}

namespace UnityEngine.Networking
{
	public class DownloadHandler
	{
		internal AsyncOperation operation;
		public byte[] data => operation.data;
	}

	public class UnityWebRequest
	{
		string url;
		readonly AsyncOperation operation = new AsyncOperation ();

		public static UnityWebRequest Get (string uri) => new UnityWebRequest { url = uri };
		public AsyncOperation Send () => operation.Fetch (url);
		public float downloadProgress => operation.progress;
		public DownloadHandler downloadHandler => new DownloadHandler { operation = operation };
	}
}
