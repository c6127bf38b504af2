// Stand-in for the game engine (UnityEngine): marks a field the engine's editor fills in.
using System;

namespace UnityEngine
{
    // As the engine's own, it may stand on any member (the engine reads it on fields only).
    public sealed class SerializeField : Attribute { }
}
