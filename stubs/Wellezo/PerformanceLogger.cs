// Stand-in for the vendor SDK's network performance logger: it logs what it is told.
using UnityEngine;

namespace Wellezo.Zdk.PerfLog
{
    public class PerformanceLogger
    {
        private static readonly PerformanceLogger _instance = new PerformanceLogger();

        public static PerformanceLogger getInstance()
        {
            return _instance;
        }

        public void updateExperimentVariant(int variant)
        {
            Debug.Log("PerformanceLogger: reporting variant " + variant);
        }
    }
}
