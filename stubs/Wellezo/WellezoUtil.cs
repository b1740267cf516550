// Stand-in for the vendor SDK's dictionary and string helpers.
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
        return TryConvert(value, defaultValue);
    }

    public static TValue GetOrDefault<TKey, TValue>(this IDictionary<TKey, TValue> dict, TKey key, TValue defaultValue)
    {
        TValue value;
        return dict != null && dict.TryGetValue(key, out value) ? value : defaultValue;
    }

    // The dictionary under key, or null where there is none.
    public static Dictionary<string, object> GetDictionary(this Dictionary<string, object> dict, string key)
    {
        object value;
        return dict != null && dict.TryGetValue(key, out value) ? value as Dictionary<string, object> : null;
    }

    public static TValue GetOrDefault<TKey, TValue>(this IDictionary<TKey, TValue> dict, TKey key)
    {
        return dict.GetOrDefault(key, default(TValue));
    }

    // The value under key converted to T; throws where there is none.
    public static T GetOrThrow<T>(this Dictionary<string, object> dict, string key)
    {
        object value;
        if (dict == null || !dict.TryGetValue(key, out value))
            throw new KeyNotFoundException(key);
        return (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
    }

    // Calls the action where there is one.
    public static void InvokeSafe(this Action action)
    {
        if (action != null)
            action();
    }

    // The list under key, its elements converted to T; an empty list where there is none.
    public static List<T> GetList<T>(this Dictionary<string, object> dict, string key)
    {
        var list = new List<T>();
        object value;
        if (dict != null && dict.TryGetValue(key, out value) && value is System.Collections.IEnumerable items && !(value is string))
            foreach (object item in items)
                list.Add(TryConvert(item, default(T)));
        return list;
    }

    private static T TryConvert<T>(object value, T defaultValue)
    {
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

    // The text before the first separator, or all of it where there is none.
    public static string BeforeFirst(this string text, char separator)
    {
        return text.BeforeFirst(separator.ToString());
    }

    public static string BeforeFirst(this string text, string separator)
    {
        int index = text.IndexOf(separator, StringComparison.Ordinal);
        return index < 0 ? text : text.Substring(0, index);
    }

    // The text after the first separator, or an empty string where there is none.
    public static string AfterFirst(this string text, char separator)
    {
        return text.AfterFirst(separator.ToString());
    }

    public static string AfterFirst(this string text, string separator)
    {
        int index = text.IndexOf(separator, StringComparison.Ordinal);
        return index < 0 ? string.Empty : text.Substring(index + separator.Length);
    }

    // Adds amount to what the dictionary holds under key.
    public static void AddWith(this Dictionary<string, int> dict, string key, int amount)
    {
        int current;
        dict.TryGetValue(key, out current);
        dict[key] = current + amount;
    }

    // A saved number in a form that is not plain to read; UnobfuscateInt turns it back.
    public static string Obfuscate(this int value)
    {
        return (value ^ ObfuscationMask).ToString("x8", CultureInfo.InvariantCulture);
    }

    public static int UnobfuscateInt(this string text)
    {
        return int.Parse(text, NumberStyles.HexNumber, CultureInfo.InvariantCulture) ^ ObfuscationMask;
    }

    private const int ObfuscationMask = 0x2E5A3C71;
}
