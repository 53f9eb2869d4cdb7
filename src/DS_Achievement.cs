/*
 * Shows and pays out five stage-two achievement tracks whose targets and counts live in
 * PlayerPrefs. Opening the panel compares each count with its target, fills a progress sprite, and
 * enables the claim button and a "dia_64" bell where the target is met. Claiming adds one diamond,
 * saves it under "di", moves that target up one step (1, 1, 20, 20 or 10) and rebuilds only that
 * row. complete_check shows a new mark when any target is reached; it runs two seconds after Start
 * and again whenever the panel closes. The panel shares Cs_Stage2.instance.blPopup with other
 * popups, so only one opens at a time.
 */
using Firebase.Analytics;
using UnityEngine;
using System.Collections;

public class DS_Achievement : MonoBehaviour {

    /// <summary>
    /// Assigned in Start before the delay, and Achv_Close calls complete_check through it.
    /// </summary>
    public static DS_Achievement instance;

    public GameObject goPnAchievement;
    public GameObject goBtnAchiv0;
    public GameObject goBtnAchiv1;
    public GameObject goBtnAchiv2;
    public GameObject goBtnAchiv3;
    public GameObject goBtnAchiv4;

    public UILabel lbAchiv0Lv;
    public UILabel lbAchiv1Lv;
    public UILabel lbAchiv2Lv;
    public UILabel lbAchiv3Lv;
    public UILabel lbAchiv4Lv;

    public UILabel lbAchiv0;
    public UILabel lbAchiv1;
    public UILabel lbAchiv2;
    public UILabel lbAchiv3;
    public UILabel lbAchiv4;

    public UISprite uiAchiv0;
    public UISprite uiAchiv1;
    public UISprite uiAchiv2;
    public UISprite uiAchiv3;
    public UISprite uiAchiv4;

    public UISprite uiAchiv_Bell0;
    public UISprite uiAchiv_Bell1;
    public UISprite uiAchiv_Bell2;
    public UISprite uiAchiv_Bell3;
    public UISprite uiAchiv_Bell4;

    public GameObject uinewMark;

    public UILabel Achv_lbDia;

    /// <summary>
    /// complete_check reads Cs_Stage2.instance, so it runs only after the two-second wait, while
    /// instance is set at once.
    /// </summary>
    IEnumerator Start()
    {
        instance = this;

        yield return new WaitForSeconds( 2f );

        complete_check();
    }

    public void BtnAchievement()
    {
        // Opens only when no other popup is flagged, then sets the shared flag so other panels
        // stay shut until Achv_Close clears it.
        if (!Cs_Stage2.instance.blPopup)
        {
            goPnAchievement.SetActive(true);
            Cs_Stage2.instance.blPopup = true;
            Achv_lbDia.text = Cs_Main.instance.inDia.ToString("n0");
            // Purchase progress counts only what lies inside the current step: the total minus the
            // previous target, which is target - 20. With target 60 and total 47 this is 47 - 40 =
            // 7, a fill of 0.35. A total of zero is replaced by 0.001f.
            float buyProgress;
            if (Cs_Stage2.instance.Total_buyCount() == 0)
            {
                buyProgress = 0.001f;
            }
            else
            {
                buyProgress = Cs_Stage2.instance.Total_buyCount() - (PlayerPrefs.GetInt("s2aby", 20) - 20);
            }
            // Same step scheme as purchases, using the saved count under "s2ot" against the target
            // "s2aot".
            float openProgress;
            if (PlayerPrefs.GetInt("s2ot", 0) == 0)
            {
                openProgress = 0.001f;
            }
            else
            {
                openProgress = PlayerPrefs.GetInt("s2ot", 0) - (PlayerPrefs.GetInt("s2aot", 20) - 20);
            }
            // Same scheme with a step of 10, so a target of 30 and a count of 25 give 25 - 20 = 5
            // and a fill of 0.5.
            float goldenProgress;
            if (PlayerPrefs.GetInt("s2gdt", 0) == 0)
            {
                goldenProgress = 0.001f;
            }
            else
            {
                goldenProgress = PlayerPrefs.GetInt("s2gdt", 0) - (PlayerPrefs.GetInt("s2agdt", 10) - 10);
            }

            // Every row is reset to disabled with an inactive bell, and the checks below re-enable
            // only the rows whose fill reached 1, so reopening never keeps a stale claimable
            // state.
            goBtnAchiv0.GetComponent<UIButton>().isEnabled = false;
            goBtnAchiv1.GetComponent<UIButton>().isEnabled = false;
            goBtnAchiv2.GetComponent<UIButton>().isEnabled = false;
            goBtnAchiv3.GetComponent<UIButton>().isEnabled = false;
            goBtnAchiv4.GetComponent<UIButton>().isEnabled = false;

            uiAchiv_Bell0.spriteName = "inactive_bell";
            uiAchiv_Bell1.spriteName = "inactive_bell";
            uiAchiv_Bell2.spriteName = "inactive_bell";
            uiAchiv_Bell3.spriteName = "inactive_bell";
            uiAchiv_Bell4.spriteName = "inactive_bell";
            // Level labels count the claims already made. "s2alv" and "s2ant" start at 1 and rise
            // by 1, while the others start at one step and rise by one step, so a purchase target
            // of 60 reads 60 / 20 - 1 = 2.
            lbAchiv0Lv.text = (PlayerPrefs.GetInt("s2alv", 1) - 1).ToString();
            lbAchiv1Lv.text = (PlayerPrefs.GetInt("s2ant", 1) - 1).ToString();
            lbAchiv2Lv.text = (PlayerPrefs.GetInt("s2aby", 20) / 20 - 1).ToString();
            lbAchiv3Lv.text = (PlayerPrefs.GetInt("s2aot", 20) / 20 - 1).ToString();
            lbAchiv4Lv.text = (PlayerPrefs.GetInt("s2agdt", 10) / 10 - 1).ToString();
            lbAchiv0.text = PlayerPrefs.GetInt("s2lv", 1) + " / " + PlayerPrefs.GetInt("s2alv", 1);
            lbAchiv1.text = PlayerPrefs.GetInt("s2nt", 1) + " / " + PlayerPrefs.GetInt("s2ant", 1);
            lbAchiv2.text = Cs_Stage2.instance.Total_buyCount() + " / " + PlayerPrefs.GetInt("s2aby", 20);
            lbAchiv3.text = PlayerPrefs.GetInt("s2ot", 0) + " / " + PlayerPrefs.GetInt("s2aot", 20);
            lbAchiv4.text = PlayerPrefs.GetInt("s2gdt", 0) + " / " + PlayerPrefs.GetInt("s2agdt", 10);
            // These two rows have no partial fill: current + 1 - target is 1 or more once the
            // target is reached and 0 or less below it, so level 5 against target 5 gives 1 and
            // level 4 gives 0.
            uiAchiv0.fillAmount = PlayerPrefs.GetInt("s2lv", 1) + 1 - PlayerPrefs.GetInt("s2alv", 1);
            uiAchiv1.fillAmount = PlayerPrefs.GetInt("s2nt", 1) + 1 - PlayerPrefs.GetInt("s2ant", 1);
            // The divisor always equals the step width, 20. With buyProgress 10 the fill is 10 / 20 = 0.5.
            uiAchiv2.fillAmount = buyProgress / (PlayerPrefs.GetInt("s2aby", 20) - (PlayerPrefs.GetInt("s2aby", 20) - 20));
            uiAchiv3.fillAmount = openProgress / (PlayerPrefs.GetInt("s2aot", 20) - (PlayerPrefs.GetInt("s2aot", 20) - 20));
            uiAchiv4.fillAmount = goldenProgress / (PlayerPrefs.GetInt("s2agdt", 10) - (PlayerPrefs.GetInt("s2agdt", 10) - 10));

            // A row becomes claimable when its fill is 1 or more, and the matching BtnAchivN
            // method pays it out.
            if (uiAchiv0.fillAmount >= 1f)
            {
                goBtnAchiv0.GetComponent<UIButton>().isEnabled = true;
                uiAchiv_Bell0.spriteName = "dia_64";
            }
            if (uiAchiv1.fillAmount >= 1f)
            {
                goBtnAchiv1.GetComponent<UIButton>().isEnabled = true;
                uiAchiv_Bell1.spriteName = "dia_64";
            }
            if (uiAchiv2.fillAmount >= 1f)
            {
                goBtnAchiv2.GetComponent<UIButton>().isEnabled = true;
                uiAchiv_Bell2.spriteName = "dia_64";
            }
            if (uiAchiv3.fillAmount >= 1f)
            {
                goBtnAchiv3.GetComponent<UIButton>().isEnabled = true;
                uiAchiv_Bell3.spriteName = "dia_64";
            }
            if (uiAchiv4.fillAmount >= 1f)
            {
                goBtnAchiv4.GetComponent<UIButton>().isEnabled = true;
                uiAchiv_Bell4.spriteName = "dia_64";
            }

            FirebaseAnalytics.LogEvent("btn_main_achievement");
        }
    }

    /// <summary>
    /// Hides the panel passed in, clears the shared popup flag and reruns complete_check so the new
    /// mark reflects any claims just made.
    /// </summary>
    public void Achv_Close( GameObject go )
    {
        go.SetActive( false );
        Cs_Stage2.instance.blPopup = false;

        instance.complete_check();
    }

    /// <summary>
    /// Pays one diamond, saves, raises the level target by one and rebuilds only this row. If the
    /// level is still ahead, for example level 7 with the target moved to 6, the fill is 7 + 1 - 6
    /// = 2 and the button stays enabled for another claim.
    /// </summary>
    public void BtnAchiv0()
    {
        Cs_Main.instance.inDia++;
        Achv_lbDia.text = Cs_Main.instance.inDia.ToString("n0");
        PlayerPrefs.SetInt("di", Cs_Main.instance.inDia);
        PlayerPrefs.SetInt("s2alv", PlayerPrefs.GetInt("s2alv", 1) + 1);
        PlayerPrefs.Save();
        goBtnAchiv0.GetComponent<UIButton>().isEnabled = false;
        uiAchiv_Bell0.spriteName = "inactive_bell";
        Cs_Stage2.instance.lbDia.text = Cs_Main.instance.inDia.ToString("n0");
        lbAchiv0Lv.text = (PlayerPrefs.GetInt("s2alv", 1) - 1).ToString();
        // The key was written just above, so reading it without a default returns the new target.
        lbAchiv0.text = PlayerPrefs.GetInt("s2lv", 1) + " / " + PlayerPrefs.GetInt("s2alv");
        uiAchiv0.fillAmount = PlayerPrefs.GetInt("s2lv", 1) + 1 - PlayerPrefs.GetInt("s2alv");
        if (uiAchiv0.fillAmount >= 1f)
        {
            goBtnAchiv0.GetComponent<UIButton>().isEnabled = true;
            uiAchiv_Bell0.spriteName = "dia_64";
        }

        FirebaseAnalytics.LogEvent("btn_achievement_level_stage2");
    }

    /// <summary>
    /// Same claim flow as BtnAchiv0, for the "s2nt" count against the "s2ant" target.
    /// </summary>
    public void BtnAchiv1()
    {
        Cs_Main.instance.inDia++;
        Achv_lbDia.text = Cs_Main.instance.inDia.ToString("n0");
        PlayerPrefs.SetInt("di", Cs_Main.instance.inDia);
        PlayerPrefs.SetInt("s2ant", PlayerPrefs.GetInt("s2ant", 1) + 1);
        PlayerPrefs.Save();
        goBtnAchiv1.GetComponent<UIButton>().isEnabled = false;
        uiAchiv_Bell1.spriteName = "inactive_bell";
        Cs_Stage2.instance.lbDia.text = Cs_Main.instance.inDia.ToString("n0");
        lbAchiv1Lv.text = (PlayerPrefs.GetInt("s2ant", 1) - 1).ToString();
        lbAchiv1.text = PlayerPrefs.GetInt("s2nt", 1) + " / " + PlayerPrefs.GetInt("s2ant", 1);
        uiAchiv1.fillAmount = PlayerPrefs.GetInt("s2nt", 1) + 1 - PlayerPrefs.GetInt("s2ant", 1);
        if (uiAchiv1.fillAmount >= 1f)
        {
            goBtnAchiv1.GetComponent<UIButton>().isEnabled = true;
            uiAchiv_Bell1.spriteName = "dia_64";
        }

        FirebaseAnalytics.LogEvent("btn_achievement_discover_stage2");
    }

    /// <summary>
    /// Raises the purchase target by 20 and recomputes the step fill. With 47 purchases and a new
    /// target of 60 the fill is (47 - 40) / 20 = 0.35, so the button turns off.
    /// </summary>
    public void BtnAchiv2()
    {
        Cs_Main.instance.inDia++;
        Achv_lbDia.text = Cs_Main.instance.inDia.ToString("n0");
        PlayerPrefs.SetInt("di", Cs_Main.instance.inDia);
        PlayerPrefs.SetInt("s2aby", PlayerPrefs.GetInt("s2aby", 20) + 20);
        PlayerPrefs.Save();
        goBtnAchiv2.GetComponent<UIButton>().isEnabled = false;
        uiAchiv_Bell2.spriteName = "inactive_bell";
        Cs_Stage2.instance.lbDia.text = Cs_Main.instance.inDia.ToString("n0");
        lbAchiv2Lv.text = (PlayerPrefs.GetInt("s2aby", 20) / 20 - 1).ToString();
        lbAchiv2.text = Cs_Stage2.instance.Total_buyCount() + " / " + PlayerPrefs.GetInt("s2aby", 20);
        // The float cast makes the division fractional, because integer division would yield only
        // whole numbers.
        uiAchiv2.fillAmount = (Cs_Stage2.instance.Total_buyCount() - (PlayerPrefs.GetInt("s2aby", 20) - 20)) / ((float)PlayerPrefs.GetInt("s2aby", 20) - (PlayerPrefs.GetInt("s2aby", 20) - 20));
        if (uiAchiv2.fillAmount >= 1f)
        {
            goBtnAchiv2.GetComponent<UIButton>().isEnabled = true;
            uiAchiv_Bell2.spriteName = "dia_64";
        }

        FirebaseAnalytics.LogEvent("btn_achievement_purchase_stage2");
    }

    /// <summary>
    /// Same as BtnAchiv2, for the "s2ot" count against the "s2aot" target in steps of 20.
    /// </summary>
    public void BtnAchiv3()
    {
        Cs_Main.instance.inDia++;
        Achv_lbDia.text = Cs_Main.instance.inDia.ToString("n0");
        PlayerPrefs.SetInt("di", Cs_Main.instance.inDia);
        PlayerPrefs.SetInt("s2aot", PlayerPrefs.GetInt("s2aot", 20) + 20);
        PlayerPrefs.Save();
        goBtnAchiv3.GetComponent<UIButton>().isEnabled = false;
        uiAchiv_Bell3.spriteName = "inactive_bell";
        Cs_Stage2.instance.lbDia.text = Cs_Main.instance.inDia.ToString("n0");
        lbAchiv3Lv.text = (PlayerPrefs.GetInt("s2aot", 20) / 20 - 1).ToString();
        lbAchiv3.text = PlayerPrefs.GetInt("s2ot", 0) + " / " + PlayerPrefs.GetInt("s2aot", 20);
        uiAchiv3.fillAmount = (PlayerPrefs.GetInt("s2ot", 0) - (PlayerPrefs.GetInt("s2aot", 20) - 20)) / ((float)PlayerPrefs.GetInt("s2aot", 20) - (PlayerPrefs.GetInt("s2aot", 20) - 20));
        if (uiAchiv3.fillAmount >= 1f)
        {
            goBtnAchiv3.GetComponent<UIButton>().isEnabled = true;
            uiAchiv_Bell3.spriteName = "dia_64";
        }

        FirebaseAnalytics.LogEvent("btn_achievement_gift_stage2");
    }

    /// <summary>
    /// Same as BtnAchiv2, for the "s2gdt" count, but the "s2agdt" target moves in steps of 10.
    /// </summary>
    public void BtnAchiv4()
    {
        Cs_Main.instance.inDia++;
        Achv_lbDia.text = Cs_Main.instance.inDia.ToString("n0");
        PlayerPrefs.SetInt("di", Cs_Main.instance.inDia);
        PlayerPrefs.SetInt("s2agdt", PlayerPrefs.GetInt("s2agdt", 10) + 10);
        PlayerPrefs.Save();
        goBtnAchiv4.GetComponent<UIButton>().isEnabled = false;
        uiAchiv_Bell4.spriteName = "inactive_bell";
        Cs_Stage2.instance.lbDia.text = Cs_Main.instance.inDia.ToString("n0");
        lbAchiv4Lv.text = (PlayerPrefs.GetInt("s2agdt", 10) / 10 - 1).ToString();
        lbAchiv4.text = PlayerPrefs.GetInt("s2gdt", 0) + " / " + PlayerPrefs.GetInt("s2agdt", 10);
        uiAchiv4.fillAmount = (PlayerPrefs.GetInt("s2gdt", 0) - (PlayerPrefs.GetInt("s2agdt", 10) - 10)) / ((float)PlayerPrefs.GetInt("s2agdt", 10) - (PlayerPrefs.GetInt("s2agdt", 10) - 10));
        if (uiAchiv4.fillAmount >= 1f)
        {
            goBtnAchiv4.GetComponent<UIButton>().isEnabled = true;
            uiAchiv_Bell4.spriteName = "dia_64";
        }

        FirebaseAnalytics.LogEvent("btn_achievement_golden_stage2");
    }

    /// <summary>
    /// Turns the mark on if any one of the five targets is reached, using the live counters on
    /// Cs_Stage2 rather than the saved keys the panel shows. Otherwise it turns the mark off, but
    /// only if it is on.
    /// </summary>
    public void complete_check()
    {
        if ( Cs_Stage2.instance.inLv >= PlayerPrefs.GetInt( "s2alv", 1 ) || Cs_Stage2.instance.inNewTop >= PlayerPrefs.GetInt( "s2ant", 1 ) || Cs_Stage2.instance.Total_buyCount() >= PlayerPrefs.GetInt( "s2aby", 20 ) || Cs_Stage2.instance.inOpenTop >= PlayerPrefs.GetInt( "s2aot", 20 ) || Cs_Stage2.instance.inGoldenTop >= PlayerPrefs.GetInt( "s2agdt", 10 ) )
        {
            uinewMark.SetActive( true );
        }
        else
        {
            if(uinewMark.activeSelf == true)
            {
                uinewMark.SetActive( false );
            }
                
        }
    }
}
