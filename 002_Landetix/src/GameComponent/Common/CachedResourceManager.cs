using System;
using System.Collections.Generic;
using Landetix.Library.Resource;
using TeldaRel;
using UnityEngine;

namespace Landetix.GameComponent.Common
{
	/// <summary>
	/// The game's one resource cache. Resources it does not hold are loaded from the game's
	/// resources by their path (the file extension left off): at once, or, for the asynchronous
	/// requests, a few a frame from a queue that can be suspended or emptied.
	/// </summary>
	public class CachedResourceManager : Singleton<CachedResourceManager>, IResourceLoader
	{
		/// <summary> Asynchronous loads done in one frame. </summary>
		private const int LoadsPerFrame = 4;

		private struct Request
		{
			public Type Type;
			public string Path;
			public Action<string, object> Callback;
		}

		private readonly Queue<Request> queue = new Queue<Request>();

		private ResourceCache resourceCache;

		private bool suspended;

		public IResourceCache ResourceCache
		{
			get
			{
				if (resourceCache == null)
				{
					resourceCache = new ResourceCache();
					resourceCache.OnMissingResourceRequested += LoadResource;
					resourceCache.OnMissingResourceRequestedAsync += (type, path, callback) => queue.Enqueue(new Request { Type = type, Path = path, Callback = callback });
				}
				return resourceCache;
			}
		}

		public void SuspendLoading()
		{
			suspended = true;
		}

		public void ResumeLoading()
		{
			suspended = false;
		}

		/// <summary> Drops the asynchronous requests still waiting; their callbacks are not called. </summary>
		public void DisposeAllQueue()
		{
			queue.Clear();
		}

		public void DisposeResource(string path)
		{
			object resource = ResourceCache.DisposeResource(path);
			if (resource != null)
			{
				OnResourceDisposed(resource);
			}
		}

		public void DisposeAllResource()
		{
			ResourceCache.DisposeAllResources();
			OnAllResourcesDisposed();
		}

		private void Update()
		{
			for (int i = 0; i < LoadsPerFrame && !suspended && queue.Count > 0; i++)
			{
				Request request = queue.Dequeue();
				request.Callback(request.Path, LoadResource(request.Type, request.Path));
			}
		}

		public object LoadResource(Type type, string path)
		{
			string resourcePath = System.IO.Path.ChangeExtension(path, null);
			UnityEngine.Object resource = Resources.Load(resourcePath, typeof(UnityEngine.Object).IsAssignableFrom(type) ? type : typeof(UnityEngine.Object));
			if (resource == null)
			{
				Debug.LogWarning("CachedResourceManager: no resource at " + path);
			}
			return resource;
		}

		public void OnResourceDisposed(object resource)
		{
			UnityEngine.Object asset = resource as UnityEngine.Object;
			if (asset != null && !(asset is GameObject))
			{
				Resources.UnloadAsset(asset);
			}
		}

		public void OnAllResourcesDisposed()
		{
			Resources.UnloadUnusedAssets();
		}
	}
}
