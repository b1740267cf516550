// Stand-in for the engine's UnityEngine.Color: a colour, kept and drawn nowhere.
namespace UnityEngine
{
    public struct Color
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public static Color black
        {
            get { return new Color(0f, 0f, 0f); }
        }

        public Color(float r, float g, float b, float a = 1f)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }
    }
}
