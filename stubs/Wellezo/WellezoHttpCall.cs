// Stand-in for the vendor SDK's HTTP call to outside services. Nothing goes on the network: the
// social network's graph calls (GET <user>/apprequests, DELETE <request>) are answered by its
// stand-in (SocialNetwork); any other address answers 404.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace HTTP
{
    public class Response
    {
        public int status;
        public string Text;
    }

    public class Request
    {
        public Response response;
    }
}

namespace Wellezo
{
    public class WellezoHttpCall : MonoBehaviour
    {
        private const string Graph = "graph.facebook.com/";

        public void ZGCallExternalEncodedPayload(string url, string payload, string method, Action<HTTP.Request> callback)
        {
            callback(new HTTP.Request { response = Answer(url, method) });
        }

        private static HTTP.Response Answer(string url, string method)
        {
            int start = url.IndexOf(Graph, StringComparison.Ordinal);
            if (start < 0)
                return new HTTP.Response { status = 404, Text = string.Empty };
            string[] path = url.Substring(start + Graph.Length).Split('?')[0].Split('/');
            // path[0] is the API's version.
            if (method == "GET" && path.Length == 3 && path[2] == "apprequests")
            {
                var body = new Dictionary<string, object> { { "data", Zdk.SocialNetwork.AppRequests } };
                return new HTTP.Response { status = 200, Text = Zdk.ZMiniJSON.Json.Serialize(body) };
            }
            if (method == "DELETE" && path.Length == 2 && Zdk.SocialNetwork.DeleteAppRequest(path[1]))
                return new HTTP.Response { status = 200, Text = "true" };
            return new HTTP.Response { status = 404, Text = string.Empty };
        }
    }
}
