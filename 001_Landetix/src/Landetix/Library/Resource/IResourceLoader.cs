/*
 * Loads an object by type and path, and is told when resources are disposed.
 */
using System;

namespace Landetix.Library.Resource
{
    public interface IResourceLoader 
    {
        object LoadResource (Type type, string path);

        void OnResourceDisposed (object resource);

        void OnAllResourcesDisposed ();
    }
}
