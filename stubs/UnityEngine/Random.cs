// Stand-in for the game engine (UnityEngine): the engine's random number source; setting seed
// makes the sequence repeat.
namespace UnityEngine
{
    public static class Random
    {
        static System.Random source = new System.Random();
        static int currentSeed;

        public static int seed
        {
            get => currentSeed;
            set { currentSeed = value; source = new System.Random(value); }
        }

        // A number in [0, 1], both ends included.
        public static float value => (float)(source.Next(0, 16777217) / 16777216.0);

        // A float in [min, max], both ends included.
        public static float Range(float min, float max) => min + (max - min) * value;

        // An int in [min, max), max excluded; when max <= min, min is returned.
        public static int Range(int min, int max) => max <= min ? min : source.Next(min, max);
    }
}
