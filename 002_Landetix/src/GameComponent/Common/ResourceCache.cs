using System;
using System.Collections.Generic;
using Landetix.Library.Resource;

namespace Landetix.GameComponent.Common
{
	/// <summary>
	/// Resources kept by path. A path that is not kept is asked of the miss handlers (at once, or
	/// through the asynchronous one), and what they hand back is kept for the next request.
	/// </summary>
	public class ResourceCache : IResourceCache
	{
		private readonly Dictionary<string, object> resources = new Dictionary<string, object>();
		private readonly List<string> cachedResourceList = new List<string>();

		public event Func<Type, string, object> OnMissingResourceRequested;

		public event Action<Type, string, Action<string, object>> OnMissingResourceRequestedAsync;

		public IList<string> CachedResourceList
		{
			get { return cachedResourceList.AsReadOnly(); }
		}

		public T GetResource<T>(string path) where T : class
		{
			object resource;
			if (resources.TryGetValue(path, out resource))
			{
				return resource as T;
			}
			if (OnMissingResourceRequested == null)
			{
				return null;
			}
			resource = OnMissingResourceRequested(typeof(T), path);
			if (resource != null)
			{
				SetResouce(path, resource);
			}
			return resource as T;
		}

		/// <summary> Hands the resource to the callback: at once when kept, else once it is loaded. </summary>
		public void GetResourceAsync<T>(string path, Action<T> callback = null) where T : class
		{
			object resource;
			if (resources.TryGetValue(path, out resource) || OnMissingResourceRequestedAsync == null)
			{
				T result = resource != null ? resource as T : GetResource<T>(path);
				if (callback != null)
				{
					callback(result);
				}
				return;
			}
			OnMissingResourceRequestedAsync(typeof(T), path, (loadedPath, loaded) =>
			{
				object kept;
				if (resources.TryGetValue(loadedPath, out kept))
				{
					loaded = kept;
				}
				else if (loaded != null)
				{
					SetResouce(loadedPath, loaded);
				}
				if (callback != null)
				{
					callback(loaded as T);
				}
			});
		}

		public void SetResouce(string path, object resource)
		{
			if (!resources.ContainsKey(path))
			{
				cachedResourceList.Add(path);
			}
			resources[path] = resource;
		}

		/// <summary> Forgets the resource and hands it back; null when it was not kept. </summary>
		public object DisposeResource(string path)
		{
			object resource;
			if (!resources.TryGetValue(path, out resource))
			{
				return null;
			}
			resources.Remove(path);
			cachedResourceList.Remove(path);
			return resource;
		}

		public void DisposeAllResources()
		{
			resources.Clear();
			cachedResourceList.Clear();
		}

		public bool HasCacheOf(string path)
		{
			return resources.ContainsKey(path);
		}
	}
}
