// Stand-in for UnityEngine's asset types, Resources and AssetBundle: text assets come from the files under Resources,
// art the project does not ship comes back as a blank placeholder (the engine is not available here).
using System;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public enum TextureFormat { RGB24 = 3 }

	public class Texture : Object { }

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height) { }
		public Texture2D(int width, int height, TextureFormat format, bool mipChain) { }
	}

	public sealed class Sprite : Object { }

	public sealed class AudioClip : Object
	{
		public float length { get { return 0f; } }
	}

	public sealed class TextAsset : Object
	{
		internal TextAsset(byte[] data) { text = Encoding.UTF8.GetString(data).TrimStart('\uFEFF'); }
		public string text { get; private set; }
	}

	public static class Resources
	{
		static readonly string[] textExtensions = { ".json", ".txt", ".bytes", ".csv", ".xml" };

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

		static Object Load(string path, Type type)
		{
			if (path == null) return null;
			string root = Path.Combine(AppContext.BaseDirectory, "Resources");
			if (type.IsAssignableFrom(typeof(TextAsset)))
				foreach (string ext in textExtensions)
				{
					string file = Path.Combine(root, path + ext);
					if (File.Exists(file)) return new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileName(path) };
				}
			Object art = Placeholder(type);
			if (art != null) art.name = path;
			return art;
		}

		static Object Placeholder(Type type)
		{
			// An untyped load that found no text is taken for a picture, the usual untyped art.
			if (type == typeof(Object) || type == typeof(Texture) || type == typeof(Texture2D)) return new Texture2D(1, 1);
			if (type == typeof(Sprite)) return new Sprite();
			if (type == typeof(AudioClip)) return new AudioClip();
			return null;
		}
	}

	// Asset bundles are never downloaded here, so a bundle holds no asset.
	public sealed class AssetBundle : Object
	{
		public Object LoadAsset(string name) { return null; }
	}
}
