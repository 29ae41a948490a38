// Stand-in for the Facebook SDK for Unity (FB, FBResult, Facebook.HttpMethod): one local user,
// whose id, name and email are the stand-in's settings (FBSettings), signs in. Graph requests for
// that user's name and picture are answered locally; no Facebook service is reached. Callbacks
// are called at once.
using System.Collections.Generic;
using UnityEngine;

namespace Facebook
{
    public enum HttpMethod { GET }

    public delegate void InitDelegate();
    public delegate void HideUnityDelegate(bool isUnityShown);
    public delegate void FacebookDelegate(FBResult result);
}

/// <summary>The stand-in's settings: the user that signs in.</summary>
public static class FBSettings
{
    public static string UserId = "100000000000001";
    public static string UserName = "Local Player";
    public static string Email = "local.player@localhost";
}

public class FBResult
{
    public FBResult(string text, string error = null)
    {
        Text = text;
        Error = error;
    }

    public string Text { get; private set; }
    public string Error { get; private set; }
    public Texture2D Texture { get; internal set; }
}

public static class FB
{
    public static bool IsInitialized { get; private set; }
    public static bool IsLoggedIn { get; private set; }
    public static string UserId { get; private set; }

    public static void Init(Facebook.InitDelegate onInitComplete, Facebook.HideUnityDelegate onHideUnity = null, string authResponse = null)
    {
        IsInitialized = true;
        if (onInitComplete != null)
            onInitComplete();
    }

    /// <summary>Signs the settings' user in with the permissions asked for.</summary>
    public static void Login(string scope = "", Facebook.FacebookDelegate callback = null)
    {
        if (!IsInitialized)
        {
            if (callback != null)
                callback(new FBResult(null, "FB.Login called before FB.Init"));
            return;
        }
        IsLoggedIn = true;
        UserId = FBSettings.UserId;
        if (callback != null)
            callback(new FBResult(Json(new Dictionary<string, object> { { "is_logged_in", true }, { "user_id", UserId }, { "permissions", scope ?? string.Empty } })));
    }

    public static void Logout()
    {
        IsLoggedIn = false;
        UserId = string.Empty;
    }

    public static void ActivateApp()
    {
    }

    /// <summary>
    /// Answers "me" (or the user's id) with the fields asked for (id, name, email) as JSON, and
    /// "ID/picture" with a blank picture.
    /// </summary>
    public static void API(string query, Facebook.HttpMethod method, Facebook.FacebookDelegate callback)
    {
        FBResult result;
        string q = (query ?? string.Empty).TrimStart('/');
        int mark = q.IndexOf('?');
        string path = mark < 0 ? q : q.Substring(0, mark);
        string[] parts = path.Split('/');
        bool self = parts[0] == "me" || parts[0] == FBSettings.UserId;
        if (!IsLoggedIn)
            result = new FBResult(null, "not logged in");
        else if (!self)
            result = new FBResult(null, "unknown object: " + parts[0]);
        else if (parts.Length == 2 && parts[1] == "picture")
            result = new FBResult(string.Empty) { Texture = new Texture2D(50, 50) };
        else if (parts.Length == 1)
        {
            var answer = new Dictionary<string, object> { { "id", FBSettings.UserId } };
            string fields = "name";
            foreach (string arg in (mark < 0 ? string.Empty : q.Substring(mark + 1)).Split('&'))
                if (arg.StartsWith("fields="))
                    fields = arg.Substring(7);
            foreach (string f in fields.Split(','))
            {
                if (f == "name")
                    answer["name"] = FBSettings.UserName;
                else if (f == "email")
                    answer["email"] = FBSettings.Email;
            }
            result = new FBResult(Json(answer));
        }
        else
            result = new FBResult(null, "unsupported request: " + query);
        if (callback != null)
            callback(result);
    }

    private static string Json(Dictionary<string, object> values)
    {
        return System.Text.Json.JsonSerializer.Serialize(values);
    }
}
