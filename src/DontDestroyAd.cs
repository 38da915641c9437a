/*
 * Keeps this component across scene loads and requests a bottom banner, a smart banner on tall
 * screens, plus an interstitial.
 */
using UnityEngine;

public class DontDestroyAd : MonoBehaviour
{	
    void Awake()
    {
        DontDestroyOnLoad(this);
        AdmobAd.Instance().LoadBannerAd(
            Screen.height >= 728  ? AdmobAd.BannerAdType.SmartBanner : AdmobAd.BannerAdType.Banner,
            AdmobAd.AdLayout.BottomCenter);
        AdmobAd.Instance().LoadInterstitialAd(true);
    }


}
