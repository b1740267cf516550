// Stand-in for the vendor's runtime-settings service (ZRT): the settings are read from zrt.json
// of the service folder.
using System.Collections.Generic;
using Wellezo.Zdk;

namespace Wellezo.Core.Zrt
{
    public static class ZrtService
    {
        public static Dictionary<string, object> FetchValues()
        {
            return ServiceFolder.ReadObject("zrt.json");
        }
    }
}
