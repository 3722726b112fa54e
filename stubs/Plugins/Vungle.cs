// Stand-in for the Prime31 Vungle Android plug-in (VungleAndroid, VungleAndroidManager); own code, headless.
using System;
using UnityEngine;

public static class VungleAndroid
{
    static bool bVideoAvailable = true;

    /// <summary>Test hook: false means no video is ever available (default true).</summary>
    public static void SetVideoAvailableForTests(bool _bAvailable) { bVideoAvailable = _bAvailable; }

    public static void init(string appId) { StandIn.Log.Add("Vungle: init " + appId); }

    public static bool isVideoAvailable() { return bVideoAvailable; }

    /// <summary>Logs the advert and reports it fully watched (15 s of 15 s) at once.</summary>
    public static void displayAdvert()
    {
        StandIn.Log.Add("Vungle: advert displayed");
        VungleAndroidManager.RaiseView(15.0, 15.0);
    }
}

public static class VungleAndroidManager
{
    /// <summary>(seconds watched, video length) after an advert closes.</summary>
    public static event Action<double, double> onVungleViewEvent;

    internal static void RaiseView(double _dWatched, double _dLength) { onVungleViewEvent?.Invoke(_dWatched, _dLength); }
}
