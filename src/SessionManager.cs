using UnityEngine;
using System;
using System.Collections.Generic;

public class SessionManager : SVSingletonBehaviour<SessionManager>, IUserBlobCallbacks2 {
    public const string PLATFORM_UNKNOWN = "unknown";
    public const string PLATFORM_ALL = "all";
    public const string PLATFORM_IOS = "ios";
    public const string PLATFORM_ANDROID = "android";
    public const string PLATFORM_MOBILE = "mobile";
    public const string PLATFORM_WEB = "web";

    private List<SessionInfo> _sessions;
    private SessionInfo _currentSession;

    public long SECONDS_IN_A_DAY = 60*60*24; // Use anywhere instead of 60*60*24

    public List<SessionInfo> Sessions { get { return _sessions; } }

    public static event Action SessionsLoaded; // Initial data have been loaded. Sessions have been prepared for external use.

    //--- Script commands ---
    public static object GetNumSessionsToday(object[] args) {
        ProtoExpression.CheckArgCount("getNumSessionsToday", args, "platformId");
        string platformId = (string)args[0];
        SessionManager sm = SessionManager.Instance;
        return (sm == null) ? 0 : sm.SessionCountToday(platformId);
    }

    //--- Queries ---
    /// <summary>
    /// Get the number of days lapsed from the perspective of server time and local time.
    /// </summary>
    public static object GetNumDaysLapsed(object[] args)
    {
        if (SessionManager.Instance == null)
            return 0;

        SessionInfo lastSession = SessionManager.Instance.GetPreviousSession();
        if (lastSession == null)
            return 0;
        
        long daysLapsed = (SVTime.CurrentUnix() - lastSession.TimestampSessionEnd) / SessionManager.Instance.SECONDS_IN_A_DAY;
        
        return daysLapsed;
    }

    public void Awake() {
		ExperimentManager.ExperimentsInitialized += ApplyExperiments;
        _sessions = new List<SessionInfo>(); // create an empty list so we don't have to check for null everywhere.
        SVGameManager.Instance.RegisterComponentForUserBlob(this);
        CreateNewSession();
    }

    void OnApplicationPause(bool pause) {
        if (pause) {
            if (_currentSession != null) {
                _currentSession.TimestampSessionEnd = SVTime.CurrentUnix();
            }
        } else {
            CreateNewSession();
        }
    }

    private void ApplyExperiments() {
		ExperimentManager.ExperimentsInitialized -= ApplyExperiments;
		
		// note:
		// If this experiment variant is 2, that means that we are running the test with shortened day period, then this variable will be set to 10.
		if (ExperimentManager.GetExperimentVariant("castlem_short_lapser_days") == 2) {
			SECONDS_IN_A_DAY = 10;
		}
    }

    private void CreateNewSession() {
        string platform = PLATFORM_UNKNOWN;
#if UNITY_ANDROID
        platform = PLATFORM_ANDROID;
#elif UNITY_IPHONE
        platform = PLATFORM_IOS;
#endif
        long timestamp = SVTime.CurrentUnix();
        _currentSession = new SessionInfo(platform, timestamp);
        _sessions.Add(_currentSession);
    }

    private void PrepareData() {
        _sessions.Sort(SortByTimestampAscending);
        long serverUnix = SVTime.CurrentUnix();
        DateTime cutoffDate = SVTime.ToLocalDateTime(serverUnix).Date;
        while (_sessions.Count > 2) {
            SessionInfo session = _sessions[0];
            if (session.LocalDateTimeSessionStart < cutoffDate) {
                _sessions.RemoveAt(0);
            } else {
                break;
            }
        }
    }

    private int SortByTimestampAscending (SessionInfo info1, SessionInfo info2) {
        return info1.TimestampSessionStart.CompareTo(info2.TimestampSessionStart);
    }
    
    public void ResetSessions() {
        _sessions.Clear();
        SVGameManager.SaveGameProgress();
    }

    public int SessionCountToday(string platform = PLATFORM_ALL) {
        long serverUnix = SVTime.CurrentUnix();
        DateTime today = SVTime.ToLocalDateTime(serverUnix).Date;
        int sessionsToday = 0;
        foreach (SessionInfo session in _sessions) {
            if (session.LocalDateTimeSessionStart >= today) {
                if (platform == PLATFORM_ALL) {
                    sessionsToday += 1;
                } else if (platform == session.Platform) {
                    sessionsToday += 1;
                } else if (platform == PLATFORM_MOBILE && (session.Platform == PLATFORM_ANDROID || session.Platform == PLATFORM_IOS)) {
                    sessionsToday += 1;
                }
            }
        }
        return sessionsToday;
    }

    public SessionInfo GetPreviousSession(string platform = PLATFORM_ALL) {
        for (int i = _sessions.Count - 2; i >= 0; --i) {
            SessionInfo session = _sessions[i];
            if (platform == PLATFORM_ALL) {
                return session;
            } else if (platform == session.Platform) {
                return session;
            } else if (platform == PLATFORM_MOBILE && (session.Platform == PLATFORM_ANDROID || session.Platform == PLATFORM_IOS)) {
                return session;
            }
        }
        return null;
    }

    public long GetNumberOfDaysLapsed() {
        SessionInfo lastSession = GetPreviousSession();
        if (lastSession == null)
            return 0;

        long daysLapsed = (SVTime.CurrentUnix() - lastSession.TimestampSessionEnd) / SECONDS_IN_A_DAY;

        return daysLapsed;
    }

    #region IUserBlobCallbacks2 implementation

    public Dictionary<string, object> GetBlobDataToSave() {
        Dictionary<string, object> membersAndValues = new Dictionary<string, object>();
        List<Dictionary<string, object>> sessionsMember = new List<Dictionary<string, object>>();
        foreach(SessionInfo session in _sessions) {
            sessionsMember.Add(session.GetBlobDataToSave());
        }
        membersAndValues["ses"] = sessionsMember;
        return membersAndValues;
    }

    public void RestoreFromBlobData(Dictionary<string, object> membersAndValues) {
        List<Dictionary<string, object>> sessionsMember = WellezoUtil.GetList<Dictionary<string, object>>(membersAndValues, "ses");
        foreach(Dictionary<string, object> data in sessionsMember) {
            _sessions.Add(new SessionInfo(data));
        }
        PrepareData();
        if (SessionsLoaded != null) {
            SessionsLoaded(); // Fire OnSessionsLoaded event
        }
    }

    #endregion
}

public class SessionInfo {
    public string Platform = SessionManager.PLATFORM_UNKNOWN;
    public long TimestampSessionStart;
    private long _timestampSessionEnd;

    public SessionInfo(string platform, long timestamp) {
        this.Platform = platform;
        this.TimestampSessionStart = timestamp;
        _timestampSessionEnd = timestamp; // same as the start timestamp to initialize the value
    }

    public SessionInfo (Dictionary<string, object> membersAndValues) {
        RestoreFromBlobData(membersAndValues);
    }

    public long TimestampSessionEnd {
        get {
            if (_timestampSessionEnd < TimestampSessionStart) {
                _timestampSessionEnd = TimestampSessionStart; // in case bug persists it is not saved
            }
            return _timestampSessionEnd;
        }
        set { _timestampSessionEnd = value; }
    }

    public DateTime LocalDateTimeSessionStart {
        get { return SVTime.ToLocalDateTime(TimestampSessionStart); }
    }

    public DateTime LocalDateTimeSessionEnd {
        get { return SVTime.ToLocalDateTime(_timestampSessionEnd); }
    }

    public Dictionary<string, object> GetBlobDataToSave() {
        Dictionary<string, object> membersAndValues = new Dictionary<string, object>();
        membersAndValues.Add("pl", Platform);
        membersAndValues.Add("ts", TimestampSessionStart);
        membersAndValues.Add("tse", _timestampSessionEnd);
        return membersAndValues;
    }

    public void RestoreFromBlobData(Dictionary<string, object> membersAndValues) {
        Platform = WellezoUtil.GetOrDefault(membersAndValues, "pl", SessionManager.PLATFORM_UNKNOWN);
        TimestampSessionStart = WellezoUtil.GetOrDefault(membersAndValues, "ts", (long)0);
        _timestampSessionEnd = WellezoUtil.GetOrDefault(membersAndValues, "tse", (long)0);
    }

    public override string ToString() {
        return "SessionInfo: Platform=" + Platform + ", TimestampSessionStart=" + TimestampSessionStart
            + ", TimestampSessionEnd=" + TimestampSessionEnd + ", current timestamp=" + SVTime.CurrentUnix();
    }
}
