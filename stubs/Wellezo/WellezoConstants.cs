// Stand-in for the vendor SDK's settings.
namespace Wellezo.Zdk
{
    public static class WellezoConstants
    {
        public static int PbrHostnameVariant { get; set; }
    }
}
