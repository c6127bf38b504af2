// Stand-in for the game engine (UnityEngine): marks a member the engine's editor fills in. The game
// puts it on properties too (AlertDialog, Rmc3DRoot, TorchView3DRoot), so it is not limited to fields.
using System;

namespace UnityEngine
{
    public sealed class SerializeField : Attribute { }
}
