// Stand-in for the game engine (UnityEngine): a data asset of the game's own type.
namespace UnityEngine
{
    public class ScriptableObject : Object
    {
    }
}
