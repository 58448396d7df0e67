// Stand-in for Unity's WWW, AssetBundle and Caching: local files only, cached under persistentDataPath.
using System;
using System.IO;

namespace UnityEngine
{
	public class WWW : IDisposable
	{
		const int Frames = 3;
		readonly string url, cached;
		readonly int startFrame;
		string failure;
		AssetBundle bundle;

		WWW(string url, int version)
		{
			this.url = url;
			cached = Caching.PathFor(url, version);
			// A version already in the cache is read at once; a download takes a few frames.
			startFrame = File.Exists(cached) ? Engine.frameCount - Frames : Engine.frameCount;
		}

		public static WWW LoadFromCacheOrDownload(string url, int version)
		{
			return new WWW(url, version);
		}

		/// <summary>
		/// Progress counts frames since the request and reaches 1 after three, unlike Unity, where
		/// it follows the bytes received.
		/// </summary>
		public float progress { get { return Math.Min(1f, (Engine.frameCount - startFrame) / (float)Frames); } }

		public bool isDone
		{
			get
			{
				if (progress < 1 || bundle != null || failure != null)
				{
					return progress >= 1;
				}
				string source = url.StartsWith("file://") ? new Uri(url).LocalPath : url;
				if (File.Exists(cached))
				{
					bundle = new AssetBundle(cached);
				}
				else if (File.Exists(source))
				{
					Directory.CreateDirectory(Path.GetDirectoryName(cached));
					File.Copy(source, cached);
					bundle = new AssetBundle(cached);
				}
				else
				{
					failure = "Couldn't open file " + source;
				}
				return true;
			}
		}

		public string error { get { return isDone ? failure : null; } }
		public AssetBundle assetBundle { get { return isDone ? bundle : null; } }

		public void Dispose()
		{
			// Dispose only drops the bundle here; Unity's also aborts a running download.
			bundle = null;
		}
	}

	public class AssetBundle : Object
	{
		readonly string file;
		Object asset;

		internal AssetBundle(string file)
		{
			this.file = file;
		}

		public Object mainAsset { get { return asset ??= destroyed ? null : Resources.ReadAsset(file, typeof(Object), null); } }

		public void Unload(bool unloadAllLoadedObjects)
		{
			if (unloadAllLoadedObjects)
			{
				Destroy(asset);
			}
			destroyed = true;
		}
	}

	public static class Caching
	{
		public static bool IsVersionCached(string url, int version)
		{
			return File.Exists(PathFor(url, version));
		}

		internal static string PathFor(string url, int version)
		{
			return Path.Combine(Application.persistentDataPath, "Cache", version + "_" + Path.GetFileName(url));
		}
	}
}
