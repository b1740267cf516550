// Stand-in for the vendor SDK's settings: the device's maker is not Amazon here.
namespace Wellezo.Zdk
{
    public static class WellezoConstants
    {
        public static int PbrHostnameVariant { get; set; }

        public const string Amazon = "Amazon";

        public static string Manufacturer { get { return "Stand-in"; } }
    }
}
