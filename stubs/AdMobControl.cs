// Stand-in for the app's AdMob layer: ads are not rebuilt here. Each call prints and records what it did.
using System.Collections.Generic;
using UnityEngine;

public static class AdMobControl
{
    public static List<string> done = new List<string>();

    public static void HideBannderAd()
    {
        Record("banner ad hidden");
    }

    public static void DestroyBannerAd()
    {
        Record("banner ad destroyed");
    }

    public static void DestroyInterstitial()
    {
        Record("interstitial destroyed");
    }

    private static void Record(string what)
    {
        Debug.Log(what);
        done.Add(what);
    }
}
