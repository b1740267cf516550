// Stand-in for the vendor's experiment service: the variants are read from experiments.json of
// the service folder, an object of experiment names and variant numbers.
using System;
using System.Collections.Generic;

namespace Wellezo.Zdk
{
    public static class ExperimentService
    {
        public static Dictionary<string, int> FetchVariants(long playerId)
        {
            var variants = new Dictionary<string, int>();
            foreach (KeyValuePair<string, object> entry in ServiceFolder.ReadObject("experiments.json"))
                if (entry.Value is long variant)
                    variants[entry.Key] = (int)variant;
            return variants;
        }
    }
}
