/*
 * Builds a request record from a parsed request dictionary, and decodes its JSON "data" string
 * into a dictionary that GetData reads. Missing keys are gathered in a static string and logged
 * once at the end. A "sendkey" in the data triggers a click-tracking call.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Wellezo.Zdk;

using Wellezo.Zdk.ZMiniJSON;


public class FacebookRequestObject
{
		public string id;
		public long timestamp;
		public string fromId;
		public IDictionary data;
		
		/// <summary>
		/// Static, so the constructor resets it first; each missing key appends an entry such as
		/// "key=from ".
		/// </summary>
		private static string sError = string.Empty;
		
		public string RequestType
		{
			get { return GetData<string>("type"); }
		}
		
		private static T GetRequestValue<T>(IDictionary request, string key) where T : class
		{
			if(request.Contains(key))
			{
				return request[key] as T;
			}
			else
			{
				sError += "key=" + key + " ";
				return null; 
			}
		}
		
		public T GetData<T>(string key) where T : class
		{			
			if(data == null)
			{
				return null;
			}
			else if(data.Contains(key))
			{
				// The "as T" cast gives null for a value of another type, so it looks the same as
				// a missing key.
				return data[key] as T;
			}
			return null;
		}
		
		public FacebookRequestObject(IDictionary request)
		{
			sError = string.Empty; // always reset
			
			this.id = GetRequestValue<string>( request, "id" );
			this.timestamp = SVTime.FromFacebookTime(GetRequestValue<string>( request, "created_time" ));
			
			IDictionary from = GetRequestValue<IDictionary>( request, "from" );
			// When "from" is absent, fromId stays null and no second key is logged.
			this.fromId = from != null ? GetRequestValue<string>(from, "id") : null;
			
			// A result that is not a JSON object leaves data null, and GetData then returns null
			// for every key.
			this.data = Json.Deserialize(GetRequestValue<string>( request, "data" )) as IDictionary;
		
            string sendKey = this.GetData<string>("sendkey");
            if (sendKey != default(string))
            {
                Dictionary<string, object> args = new Dictionary<string, object>
                                                    {
                                                        { "toUid", DapiClientV2.Singleton.CurrentSessionObject.UserId }
                                                    };
                SVSingletonBehaviour<StatManager>.Instance.TrackMessageClickSendkey(sendKey, args );
            }

			
			// One log entry lists every key that was missing, and the string is then cleared.
			if(sError != string.Empty)
			{
				SVDebugLog.SplunkLog("FacebookRequestObject Error - Missing keys: " + sError, string.Empty, string.Empty);
				sError = string.Empty;
			}

        }
}
