/*
 * Declares a coroutine-based loader that takes master full names and reports back through a string
 * HashSet callback.
 */
using System.Collections.Generic;

namespace TeldaRel.AssetBundle
{
    public interface IMasterDataAssetLoader
    {
        System.Collections.IEnumerator LoadMastersRoutine(string[] targetMasterFullNames, System.Action<System.Collections.Generic.HashSet<string>> callback);
    }
}
