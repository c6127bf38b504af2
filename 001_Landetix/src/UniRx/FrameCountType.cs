#if UNITY_METRO || (UNITY_WSA && NET_STANDARD_2_0)

#else
using System.Threading;
#endif

namespace UniRx
{
    // for Timer.Period/One
    public enum FrameCountType
    {
        Update,
        FixedUpdate,
        EndOfFrame,
    }
}
