/*
 * Runs the shop popup and the sell popup in a Unity scene, both gated by the shared blPopup flag
 * on Cs_Main (or Cs_Stage2 when the drop stage is active). Opening the shop refreshes either the
 * top-purchase tab (driven by Cs_Main.inNewTop) or the in-app tab (prices from Cs_IAP.me.munit). A
 * coroutine turns one purchase button into a free ad reward every 180 seconds, and Rwd_Shop_Ad
 * consumes it and restarts the timer. Selling is two-step: BtnPanel_Sell stores goSell,
 * inSellPrice and inSellExp, and BtnSellTop pays them out, so it must follow BtnPanel_Sell. A
 * front panel is shown at startup unless it was dismissed with the check mark earlier the same
 * day.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine.UI;
using Firebase.Analytics;

public class Cs_Shop : MonoBehaviour
{
    /// <summary>
    /// Singleton set in Awake; if several instances exist, the last one to wake wins.
    /// </summary>
    public static Cs_Shop instance;

    void Awake()
    {
        instance = this;
    }

    public GameObject goSell;
    public GameObject goPnShop, goPnBlack, goFree, goPnFront;
    public GameObject Scroll_View_Top, Scroll_View_InApp;
    public UISprite[] Spr_Top;
    public List<GameObject> Shop_Btn = new List<GameObject>();
    public Cs_ShopBtn[] Btn_Buy_Top;
    public Cs_ShopBtn EventBtn;
    public UILabel lbSellGold, lbSellExp;
    public UILabel lbShopDia, lbShopGold;
    public UISprite Btn_Top, Btn_Other;
    public GameObject PnTop, PnOther;
    public bool blShopToggle = true;
    public UILabel[] lbInappPrice;

    public UISprite uiSellTop, uiSellTop_S2;

    IEnumerator Start()
    {
        // The ad timer starts only once inNewTop reaches 6; BtnEvent later indexes Btn_Buy_Top
        // with inNewTop - 5, so 6 picks index 1.
        if (Cs_Main.instance.inNewTop >= 6)
        {
            StartCoroutine("BtnEvent");
        }
        
        // Waits a second before refreshing the top tab and deciding whether to open the front
        // panel.
        yield return new WaitForSeconds(1.0f);
        Shop_Spr_Top();
        if (dontSeeInapp()) Open_Front();
    }

    public void BtnPanel_Shop()
    {
        // Does nothing while another popup holds blPopup.
        if (!Cs_Main.instance.blPopup)
        {
            Cs_Main.instance.goPnShop.GetComponent<TweenScale>().PlayForward();
            goPnBlack.GetComponent<TweenAlpha>().PlayForward();
            Cs_Main.instance.blPopup = true;
            // Diamonds use "n0" thousands separators, while gold goes through Cs_Main.Gold
            // formatting.
            lbShopDia.text = Cs_Main.instance.inDia.ToString("n0");
            lbShopGold.text = Cs_Main.instance.Gold(Cs_Main.instance.inGold);

            // Refreshes only the tab that was last selected.
            if (blShopToggle)
            {
                Shop_Spr_Top();
            }
            else
            {
                Label_Update();
            }
            FirebaseAnalytics.LogEvent("btn_main_shop");
        }
    }

    void Label_Update()
    {
        for (int i = 0; i < lbInappPrice.Length; i++)
        {
            // Assumes munit has at least as many entries as there are price labels; label i shows
            // product i.
            lbInappPrice[i].text = Cs_IAP.me.munit[i].ToString();
        }
    }

    public void PnShop_Close()
    {
        Cs_Main.instance.goPnShop.GetComponent<TweenScale>().PlayReverse();
        goPnBlack.GetComponent<TweenAlpha>().PlayReverse();
        Cs_Main.instance.blPopup = false;
        // Marks every tracked button inactive before the list is emptied, so Shop_Btn must be
        // refilled before Mng_ShopBtn(false) is useful again.
        Mng_ShopBtn(true);
        Shop_Btn.Clear();

        // A pending not-enough-diamonds state immediately reopens a popup, so blPopup is set back
        // to true right after being cleared.
        if (Cs_Main.instance.blnotEnoughDia)
        {
            Cs_Main.instance.goPnComeback.SetActive(true);
            Cs_Main.instance.blPopup = true;
            Cs_Main.instance.blnotEnoughDia = false;
        }
    }

    public void Btn_Shop_Top()
    {
        // The enabled sprite marks the selected tab, and blShopToggle remembers it for
        // BtnPanel_Shop.
        Btn_Top.enabled = true;
        Btn_Other.enabled = false;
        PnTop.SetActive(true);
        PnOther.SetActive(false);
        blShopToggle = true;
        Shop_Spr_Top();
    }

    public void Btn_Shop_Other()
    {
        Btn_Top.enabled = false;
        Btn_Other.enabled = true;
        PnTop.SetActive(false);
        PnOther.SetActive(true);
        blShopToggle = false;

        Label_Update();
    }

    public void Shop_Spr_Top()
    {
        // Whitens the first inNewTop sprites and resets the first inNewTop - 2 buttons; with
        // inNewTop 7 that is sprites 0–6 and buttons 0–4, and below 2 the second loop does not
        // run.
        for (int i = 0; i < Cs_Main.instance.inNewTop; i++)
        {
            Spr_Top[i].color = new Color(1, 1, 1);
        }

        for (int i = 0; i < Cs_Main.instance.inNewTop - 2; i++)
        {
            Btn_Buy_Top[i].BtnSetting(0);
        }
    }

    public void Mng_ShopBtn(bool reset)
    {
        // With reset false, only gold or diamond buttons whose cost exceeds the current balance
        // are greyed out; no overlay is ever hidden here, and other button types are ignored.
        if (!reset)
        {
            for (int i = 0; i < Shop_Btn.Count; i++)
            {
                switch (Shop_Btn[i].GetComponent<Cs_ShopBtn>().BtnType)
                {
                    case Cs_ShopBtn.btn_type.purch_gold:
                        if (Cs_Main.instance.inGold < Shop_Btn[i].GetComponent<Cs_ShopBtn>().lcostGold)
                        {
                            Shop_Btn[i].GetComponent<Cs_ShopBtn>().goInactive.SetActive(true);
                        }
                        break;

                    case Cs_ShopBtn.btn_type.purch_dia:
                        if (Cs_Main.instance.inDia < Shop_Btn[i].GetComponent<Cs_ShopBtn>().incostDia)
                        {
                            Shop_Btn[i].GetComponent<Cs_ShopBtn>().goInactive.SetActive(true);
                        }
                        break;
                }
            }
        }
        else
        {
            for (int i = 0; i < Shop_Btn.Count; i++)
            {
                Shop_Btn[i].GetComponent<Cs_ShopBtn>().goInactive.SetActive(true);
            }
        }
    }

    public IEnumerator BtnEvent()
    {
        float CoolTime = 180.0f;

        yield return new WaitForSeconds(CoolTime);

        // inNewTop is read after the wait, so it reflects progress made during the 180 seconds;
        // with inNewTop 8 the event button is Btn_Buy_Top[3].
        EventBtn = Btn_Buy_Top[Cs_Main.instance.inNewTop - 5];
        EventBtn.BtnType = Cs_ShopBtn.btn_type.purch_ad;
        EventBtn.GetComponent<Cs_ShopBtn>().BtnSetting(0);
        goFree.SetActive(true);
    }

    public void Rwd_Shop_Ad()
    {
        // Places the reward into the first inventory slot whose saved "inven" value is 0; if every
        // slot is taken, nothing is placed but the button is still reset.
        for (int i = 0; i < Cs_Main.instance.inInven; i++)
            if (PlayerPrefs.GetInt("inven" + i) == 0)
            {
                // The top level, sprite suffix and last argument all come from the event button's
                // index.
                TopData td = new TopData(EventBtn.index, "top_" + EventBtn.index, 0, EventBtn.index);
                GameObject.Find("inven" + i).GetComponent<Cs_TopSlot>().Set(td);

                Cs_Main.instance.blGiftOverlap = false;
                break;
            }

        // Reverts the button to a gold purchase and restarts the 180 second timer before closing
        // the shop.
        EventBtn.BtnType = Cs_ShopBtn.btn_type.purch_gold;
        goFree.SetActive(false);
        StartCoroutine("BtnEvent");
        PnShop_Close();
    }
    #region 팔기
    public long inSellPrice;
    public int inSellExp;

    public void BtnPanel_Sell(GameObject goHand)
    {
        // The drop-stage flag picks between the main-stage components (Cs_TopSlot, Cs_Main,
        // Cs_DB.costGoldArr) and the stage 2 ones (DS_TopSlot, Cs_Stage2, DS_Shop, s2costGoldArr).
        if (!Cs_Stage2.instance.blInDropStage)
        {
            // Only tops below level 30 can be sold; otherwise no popup opens and the stored values
            // are left unchanged.
            if (goHand.GetComponent<Cs_TopSlot>().tdSlot.inTopLv < 30)
            {
                goSell = goHand;
                inSellPrice = 0;
                inSellExp = 0;

                // Levels below inNewTop - 3 price from the shop button, after BtnSetting(1) on it;
                // higher levels use the DB table. With inNewTop 10, level 5 uses Btn_Buy_Top[4],
                // while level 8 uses costGoldArr[7].
                if (goSell.GetComponent<Cs_TopSlot>().tdSlot.inTopLv < Cs_Main.instance.inNewTop - 3)
                {
                    Btn_Buy_Top[goSell.GetComponent<Cs_TopSlot>().tdSlot.inTopLv - 1].GetComponent<Cs_ShopBtn>().BtnSetting(1);
                    // Half the cost, truncated by the long cast: a cost of 15 sells for 7.
                    inSellPrice = (long)(Btn_Buy_Top[goSell.GetComponent<Cs_TopSlot>().tdSlot.inTopLv - 1].GetComponent<Cs_ShopBtn>().lcostGold * 0.5f);
                }
                else
                {
                    inSellPrice = (long)(Cs_DB.instance.costGoldArr[goSell.GetComponent<Cs_TopSlot>().tdSlot.inTopLv - 1] * 0.5f);
                }

                // Exp is 1 + 2 + … + (level - 1); level 5 gives 10.
                for (int i = 1; i < goSell.GetComponent<Cs_TopSlot>().tdSlot.inTopLv; i++)
                {
                    inSellExp += i;
                }

                uiSellTop.enabled = true;
                uiSellTop_S2.enabled = false;
                uiSellTop.spriteName = goSell.GetComponent<Cs_TopSlot>().tdSlot.stSpriteName;

                lbSellGold.text = Cs_Main.instance.Gold(inSellPrice);
                lbSellExp.text = inSellExp + " Exp";

                Cs_Main.instance.goPnSell.SetActive(true);
                Cs_Main.instance.blPopup = true;
                
                FirebaseAnalytics.LogEvent("pop_sell");
            }
        }
        else
        {
            if (goHand.GetComponent<DS_TopSlot>().tdSlot.inTopLv < 30)
            {
                goSell = goHand;
                inSellPrice = 0;
                inSellExp = 0;

                if (goSell.GetComponent<DS_TopSlot>().tdSlot.inTopLv < Cs_Stage2.instance.inNewTop - 3)
                {
                    DS_Shop.instance.Btn_Buy_Top[goSell.GetComponent<DS_TopSlot>().tdSlot.inTopLv - 1].GetComponent<DS_ShopBtn>().BtnSetting(1);
                    inSellPrice = (long)(DS_Shop.instance.Btn_Buy_Top[goSell.GetComponent<DS_TopSlot>().tdSlot.inTopLv - 1].GetComponent<DS_ShopBtn>().lcostGold * 0.5f);
                }
                else
                {
                    inSellPrice = (long)(Cs_DB.instance.s2costGoldArr[goSell.GetComponent<DS_TopSlot>().tdSlot.inTopLv - 1] * 0.5f);
                }

                for (int i = 1; i < goSell.GetComponent<DS_TopSlot>().tdSlot.inTopLv; i++)
                {
                    inSellExp += i;
                }

                uiSellTop.enabled = false;
                uiSellTop_S2.enabled = true;
                uiSellTop_S2.spriteName = goSell.GetComponent<DS_TopSlot>().tdSlot.stSpriteName;

                lbSellGold.text = Cs_Stage2.instance.Gold(inSellPrice);
                lbSellExp.text = inSellExp + " Exp";

                Cs_Stage2.instance.goPnSell.SetActive(true);
                Cs_Stage2.instance.blPopup = true;

                FirebaseAnalytics.LogEvent("pop_sell_stage2");
            }
        }
    }

    public void BtnSellTop()
    { 
        // Re-reads the drop-stage flag, so the payout goes to the same stage that BtnPanel_Sell
        // priced as long as the flag has not changed in between.
        if (!Cs_Stage2.instance.blInDropStage)
        {
            Cs_Main.instance.GoldGain(inSellPrice, 0);
            Cs_Main.instance.Exp(inSellExp, Cs_Main.CHANGETYPE.ADD);
            // Main-stage experience is saved under "xp", stage 2 under "s2xp".
            PlayerPrefs.SetInt("xp", Cs_Main.instance.inExpNow);
            PlayerPrefs.Save();
            // Set(null) empties the sold slot.
            goSell.GetComponent<Cs_TopSlot>().Set(null);
            Cs_Main.instance.goPnSell.SetActive(false);
            Cs_Main.instance.blPopup = false;
        }
        else
        {
            Cs_Stage2.instance.GoldGain(inSellPrice, 0);
            Cs_Stage2.instance.Exp(inSellExp, Cs_Main.CHANGETYPE.ADD);
            PlayerPrefs.SetInt("s2xp", Cs_Stage2.instance.inExpNow);
            PlayerPrefs.Save();
            goSell.GetComponent<DS_TopSlot>().Set(null);
            Cs_Stage2.instance.goPnSell.SetActive(false);
            Cs_Stage2.instance.blPopup = false;
        }

        goSell = null;

        FirebaseAnalytics.LogEvent("btn_sell_sell");
    }
    #endregion

    /// <summary>
    /// Each button requests the in-app product at the same index that Label_Update uses for its
    /// price label.
    /// </summary>
    public void Btn_Shop_Bell_1000() { Cs_IAP.RequestBuyItem(0); }
    public void Btn_Shop_Bell_3000() { Cs_IAP.RequestBuyItem(1); }
    public void Btn_Shop_Bell_6000() { Cs_IAP.RequestBuyItem(2); }
    public void Btn_Shop_Bell_9000() { Cs_IAP.RequestBuyItem(3); }
    public void Btn_Shop_Bell_12000() { Cs_IAP.RequestBuyItem(4); }
    public void Btn_Shop_Bell_15000() { Cs_IAP.RequestBuyItem(5); }
    public void Btn_Shop_Bell_20000() { Cs_IAP.RequestBuyItem(6); }
    public void Btn_Shop_Bell_35000() { Cs_IAP.RequestBuyItem(7); }
    public void Btn_Shop_Bell_50000() { Cs_IAP.RequestBuyItem(8); }

    public void Btn_Go_Shop()
    {
        StartCoroutine("Go_Shop");
    }

    IEnumerator Go_Shop()
    {
        // Btn_Close_Front clears blPopup, which BtnPanel_Shop requires; the quarter-second wait
        // lets the front panel's reverse tween run before the shared goPnBlack tween is played
        // forward again.
        Btn_Close_Front();
        yield return new WaitForSeconds(0.25f);
        BtnPanel_Shop();
    }

    void Open_Front()
    {
        goPnFront.GetComponent<TweenScale>().PlayForward();
        goPnBlack.GetComponent<TweenAlpha>().PlayForward();
        Cs_Main.instance.blPopup = true;
    }

    public void Btn_Close_Front()
    {
        goPnFront.GetComponent<TweenScale>().PlayReverse();
        goPnBlack.GetComponent<TweenAlpha>().PlayReverse();

        // With the check mark set, today's date is saved as six digits (year, month, day) for
        // dontSeeInapp to parse.
        if (checking == 1)
            PlayerPrefs.SetString("date", DateTime.Now.ToString("yyMMdd"));

        Cs_Main.instance.blPopup = false;
    }

    int checking;
    public UISprite uiCheck;
    /// <summary>
    /// Toggles checking between 0 and 1 and shows the check sprite to match.
    /// </summary>
    public void Stop_Seeing()
    {
        if (checking == 0)
        {
            checking = 1;
            uiCheck.enabled = true;
        }
        else
        {
            checking = 0;
            uiCheck.enabled = false;
        }
    }

    /// <summary>
    /// Returns true, and so lets Start open the front panel, when today is later than the saved
    /// date. The default "000000" makes the first run true.
    /// </summary>
    public bool dontSeeInapp()
    {
        int YY = int.Parse(DateTime.Now.ToString("yy"));
        int MM = int.Parse(DateTime.Now.ToString("MM"));
        int DD = int.Parse(DateTime.Now.ToString("dd"));
        string savedDate = PlayerPrefs.GetString("date", "000000");
        int savedYY = int.Parse(savedDate.Substring(0, 2));
        int savedMM = int.Parse(savedDate.Substring(2, 2));
        int savedDD = int.Parse(savedDate.Substring(4, 2));

        // Day, month and year are compared separately. A saved 31st of one month against the 1st
        // of the next fails on the day but passes on the month. A saved December date against
        // January of the following year passes only on the year. The same day gives false.
        if (DD > savedDD)
            return true;
        else if (MM > savedMM)
            return true;
        else if (YY > savedYY)
            return true;

        return false;
    }
}
