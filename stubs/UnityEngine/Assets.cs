// Stand-in for Unity's assets and loading (Unity engine): WWW, AssetBundle, Resources, TextAsset, Texture, audio.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; }
	}

	public sealed class AssetBundleRequest : AsyncOperation
	{
		public Object asset { get; internal set; }
	}

	public class TextAsset : Object
	{
		public TextAsset(string text) { this.text = text; }
		public string text { get; }
	}

	public class Texture : Object {}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height) {}
	}

	public sealed class AudioClip : Object {}

	public class AudioSource : Behaviour
	{
		public float volume { get; set; } = 1f;
		public bool loop { get; set; }
		public AudioClip clip { get; set; }
		// Nothing is heard: the host's log says what plays
		public void Play() { Console.Out.WriteLine("[music] " + clip?.name); }
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume) { Console.Out.WriteLine("[sound] " + clip?.name + " " + volume); }
	}

	// A bundle is a folder; art and sound are missing, so textures and clips are blank placeholders of the asked name.
	public class AssetBundle : Object
	{
		readonly string folder;

		internal AssetBundle(string folder)
		{
			this.folder = folder;
			name = Path.GetFileName(folder);
		}

		/// <summary>
		/// Any name gives a texture or other non-text asset here, where Unity gives a null asset
		/// for a name the bundle lacks.
		/// </summary>
		public AssetBundleRequest LoadAssetAsync<T>(string name)
		{
			Object asset;
			if (typeof(T) == typeof(TextAsset)) {
				var file = Resources.FindFile(Path.Combine(folder, name), false);
				asset = file == null ? null : new TextAsset(File.ReadAllText(file)) { name = name };
			}
			else if (typeof(T) == typeof(Texture2D) || typeof(T) == typeof(Texture)) asset = new Texture2D(1, 1) { name = name };
			else {
				asset = (Object)Activator.CreateInstance(typeof(T), true);
				asset.name = name;
			}
			return new AssetBundleRequest { asset = asset, isDone = true };
		}
	}

	// file:// reads the disk (a folder is an asset bundle); http(s) is answered by GameServers, else fails as with no network. Done after a frame.
	public class WWW : IDisposable
	{
		readonly int doneFrame;

		public WWW(string url)
		{
			this.url = url;
			doneFrame = Player.frameCount + 1;
			if (url.StartsWith("file://")) {
				var path = url.Substring(7);
				if (Directory.Exists(path)) assetBundle = new AssetBundle(path);
				else if (File.Exists(path)) text = File.ReadAllText(path);
				else error = "Couldn't open file " + path;
			}
			else if (GameServers.TryAnswer(url, null, out var answer)) text = answer;
			else error = "Could not resolve host";
		}

		/// <summary>
		/// The version is ignored here; Unity compares it with the cached bundle's to decide
		/// whether to download again.
		/// </summary>
		public static WWW LoadFromCacheOrDownload(string url, int version) { return new WWW(url); }

		public string url { get; }
		public string error { get; }
		public string text { get; }
		public AssetBundle assetBundle { get; }
		public Texture2D texture { get { return new Texture2D(1, 1) { name = Path.GetFileNameWithoutExtension(url) }; } }
		public bool isDone { get { return Player.frameCount >= doneFrame; } }
		// Unity frees the download's native buffers; the loaded asset bundle stays
		public void Dispose() { }
	}

	public static class Resources
	{
		internal static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
		static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();

		// <dataPath>/Resources/<path>.*: a .prefab (component class names, one a line) gives a template GameObject, another file a TextAsset.
		public static T Load<T>(string path) where T : Object
		{
			bool prefab = typeof(T) == typeof(GameObject) || typeof(Component).IsAssignableFrom(typeof(T));
			var file = FindFile(Path.Combine(Application.dataPath, "Resources", path), prefab);
			if (file == null) return null;
			if (!cache.TryGetValue(file, out var asset)) {
				if (prefab) {
					var go = new GameObject(Path.GetFileNameWithoutExtension(file), true);
					foreach (var line in File.ReadAllLines(file))
						if (line.Trim().Length > 0) go.AddComponent(FindType(line.Trim()));
					asset = go;
				}
				else asset = new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) };
				cache[file] = asset;
			}
			if (asset is GameObject g && typeof(T) != typeof(GameObject)) return g.GetComponent<T>();
			return asset as T;
		}

		/// <summary>
		/// Nothing is unloaded here; Unity frees the unused assets.
		/// </summary>
		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { isDone = true }; }

		// The file <path> or <path>.<ext>: a .prefab or not, as asked.
		internal static string FindFile(string path, bool prefab)
		{
			var dir = Path.GetDirectoryName(path);
			if (!Directory.Exists(dir)) return null;
			var stem = Path.GetFileName(path);
			foreach (var f in Directory.GetFiles(dir)) {
				var n = Path.GetFileName(f);
				if (n != stem && !(Path.GetFileNameWithoutExtension(n) == stem)) continue;
				if (n.EndsWith(".meta")) continue;
				if (n.EndsWith(".prefab") == prefab) return f;
			}
			return null;
		}

		static Type FindType(string name)
		{
			if (types.TryGetValue(name, out var t)) return t;
			foreach (var asm in AppDomain.CurrentDomain.GetAssemblies()) {
				t = asm.GetType(name);
				if (t == null)
					foreach (var c in asm.GetTypes())
						if (c.Name == name && typeof(Component).IsAssignableFrom(c)) { t = c; break; }
				if (t != null) break;
			}
			if (t == null) throw new UnityException("Unknown component in prefab: " + name);
			return types[name] = t;
		}
	}
}
