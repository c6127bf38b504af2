// Stand-in for the game engine (UnityEngine): asset bundles. There is no bundle format here: a bundle
// opens for any file that exists, and answers for its assets with the same blank placeholders as
// Resources does (the game's art is not part of the source).
using System.IO;

namespace UnityEngine
{
    public sealed class AssetBundle : Object
    {
        bool m_Unloaded;

        public static AssetBundle LoadFromFile(string path)
            => File.Exists(path) ? new AssetBundle { name = Path.GetFileNameWithoutExtension(path) } : null;

        public Object LoadAsset(string name) => LoadAsset(name, typeof(Object));

        public Object LoadAsset(string name, System.Type type)
            => m_Unloaded ? null : Resources.Load(Path.ChangeExtension(name, null), type);

        public T LoadAsset<T>(string name) where T : Object => LoadAsset(name, typeof(T)) as T;

        public void Unload(bool unloadAllLoadedObjects) => m_Unloaded = true;
    }
}
