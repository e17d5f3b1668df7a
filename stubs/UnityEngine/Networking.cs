// Stand-in for the Unity engine (UnityEngine, UnityEngine.Networking): asset bundles read from zip files of images, WWW.EscapeURL, UnityWebRequest.GetAssetBundle
// fetching http(s) with HttpClient and file:// from disk, and the bundle cache (Caching) kept under persistentDataPath/AssetBundleCache.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine {
	public struct Hash128 {
		readonly string hex;
		Hash128(string hex) { this.hex = hex; }
		// 32 hex digits, lower case; a shorter string is padded with zeros.
		public static Hash128 Parse(string hashString) =>
			new Hash128(new string((hashString ?? "").ToLowerInvariant().Select(c => Uri.IsHexDigit(c) ? c : '0').ToArray()).PadRight(32, '0').Substring(0, 32));
		public override string ToString() => hex ?? new string('0', 32);
	}

	public class AssetBundle : Object {
		string path;
		string[] names;
		readonly List<Object> loaded = new List<Object>();
		// The files of the bundles loaded now: as in Unity, a file loads once until its bundle is unloaded.
		static readonly HashSet<string> live = new HashSet<string>();
		static AssetBundle() { Host.OnReset += live.Clear; }
		internal static bool IsLoaded(string path) => live.Contains(Path.GetFullPath(path));

		// A zip whose entries are the bundle's assets; null (with Unity's error) when the file is missing or not a zip, or already loaded.
		public static AssetBundle LoadFromFile(string path) {
			if (IsLoaded(path)) {
				Debug.LogError("The AssetBundle '" + path + "' can't be loaded because another AssetBundle with the same files is already loaded.");
				return null;
			}
			try {
				using var zip = ZipFile.OpenRead(path);
				var bundle = new AssetBundle { path = path, name = Path.GetFileName(path), names = zip.Entries.Where(e => e.Name != "").Select(e => e.FullName.ToLowerInvariant()).ToArray() };
				live.Add(Path.GetFullPath(path));
				return bundle;
			}
			catch (Exception e) when (e is IOException || e is InvalidDataException || e is UnauthorizedAccessException) {
				Debug.LogError("Unable to open archive file: " + path);
				return null;
			}
		}
		public string[] GetAllAssetNames() => (string[])names.Clone();
		// By full asset name or by file name (with or without extension), ignoring case; an image entry loads as a Texture2D.
		public T LoadAsset<T>(string name) where T : Object {
			using var zip = ZipFile.OpenRead(path);
			var e = zip.Entries.FirstOrDefault(x => x.Name != "" && (x.FullName.Equals(name, StringComparison.OrdinalIgnoreCase) || x.Name.Equals(name, StringComparison.OrdinalIgnoreCase)
				|| Path.GetFileNameWithoutExtension(x.Name).Equals(name, StringComparison.OrdinalIgnoreCase)));
			// Only images load in this stub: asking for a type a Texture2D is not, such as a
			// GameObject, gives null, whereas Unity loads the asset of that type.
			if (e == null || !typeof(T).IsAssignableFrom(typeof(Texture2D))) return null;
			using var s = e.Open();
			var bytes = new MemoryStream();
			s.CopyTo(bytes);
			var tex = Texture2D.FromImage(bytes.ToArray(), Path.GetFileNameWithoutExtension(e.Name));
			if (tex != null) loaded.Add(tex);
			return tex as T;
		}
		public void Unload(bool unloadAllLoadedObjects) {
			if (unloadAllLoadedObjects) foreach (var o in loaded) DestroyImmediate(o);
			loaded.Clear();
			live.Remove(Path.GetFullPath(path));
			DestroyImmediate(this);
		}
	}

	public static class WWW {
		public static string EscapeURL(string s) => System.Net.WebUtility.UrlEncode(s);
	}

	public static class Caching {
		internal static string Folder => Path.Combine(Application.persistentDataPath, "AssetBundleCache");
		internal static string PathFor(string url, Hash128 hash) => Path.Combine(Folder, Uri.EscapeDataString(url) + "@" + hash);
		public static bool IsVersionCached(string url, Hash128 hash) => File.Exists(PathFor(url, hash));
		// Like Unity, a cached bundle still loaded, or a download still in flight, is kept, and the answer is then false.
		public static bool ClearCache() {
			bool all = true;
			if (Directory.Exists(Folder))
				foreach (var file in Directory.GetFiles(Folder)) {
					if (AssetBundle.IsLoaded(file) || Networking.UnityWebRequest.InFlight(file)) all = false;
					else File.Delete(file);
				}
			return all;
		}
	}
}

namespace UnityEngine.Networking {
	public class DownloadHandler { }

	public class DownloadHandlerAssetBundle : DownloadHandler {
		internal volatile string file;
		AssetBundle bundle;
		public AssetBundle assetBundle => bundle ??= file != null ? AssetBundle.LoadFromFile(file) : null;
	}

	public class UnityWebRequest : IDisposable {
		static readonly HttpClient http = new HttpClient();
		static readonly List<(UnityWebRequest, AsyncOperation)> running = new List<(UnityWebRequest, AsyncOperation)>();
		static UnityWebRequest() {
			Host.OnFrame += () => {
				// requests complete in the order they were sent, so that a run is repeatable whatever the threads' timing
				bool earlierRunning = false;
				foreach (var (r, op) in running.ToArray()) {
					op.progress = r.downloadProgress;
					// as in Unity, a downloaded bundle is loaded when its request completes
					if (r.isDone && !earlierRunning) { running.Remove((r, op)); _ = r.handler.assetBundle; op.Complete(); }
					else earlierRunning = true;
				}
			};
			Host.OnReset += running.Clear;
		}
		// The file (or part file) that a request not yet completed writes into the cache: its bundle loads when the request completes.
		internal static bool InFlight(string file) => running.Any(r => Path.GetFullPath(file).StartsWith(Path.GetFullPath(Caching.PathFor(r.Item1.url, r.Item1.hash))));

		readonly Hash128 hash;
		readonly DownloadHandlerAssetBundle handler = new DownloadHandlerAssetBundle();
		readonly CancellationTokenSource cancel = new CancellationTokenSource();
		volatile bool done, networkError;
		volatile string errorText;
		long received, total = -1, code;
		public string url { get; }
		UnityWebRequest(string url, Hash128 hash) { this.url = url; this.hash = hash; }

		/// <summary>
		/// The crc is ignored here; Unity fails the request when a nonzero crc does not match the
		/// bundle.
		/// </summary>
		public static UnityWebRequest GetAssetBundle(string uri, Hash128 hash, uint crc) => new UnityWebRequest(uri, hash);
		public DownloadHandler downloadHandler => handler;
		public bool isDone => done;
		public bool isNetworkError => networkError;
		public bool isHttpError => Interlocked.Read(ref code) >= 400;
		public string error => errorText;
		public float downloadProgress {
			get {
				if (done) return errorText == null ? 1f : 0f;
				long t = Interlocked.Read(ref total);
				return t > 0 ? (float)Interlocked.Read(ref received) / t : 0f;
			}
		}

		// A version already in the cache is served from it at once; otherwise the fetch runs in the background and the returned
		// operation completes on the first frame after it and the requests sent before it end (the bundle is then in the cache).
		public AsyncOperation Send() {
			var op = new AsyncOperation();
			string cached = Caching.PathFor(url, hash);
			if (File.Exists(cached)) { handler.file = cached; done = true; _ = handler.assetBundle; op.Complete(); return op; }
			running.Add((this, op));
			Task.Run(() => Fetch(cached));
			return op;
		}

		async Task Fetch(string cached) {
			try {
				var uri = new Uri(url);
				byte[] data;
				if (uri.IsFile) {
					if (!File.Exists(uri.LocalPath)) { Fail("Cannot connect to destination host"); return; }
					data = await File.ReadAllBytesAsync(uri.LocalPath, cancel.Token);
				}
				else {
					using var resp = await http.GetAsync(uri, HttpCompletionOption.ResponseHeadersRead, cancel.Token);
					Interlocked.Exchange(ref code, (long)resp.StatusCode);
					if (!resp.IsSuccessStatusCode) { errorText = "HTTP/1.1 " + (int)resp.StatusCode + " " + resp.ReasonPhrase; return; }
					Interlocked.Exchange(ref total, resp.Content.Headers.ContentLength ?? -1);
					using var body = await resp.Content.ReadAsStreamAsync(cancel.Token);
					var mem = new MemoryStream();
					var buf = new byte[81920];
					for (int n; (n = await body.ReadAsync(buf, cancel.Token)) > 0;) { mem.Write(buf, 0, n); Interlocked.Add(ref received, n); }
					data = mem.ToArray();
				}
				try { using var zip = new ZipArchive(new MemoryStream(data)); }
				catch (InvalidDataException) { errorText = "Failed to decompress data for the AssetBundle '" + url + "'."; return; }
				Directory.CreateDirectory(Caching.Folder);
				File.WriteAllBytes(cached + ".part", data);
				File.Move(cached + ".part", cached, true);
				handler.file = cached;
			}
			catch (OperationCanceledException) when (cancel.IsCancellationRequested) { errorText = "Request aborted"; }
			catch (HttpRequestException e) { Fail(e.HttpRequestError == HttpRequestError.NameResolutionError ? "Cannot resolve destination host" : "Cannot connect to destination host"); }
			catch (TaskCanceledException) { Fail("Request timeout"); }
			catch (Exception e) { Fail(e.Message); }
			finally { done = true; }
		}
		void Fail(string message) { networkError = true; errorText = message; }

		public void Dispose() { if (!done) cancel.Cancel(); }
	}
}
