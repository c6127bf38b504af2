// Stand-in for the game engine (UnityEngine): marks a field the engine's editor fills in.
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }
}
