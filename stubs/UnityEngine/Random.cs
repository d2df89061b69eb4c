// Stand-in for UnityEngine's Random: a seedable generator giving Range (int, max exclusive; float, max inclusive) and value.
namespace UnityEngine
{
    public sealed class Random
    {
        static int seedValue = System.Environment.TickCount;
        static System.Random rng = new System.Random(seedValue);

        public static int seed
        {
            get { return seedValue; }
            set { seedValue = value; rng = new System.Random(value); }
        }

        public static float value { get { return (float)rng.NextDouble(); } }

        public static int Range(int min, int max)
        {
            return max > min ? rng.Next(min, max) : min;
        }

        public static float Range(float min, float max)
        {
            return min + (float)rng.NextDouble() * (max - min);
        }
    }
}
