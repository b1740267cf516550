// Stand-in for the vendor SDK's dictionary helpers.
using System;
using System.Collections.Generic;
using System.Globalization;

public static class WellezoUtil
{
    // The value under key converted to T, or defaultValue where there is none or it does not convert.
    public static T GetOrDefault<T>(this Dictionary<string, object> dict, string key, T defaultValue)
    {
        object value;
        if (dict == null || !dict.TryGetValue(key, out value) || value == null)
            return defaultValue;
        if (value is T)
            return (T)value;
        try
        {
            return (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
        }
        catch (Exception e) when (e is InvalidCastException || e is FormatException || e is OverflowException)
        {
            return defaultValue;
        }
    }
}
