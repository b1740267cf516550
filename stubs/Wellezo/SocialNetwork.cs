// Stand-in for the social network as the vendor's SDK reaches it: social.json of the service
// folder keeps who the player is there ("me": {"id", "name"}; no "me", not connected), the
// player's friends ("friends": [{"id", "name", "playerId", "appUser", "level", "apps": [...]}]),
// the app requests sent to the player ("apprequests": [{"id", "from": {"id"}, "created_time",
// "data"}]) and the requests and invites the player sends ("sent": [...]).
using System;
using System.Collections.Generic;
using System.Linq;

namespace Wellezo.Zdk
{
    public static class SocialNetwork
    {
        private const string FileName = "social.json";

        public static Dictionary<string, object> Me
        {
            get { return ServiceFolder.ReadObject(FileName).GetDictionary("me"); }
        }

        public static List<Dictionary<string, object>> Friends
        {
            get { return ServiceFolder.ReadObject(FileName).GetList<Dictionary<string, object>>("friends"); }
        }

        public static List<Dictionary<string, object>> AppRequests
        {
            get { return ServiceFolder.ReadObject(FileName).GetList<Dictionary<string, object>>("apprequests"); }
        }

        public static bool DeleteAppRequest(string requestId)
        {
            Dictionary<string, object> state = ServiceFolder.ReadObject(FileName);
            List<object> requests = state.GetList<object>("apprequests");
            int removed = requests.RemoveAll(r => r is Dictionary<string, object> d && d.GetOrDefault<string>("id", null) == requestId);
            state["apprequests"] = requests;
            ServiceFolder.WriteObject(FileName, state);
            return removed > 0;
        }

        // Records what the player sent to whom; returns the id it is kept under.
        public static string Send(string kind, string[] to, string title, string message, Dictionary<string, string> data)
        {
            Dictionary<string, object> state = ServiceFolder.ReadObject(FileName);
            List<object> sent = state.GetList<object>("sent");
            string id = "req" + (sent.Count + 1);
            sent.Add(new Dictionary<string, object>
            {
                { "id", id }, { "kind", kind }, { "to", to.Cast<object>().ToList() }, { "title", title }, { "message", message },
                { "data", data == null ? null : data.ToDictionary(d => d.Key, d => (object)d.Value) },
            });
            state["sent"] = sent;
            ServiceFolder.WriteObject(FileName, state);
            return id;
        }
    }
}
