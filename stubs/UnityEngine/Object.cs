// Stand-in for the game engine (UnityEngine): the base of every engine object.
namespace UnityEngine
{
    public class Object
    {
        public string name { get; set; }

        public static implicit operator bool(Object o) => o is object;
    }
}
