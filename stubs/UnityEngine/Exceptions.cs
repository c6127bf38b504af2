// Stand-in for the game engine (UnityEngine): the engine's exception types that the game throws.
using System;

namespace UnityEngine
{
    public class UnityException : SystemException
    {
        public UnityException(string message) : base(message) { }
    }

    public class MissingComponentException : SystemException
    {
        public MissingComponentException(string message) : base(message) { }
    }
}
