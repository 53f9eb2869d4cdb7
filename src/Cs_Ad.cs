/*
 * Wraps Google Mobile Ads banner, interstitial and rewarded-video ads for a Unity scene and sends
 * a finished ad's reward to the game system that asked for it. Start registers the singleton,
 * initializes the SDK with the Android app id, hooks the rewarded-video events and loads one ad of
 * each kind. Each Btn_ method stores a pending reward type, logs a Firebase event and tries the
 * rewarded video, falling back to an interstitial. Ad callbacks only raise ShowReward; Update then
 * calls RewardEffect, which applies and clears the pending reward, and Update also counts down a
 * temporary banner hide.
 */
using UnityEngine;
using Firebase.Analytics;
using UnityEngine.UI;
using GoogleMobileAds.Api;

public class Cs_Ad : MonoBehaviour
{
    /// <summary>
    /// Assigned in Start rather than Awake, so it stays null until this component's Start has run.
    /// </summary>
    public static Cs_Ad instance;

    public string stId_And_App;
    public string stId_And_Ban;
    public string stId_And_Int;
    public string stId_And_Rwd;

    public string stId_Ios_App;
    public string stId_Ios_Ban;
    public string stId_Ios_Int;
    public string stId_Ios_Rwd;

    public BannerView bannerView;
    public InterstitialAd interstitialAd;
    RewardBasedVideoAd Rewardview;

    /// <summary>
    /// While bBanner_Hide is set, Update adds frame time to fBanner_Hide_Time and shows the banner
    /// again once it passes fBanner_Hide_Time_End seconds.
    /// </summary>
    bool bBanner_Hide;
    float fBanner_Hide_Time;
    float fBanner_Hide_Time_End = 5f;
    bool bBannerLoaded = true;

    /// <summary>
    /// Raised by ad callbacks and consumed in Update, so the reward is applied from the game loop
    /// rather than inside the ad event.
    /// </summary>
    bool ShowReward;
    ads_type rewardType;

    void Awake()
    {
        ShowReward = false;
    }

    void Start()
    {
        instance = this;

        MobileAds.Initialize(stId_And_App);

        this.Rewardview = RewardBasedVideoAd.Instance;

        Rewardview.OnAdClosed += HandleRewardBasedVideoClosed;
        // Called when the user should be rewarded for watching a video.
        Rewardview.OnAdRewarded += HandleRewardBasedVideoRewarded;

        // Both the rewarded and completed events raise the same flag, and RewardEffect clears it,
        // so both events arriving before the next Update grant the reward once.
        Rewardview.OnAdCompleted += HandleRewardBasedVideoCompleted;

        RequestBannerAd();
        RequestinterstitialAdAd();
        RequestRewardviewAd();

        bannerView.Show();

    }

    /// <summary>
    /// The pending reward is checked before the banner timer on every frame.
    /// </summary>
    void Update()
    {
        if (ShowReward)
        {
            RewardEffect();
        }

        if(bBanner_Hide)
        {
            ShowBanner();
        }
        
    }

    public void RequestBannerAd()
    {
        string adUnitId = stId_And_Ban;

        // Smart-size banner anchored to the top of the screen; a new view is built each call.
        bannerView = new BannerView(adUnitId, AdSize.SmartBanner, AdPosition.Top);
        
        AdRequest request = new AdRequest.Builder().Build();

        
        bannerView.LoadAd(request);

        // Called when an ad request has successfully loaded.
        bannerView.OnAdLoaded += HandlebannerViewOn;
    }

    public void HandlebannerViewOn(object sender, System.EventArgs args)
    {

    }

    public void RequestinterstitialAdAd()
    {
        string adUnitId = stId_And_Int;

        // The previous interstitial is destroyed before replacing it, and the close handler is
        // attached to each new instance.
        if (interstitialAd != null)
        {
            interstitialAd.Destroy();
        }
        interstitialAd = new InterstitialAd(adUnitId);

        AdRequest request = new AdRequest.Builder().Build();

        interstitialAd.LoadAd(request);

        interstitialAd.OnAdClosed += HandleinterstitialAdClosed;
    }

    public void interstitialAdshow()
    {
        // When nothing is loaded, this call shows nothing; it starts a reload and logs the miss.
        if(interstitialAd.IsLoaded())
        {
            interstitialAd.Show();
        }
        else
        {
            RequestinterstitialAdAd();

            FirebaseAnalytics.LogEvent("err_ad_not_loaded");

        }
    }

    public void HandleinterstitialAdClosed(object sender, System.EventArgs args)
    {
        // The pending rewardType reward is also granted when an interstitial closes. This lets the
        // fallback interstitial from RewardviewAdshow still pay out the reward the player asked
        // for.
        ShowReward = true;

        // Reloading on close means the next interstitialAdshow has a fresh ad to show.
        RequestinterstitialAdAd();
    }

    public void RequestRewardviewAd()
    {
        string adUnitId = stId_And_Rwd;
        AdRequest request = new AdRequest.Builder().Build();
        // Loads into the shared RewardBasedVideoAd instance, passing the unit id with each
        // request.
        Rewardview.LoadAd(request, adUnitId);
    }

    public void RewardviewAdshow()
    {
        if(Rewardview.IsLoaded())
        {
            Rewardview.Show();
        }
        else
        {
            RequestRewardviewAd();

            // With no rewarded video ready, an interstitial is shown instead and rewardType is kept,
            // so closing it still grants the reward. If that interstitial isn't loaded either,
            // nothing is shown and only the error events are logged.
            interstitialAdshow();

            FirebaseAnalytics.LogEvent("err_reward_not_loaded");

        }
        
    }

    public void HandleRewardBasedVideoClosed(object sender, System.EventArgs args)
    {
        // A video closed before its reward drops the pending type, so a later interstitial grants
        // nothing.
        if (!ShowReward)
        {
            rewardType = ads_type.none;
        }
        // Starts the next rewarded load whether or not a reward was earned.
        RequestRewardviewAd();
    }

    public void HandleRewardBasedVideoRewarded(object sender, Reward args)
    {
        ShowReward = true;
    }

    public void HandleRewardBasedVideoCompleted(object sender, System.EventArgs args)
    {
        ShowReward = true;
    }

    public void RewardEffect()
    {
        // Example: Btn_Gift sets Rwd_Gift, the rewarded event raises ShowReward, and the next
        // Update calls RewardEffect, which runs Cs_Main.instance.ActGift; none matches no case.
        switch(rewardType)
        {
            case ads_type.Rwd_Auto:
                Cs_Auto.instance.BtnAct_Auto(1);
                break;

            case ads_type.Rwd_Auto_DS:
                DS_Auto.instance.BtnAct_Auto(1);
                break;

            case ads_type.Rwd_Merge:
                Cs_Main.instance.ActChance();
                break;

            case ads_type.Rwd_Gift:
                Cs_Main.instance.ActGift();
                break;

            case ads_type.Rwd_Comeback:
                Cs_Main.instance.ActComeback();
                break;

            case ads_type.Rwd_Shop:
                Cs_Shop.instance.Rwd_Shop_Ad();
                break;

            case ads_type.Rwd_Shop_DS:
                DS_Shop.instance.Rwd_Shop_Ad();
                break;

            case ads_type.Rwd_Dungeon:
                Cs_Dungeon.instance.Increse_Slot();
                break;

        }

        // Requests another rewarded video once the reward has been applied.
        RequestRewardviewAd();

        
        // Clearing rewardType to none means a later flag with no button press matches no case and
        // grants nothing.
        ShowReward = false;
        rewardType = ads_type.none;
    }

    /// <summary>
    /// none is the enum's default value, so rewardType starts as none.
    /// </summary>
    enum ads_type { none, Rwd_Auto, Rwd_Auto_DS, Rwd_Merge, Rwd_Gift, Rwd_Comeback, Rwd_Shop , Rwd_Shop_DS , Rwd_Dungeon };

    public void Btn_Auto()
    {
        rewardType = ads_type.Rwd_Auto;

        FirebaseAnalytics.LogEvent("btn_auto_ad");


        RewardviewAdshow();

    }

    public void Btn_Auto_DS()
    {
        rewardType = ads_type.Rwd_Auto_DS;

        FirebaseAnalytics.LogEvent("btn_auto_ad_stage2");
        
        RewardviewAdshow();

    }

    public void Btn_Chance()
    {


        rewardType = ads_type.Rwd_Merge;

        FirebaseAnalytics.LogEvent("btn_chance_ad");

        RewardviewAdshow();

    }

    public void Btn_Gift()
    {


        rewardType = ads_type.Rwd_Gift;

        FirebaseAnalytics.LogEvent("btn_gift_ad");

        RewardviewAdshow();
    }

    public void Btn_Comeback()
    {


        rewardType = ads_type.Rwd_Comeback;

        // Only the logged event differs between the two stages; the reward type is the same.
        if(!Cs_Stage2.instance.blInDropStage)
        {

            FirebaseAnalytics.LogEvent("btn_comeback_ad");

        }
        else
        {
            FirebaseAnalytics.LogEvent("btn_comeback_ad_stage2");
        }

        RewardviewAdshow();

    }

    public void Btn_Shop()
    {
        rewardType = ads_type.Rwd_Shop;

        FirebaseAnalytics.LogEvent("btn_shop_ad");

        RewardviewAdshow();
    }

    public void Btn_Shop_DS()
    {
        rewardType = ads_type.Rwd_Shop_DS;
        FirebaseAnalytics.LogEvent("btn_shop_ad_stage2");
        RewardviewAdshow();
    }




    public void Btn_IncreseSlot()
    {
        // The ad is offered only when Count_Top() exceeds 7: at 8 the rewarded flow starts, at 7
        // warning 1 is shown instead.
        if(Cs_Main.instance.Count_Top() > 7)
        {
            rewardType = ads_type.Rwd_Dungeon;
            FirebaseAnalytics.LogEvent("btn_dungeon_slot_ad");

            RewardviewAdshow();
        }
        else
        {
            // Skips starting another warning coroutine while one is already showing.
            if(!Cs_Warning.instance.blWarning)
            {
                Cs_Warning.instance.StartCoroutine(Cs_Warning.instance.Warning(1));
            }
        }


    }

    public void HideBanner()
    {
        if(!bBannerLoaded)
        {
            return;
        }

        // Resetting the timer means a second call while hidden restarts the full hide period from
        // that moment.
        fBanner_Hide_Time = 0f;
        bBanner_Hide = true;
        bannerView.Hide();
    }

    public void ShowBanner()
    {
        // With the default 5-second end time at 60 frames per second (deltaTime about 0.0167), the
        // banner returns after about 300 frames.
        fBanner_Hide_Time += Time.deltaTime;

        if(fBanner_Hide_Time > fBanner_Hide_Time_End)
        {
            bBanner_Hide = false;
            fBanner_Hide_Time = 0f;
            bannerView.Show();
        }
    }
}
