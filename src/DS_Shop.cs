/*
 * Runs the stage-2 shop panel: opening and closing it with tweens and Cs_Stage2's blPopup flag,
 * switching between the tops tab and the in-app tab, and refreshing the top buy buttons.
 * DS_ShopBtn objects add themselves to Shop_Btn when set up; Mng_ShopBtn greys them, and the list
 * is emptied on close. BtnEvent turns one button into a free-by-ad offer after 180 s, and
 * Rwd_Shop_Ad grants that top into the first empty inventory slot and restarts the timer.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class DS_Shop : MonoBehaviour
{
    public static DS_Shop instance;

    public bool blShopToggle = true;
    public GameObject goSell;
    public List<GameObject> Shop_Btn = new List<GameObject>();
    public GameObject goPnShop;
    #region
    public GameObject goPnBlack;
    public GameObject goFree;
    #endregion
    #region
    public GameObject goPnFront;
    #endregion
    #region
    public GameObject Scroll_View_Top;
    public GameObject Scroll_View_InApp;
    public UISprite[] Spr_Top;
    public DS_ShopBtn[] Btn_Buy_Top;
    public DS_ShopBtn EventBtn;

    public UILabel lbSellGold;
    public UILabel lbSellExp;
    public UILabel lbShopDia;
    public UILabel lbShopGold;
    public UISprite Btn_Top;
    public UISprite Btn_Other;
    public GameObject PnTop;
    public GameObject PnOther;
    public UILabel[] lbInappPrice;
    public UISprite uiSellTop;
    public UISprite uiCheck;
    public long inSellPrice;
    public int inSellExp;
    #endregion
    int checking;
    
    void Awake()
    {
        instance = this;
    }
    IEnumerator Start()
    {
        // After a 2 s delay, the ad offer timer starts only once inNewTop has reached 6.
        yield return new WaitForSeconds(2f);

        if (Cs_Stage2.instance.inNewTop >= 6)
        {
            StartCoroutine("BtnEvent");
        }
        Shop_Spr_Top();
    }

    public void BtnPanel_Shop()
    {
        if (!Cs_Stage2.instance.blPopup)
        {
            Cs_Stage2.instance.goPnShop.GetComponent<TweenScale>().PlayForward();
            goPnBlack.GetComponent<TweenAlpha>().PlayForward();
            Cs_Stage2.instance.blPopup = true;
            lbShopDia.text = Cs_Main.instance.inDia.ToString("n0");
            lbShopGold.text = Cs_Stage2.instance.Gold(Cs_Stage2.instance.inGold);

            // Refreshes whichever tab was last selected.
            if (blShopToggle) Shop_Spr_Top();
            else Label_Update();

            Firebase.Analytics.FirebaseAnalytics.LogEvent("btn_main_shop");
        }
    }

    void Label_Update()
    {
        for (int i = 0; i < lbInappPrice.Length; i++)
        {
            // Price labels map by index onto Cs_IAP.me.munit, so munit needs at least as many
            // entries as lbInappPrice.
            lbInappPrice[i].text = Cs_IAP.me.munit[i] + "";
        }
    }

    public void PnShop_Close()
    {
        // Using Tween
        Cs_Stage2.instance.goPnShop.GetComponent<TweenScale>().PlayReverse();
        goPnBlack.GetComponent<TweenAlpha>().PlayReverse();

        Cs_Stage2.instance.blPopup = false;
        // Greys every registered button, then clears the list; the next BtnSetting calls register
        // them again.
        Mng_ShopBtn(true);
        Shop_Btn.Clear();

        // A pending not-enough-diamonds flag opens the comeback panel right after closing and
        // keeps blPopup set.
        if (Cs_Stage2.instance.blnotEnoughDia)
        {
            Cs_Stage2.instance.goPnComeback.SetActive(true);
            Cs_Stage2.instance.blPopup = true;
            Cs_Stage2.instance.blnotEnoughDia = false;
        }
    }

    public void Btn_Shop_Top()
    {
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
        // The first inNewTop top sprites are untinted, and buttons are set up for the first
        // inNewTop - 2. Example: inNewTop 8 lights 8 sprites and sets buttons 0 to 5.
        for (int i = 0; i < Cs_Stage2.instance.inNewTop; i++)
        {
            Spr_Top[i].color = new Color(1f, 1f, 1f);
        }

        for (int i = 0; i < Cs_Stage2.instance.inNewTop - 2; i++)
        {
            Btn_Buy_Top[i].BtnSetting();
        }
    }

    public void Mng_ShopBtn(bool reset)
    {
        if (!reset)
        {
            // Only greys buttons that can't be afforded; un-greying happens in
            // DS_ShopBtn.BtnSetting.
            for (int i = 0; i < Shop_Btn.Count; i++)
            {
                switch (Shop_Btn[i].GetComponent<DS_ShopBtn>().BtnType)
                {
                    case DS_ShopBtn.btn_type.purch_gold:
                        if (Cs_Stage2.instance.inGold < Shop_Btn[i].GetComponent<DS_ShopBtn>().lcostGold)
                        {
                            Shop_Btn[i].GetComponent<DS_ShopBtn>().goInactive.SetActive(true);
                        }
                        break;

                    case DS_ShopBtn.btn_type.purch_dia:
                        if (Cs_Main.instance.inDia < Shop_Btn[i].GetComponent<DS_ShopBtn>().incostDia)
                        {
                            Shop_Btn[i].GetComponent<DS_ShopBtn>().goInactive.SetActive(true);
                        }
                        break;
                }
            }
        }
        else
        {
            for (int i = 0; i < Shop_Btn.Count; i++)
            {
                Shop_Btn[i].GetComponent<DS_ShopBtn>().goInactive.SetActive(true);
            }
        }
    }

    public IEnumerator BtnEvent()
    {
        // After 180 s, the button at inNewTop - 5 becomes the ad button. Example: inNewTop 6 picks
        // Btn_Buy_Top[1].
        float coolTime = 180f;
        yield return new WaitForSeconds(coolTime);
        EventBtn = Btn_Buy_Top[Cs_Stage2.instance.inNewTop - 5];
        EventBtn.BtnType = DS_ShopBtn.btn_type.purch_ad;
        EventBtn.GetComponent<DS_ShopBtn>().BtnSetting();
        goFree.SetActive(true);
    }

    public void Rwd_Shop_Ad()
    {
        #region require Gift occupy
        // The first slot whose "S2inv" + i pref is 0 gets a TopData built from EventBtn.index, and
        // the loop stops; with no such slot nothing is granted.
        for (int i = 0; i < Cs_Stage2.instance.inInven; i++)
        {
            if (PlayerPrefs.GetInt("S2inv" + i) == 0)
            {
                TopData tdGet = new TopData(EventBtn.index, "s2top_" + EventBtn.index, 0, EventBtn.index);
                GameObject.Find("S2inv" + i).GetComponent<DS_TopSlot>().Set(tdGet);
                Cs_Stage2.instance.blGiftOverlap = false;
                break;
            }
        }
        #endregion
        // Reverts the button to gold, hides the free badge, restarts the cooldown and closes the
        // panel.
        EventBtn.BtnType = DS_ShopBtn.btn_type.purch_gold;
        goFree.SetActive(false);
        StartCoroutine("BtnEvent");
        PnShop_Close();
    }
}
