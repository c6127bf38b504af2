/*
 * Holds loaded objects in a cache keyed by path, and they can be fetched synchronously or through
 * a callback, stored, checked, or disposed one at a time or all at once. Both missing-resource
 * events carry the requested type and path. The synchronous event returns an object, and the
 * asynchronous one passes a callback that takes a path and an object.
 */
using System;
using System.Collections.Generic;

namespace Landetix.Library.Resource 
{
    public interface IResourceCache
    {
        event Func<Type, string, object> OnMissingResourceRequested;
        event Action<Type, string, Action<string, object>> OnMissingResourceRequestedAsync;

        IList<string> CachedResourceList { get; }

        T GetResource <T> (string path) where T : class;
        void GetResourceAsync <T> (string path, Action<T> callback = null) where T : class;
        void SetResouce (string path, object resource);

        object DisposeResource (string path);

        void DisposeAllResources ();

        bool HasCacheOf (string path);
    }
}
