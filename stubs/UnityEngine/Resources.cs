// A plain stand-in for the Unity engine, not the real one: loads the text assets under the Resources folder, and the assets the host
// puts at a path (EngineHost.SetAsset, for a prefab a test builds); every other asset is absent.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static class Resources
	{
		static readonly string[] textExtensions = { ".txt", ".html", ".htm", ".xml", ".bytes", ".json", ".csv", ".yaml", ".fnt" };
		static readonly Dictionary<string, TextAsset> loaded = new Dictionary<string, TextAsset>(StringComparer.OrdinalIgnoreCase);
		internal static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);

		public static Object Load(string path) { return Load(path, typeof(Object)); }

		/// <summary>An asset the host put at that path (a prefab asked for by a component type gives that component), or the TextAsset
		/// for a text file at that path (no extension, any case) under EngineHost.ResourcesFolder; otherwise null.</summary>
		public static Object Load(string path, Type systemTypeInstance)
		{
			Object placed;
			if (assets.TryGetValue(path, out placed) && placed != null)
			{
				GameObject prefab = placed as GameObject;
				return systemTypeInstance.IsInstanceOfType(placed) ? placed : prefab != null && typeof(Component).IsAssignableFrom(systemTypeInstance) ? prefab.GetComponent(systemTypeInstance) : null;
			}
			if (!systemTypeInstance.IsAssignableFrom(typeof(TextAsset))) return null;
			TextAsset asset;
			if (loaded.TryGetValue(path, out asset) && asset != null) return asset;
			string file = FindFile(path);
			if (file == null) return null;
			return loaded[path] = new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileNameWithoutExtension(file) };
		}

		public static ResourceRequest LoadAsync(string path) { return LoadAsync(path, typeof(Object)); }

		/// <summary>Done at once; the asset is what Load gives.</summary>
		public static ResourceRequest LoadAsync(string path, Type type) { return EngineHost.FinishedRequest(Load(path, type)); }

		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { isDone = true }; }

		public static void UnloadAsset(Object assetToUnload) { }

		/// <summary>Like FindObjectsOfType, inactive GameObjects included.</summary>
		public static Object[] FindObjectsOfTypeAll(Type type) { return EngineHost.FindObjects(type, true); }

		static string FindFile(string path)
		{
			string folder = EngineHost.ResourcesFolder;
			if (folder == null) return null;
			string[] parts = path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
			for (int i = 0; i < parts.Length - 1 && folder != null; i++)
			{
				folder = Directory.GetDirectories(folder).FirstOrDefault(d => string.Equals(Path.GetFileName(d), parts[i], StringComparison.OrdinalIgnoreCase));
			}
			if (folder == null || parts.Length == 0) return null;
			return Directory.GetFiles(folder).FirstOrDefault(f => string.Equals(Path.GetFileNameWithoutExtension(f), parts[parts.Length - 1], StringComparison.OrdinalIgnoreCase)
				&& textExtensions.Contains(Path.GetExtension(f).ToLowerInvariant()));
		}

		internal static void Reset() { loaded.Clear(); assets.Clear(); }
	}

	public class TextAsset : Object
	{
		readonly byte[] data;

		internal TextAsset(byte[] data) { this.data = data; }

		/// <summary>The bytes read as UTF-8 (a byte order mark is dropped).</summary>
		public string text { get { using (var reader = new StreamReader(new MemoryStream(data), System.Text.Encoding.UTF8, true)) return reader.ReadToEnd(); } }
	}
}
