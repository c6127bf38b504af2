// Stand-in for the game engine (UnityEngine): the memory profiler, answered from this process's
// garbage-collected heap (the engine's native heap is not here).
using System;

namespace UnityEngine
{
    public sealed class Profiler
    {
        public static uint usedHeapSize => (uint)Math.Min(uint.MaxValue, GC.GetTotalMemory(false));
        public static uint GetMonoUsedSize() => (uint)Math.Min(uint.MaxValue, GC.GetTotalMemory(false));
        public static uint GetMonoHeapSize() => (uint)Math.Min(uint.MaxValue, Environment.WorkingSet);
        public static uint GetTotalAllocatedMemory() => GetMonoUsedSize();
        public static uint GetTotalReservedMemory() => GetMonoHeapSize();
        public static uint GetTotalUnusedReservedMemory() => GetTotalReservedMemory() - Math.Min(GetTotalReservedMemory(), GetTotalAllocatedMemory());
    }
}
