// Stand-in for the Prime31 Facebook Android plug-in (FacebookAndroid, FacebookManager); own code, headless.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class FacebookAndroid
{
    static bool bSession;
    static bool bLoginFails;
    static bool bDialogCancels;
    static int iPosts;

    /// <summary>Test hook: true makes every login fail (default false).</summary>
    public static void SetLoginFailsForTests(bool _bFails) { bLoginFails = _bFails; }

    /// <summary>Test hook: true makes every dialog end as cancelled (default false).</summary>
    public static void SetDialogCancelsForTests(bool _bCancels) { bDialogCancels = _bCancels; }

    public static void init() { }

    public static bool isSessionValid() { return bSession; }

    public static void loginWithReadPermissions(string[] permissions)
    {
        if (bLoginFails)
        {
            FacebookManager.RaiseLoginFailed("login failed");
            return;
        }
        bSession = true;
        FacebookManager.RaiseSessionOpened();
    }

    public static void logout() { bSession = false; }

    /// <summary>Logs the post (its "name") and answers with a post id, or a cancel.</summary>
    public static void showDialog(string method, Dictionary<string, string> parameters)
    {
        if (bDialogCancels)
        {
            FacebookManager.RaiseDialogDidNotComplete();
            return;
        }
        string sName;
        parameters.TryGetValue("name", out sName);
        StandIn.Log.Add("Facebook: " + method + " posted: " + sName);
        FacebookManager.RaiseDialogCompletedWithUrl("post_" + (++iPosts));
    }
}

public static class FacebookManager
{
    public static event Action sessionOpenedEvent;
    public static event Action<string> loginFailedEvent;
    public static event Action dialogCompletedEvent;
    public static event Action<string> dialogCompletedWithUrlEvent;
    public static event Action dialogDidNotCompleteEvent;
    public static event Action<string> dialogFailedEvent;

    internal static void RaiseSessionOpened() { sessionOpenedEvent?.Invoke(); }
    internal static void RaiseLoginFailed(string _sError) { loginFailedEvent?.Invoke(_sError); }
    internal static void RaiseDialogCompletedWithUrl(string _sUrl) { dialogCompletedWithUrlEvent?.Invoke(_sUrl); }
    internal static void RaiseDialogDidNotComplete() { dialogDidNotCompleteEvent?.Invoke(); }
}
