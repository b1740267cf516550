// Stand-in for the vendor SDK's social network sign-in and analytics: events are only logged.
using UnityEngine;

namespace Wellezo.Zdk
{
    public static class FacebookAuth
    {
        public static void LogEvent(string eventName)
        {
            Debug.Log("FacebookAuth: event " + eventName);
        }

        public static void LogPurchase(float price)
        {
            Debug.Log("FacebookAuth: purchase " + price);
        }
    }
}
