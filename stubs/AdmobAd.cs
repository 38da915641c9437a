// Stand-in for the AdMob plug-in's ad service: it shows no ads and logs each call through Debug.Log.
using UnityEngine;

public class AdmobAd
{
    public enum BannerAdType
    {
        Banner,
        SmartBanner,
    }

    public enum AdLayout
    {
        BottomCenter,
    }

    static readonly AdmobAd s_instance = new AdmobAd();

    public static AdmobAd Instance() => s_instance;

    public void LoadBannerAd(BannerAdType type, AdLayout layout) => Debug.Log("Ad: load banner " + type + " at " + layout);
    public void LoadInterstitialAd(bool value) => Debug.Log("Ad: load interstitial (" + value + ")");
    public void HideBannerAd() => Debug.Log("Ad: hide banner");
    public void ShowInterstitialAd() => Debug.Log("Ad: show interstitial");
}
