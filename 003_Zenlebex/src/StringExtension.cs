using System;
using System.Text;

/// <summary>
/// Base64 packing of text kept in PlayerPrefs.
/// </summary>
public static class StringExtension
{
    public static string StrToBase64(this string text)
    {
        return Convert.ToBase64String(Encoding.UTF8.GetBytes(text));
    }

    public static string Base64ToStr(this string base64)
    {
        return Encoding.UTF8.GetString(Convert.FromBase64String(base64));
    }
}
