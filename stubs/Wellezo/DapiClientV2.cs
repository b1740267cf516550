// Stand-in for the vendor SDK's API client: the session the player has on the social network,
// while the social network's stand-in says the player is connected there.
using System.Collections.Generic;

namespace Wellezo.Zdk
{
    // The social networks a session can be on.
    public static class ZDKSNID
    {
        public const int FB = 1;
    }

    public class DapiSession
    {
        public int SnId { get; internal set; }

        public string UserId { get; internal set; }

        public string SessionToken { get; internal set; }
    }

    public class DapiClientV2
    {
        public static readonly DapiClientV2 Singleton = new DapiClientV2();

        public DapiSession CurrentSessionObject
        {
            get
            {
                Dictionary<string, object> me = SocialNetwork.Me;
                string id = me == null ? null : me.GetOrDefault<string>("id", null);
                return id == null ? null : new DapiSession { SnId = ZDKSNID.FB, UserId = id, SessionToken = "token-" + id };
            }
        }
    }

    public static class WellezoDebug
    {
        public static void Log(string message)
        {
            UnityEngine.Debug.Log("Wellezo: " + message);
        }
    }
}
