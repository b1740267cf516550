// Stand-in for the vendor SDK's social network sign-in and analytics: events are only logged;
// requests and invites go to the social network's stand-in (SocialNetwork).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Wellezo.Zdk
{
    // The answer of the social network to a request: its data, or an error message.
    public delegate void BFCallback(Dictionary<string, object> data, string errorMessage);

    public static class FacebookAuth
    {
        public static void SendRequestToFacebookFriends(string[] fbids, string title, string message, Dictionary<string, string> data, BFCallback callback)
        {
            string id = SocialNetwork.Send("request", fbids, title, message, data);
            if (callback != null)
                callback(new Dictionary<string, object> { { "request", id }, { "to", string.Join(",", fbids) } }, null);
        }

        public static void InviteFriends(string[] fbids, string title, string message, Action<Dictionary<string, object>, string> callback)
        {
            string id = SocialNetwork.Send("invite", fbids, title, message, null);
            string receivers = string.Join(",", fbids);
            callback(new Dictionary<string, object> { { "requestIdAndReceiverIds", id + "," + receivers }, { "justReceiverIds", receivers } }, null);
        }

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
