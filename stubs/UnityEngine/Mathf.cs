// Stand-in for the engine's UnityEngine.Mathf: the maths helpers scripts call.
namespace UnityEngine
{
    public static class Mathf
    {
        public static int Min(int a, int b)
        {
            return a < b ? a : b;
        }

        public static int Max(int a, int b)
        {
            return a > b ? a : b;
        }

        public static int CeilToInt(float value)
        {
            return (int)System.Math.Ceiling(value);
        }

        public static int FloorToInt(float value)
        {
            return (int)System.Math.Floor(value);
        }

        public static int Clamp(int value, int min, int max)
        {
            return value < min ? min : value > max ? max : value;
        }
    }
}
