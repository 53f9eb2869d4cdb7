/*
 * One shop buy button for a top level parsed from its object name. BtnSetting prices it in gold
 * via Cs_Stage2.Set_Price and in diamonds via costDiaArr, picks a gold, diamond or ad type,
 * restyles it and registers it in DS_Shop.Shop_Btn. OnClick needs the currency and a free
 * inventory slot from check_Inven, puts a new top there, then Change_Value deducts and saves the
 * currency.
 */
using UnityEngine;

public class DS_ShopBtn : MonoBehaviour {
    public enum btn_type
{
    none = 0,
    purch_gold = 1,
    purch_dia = 2,
    purch_ad = 3
};
    public UISprite sprType;
    public UILabel lbCost;
    public GameObject goInactive;
    public int index;
    public int incostDia;
    public long lcostGold;
    public bool blactiveCor;
    public btn_type BtnType;
    TopData tdGet;
    GameObject goSlot;
    UIButton this_Btn;
    UISprite this_Spr;
    // Use this for initialization
    void Start()
    {
        // The name from character 12 onward must parse as an integer, or int.Parse throws.
        index = int.Parse(gameObject.name.Substring(12));
        this_Btn = GetComponent<UIButton>();
        this_Spr = GetComponent<UISprite>();
    }

    public void BtnSetting(int i = 0)
    {
        lcostGold = Cs_Stage2.instance.Set_Price(index);
        // costDiaArr is read as 1-based, so index must be at least 1.
        incostDia = Cs_DB.instance.costDiaArr[index -1];
        // A nonzero argument only refreshes the two prices, with no restyling or registration.
        if (i == 0)
        {
            if (BtnType != btn_type.purch_ad)
            {
                // The two levels at inNewTop - 2 and inNewTop - 3 cost diamonds, and the rest cost
                // gold; an ad type is kept. Example: with inNewTop 10, levels 8 and 7 use
                // diamonds.
                if (index == Cs_Stage2.instance.inNewTop - 2 || index == Cs_Stage2.instance.inNewTop - 3)
                {
                    BtnType = btn_type.purch_dia;
                }
                else
                {
                    BtnType = btn_type.purch_gold;
                }
            }
            switch (BtnType)
            {
                case btn_type.purch_gold:
                    Change_Btn("gold_64", Cs_Stage2.instance.Gold(lcostGold));
                    Change_Color(0.68f, 0.52f,0.32f);
                    // Only removes the grey overlay when affordable; it is never turned on here.
                    if (Cs_Stage2.instance.inGold >= lcostGold)
                    {
                        goInactive.SetActive(false);
                    }
                    break;
                case btn_type.purch_dia:
                    Change_Btn("dia_64", incostDia.ToString());
                    Change_Color(0.93f, 0.5f, 0.79f);
                    if (Cs_Main.instance.inDia >= incostDia)
                    {
                        goInactive.SetActive(false);
                    }
                    break;
                case btn_type.purch_ad:
                    Change_Btn("icon_ad", "FREE!");
                    Change_Color(0.28f, 0.4f, 0.75f);
                    if (goInactive.activeSelf)
                    {
                        goInactive.SetActive(false);
                    }
                    break;
            }
            // Added on each call, so repeated settings add the object again until PnShop_Close
            // clears the list.
            DS_Shop.instance.Shop_Btn.Add(gameObject);
        }
    }

    public void Change_Btn(string stSpr, string stLb)
    {
        sprType.transform.localPosition = new Vector3(-70f, 0f, 0f);
        lbCost.enabled = true;
        sprType.spriteName = stSpr;
        lbCost.text = stLb;
    }

    /// <summary>
    /// Every button state gets the same colour, so hover and press leave the tint unchanged.
    /// </summary>
    void Change_Color(float r, float g, float b)
    {
        this_Spr.color = new Color(r, g, b);
        this_Btn.defaultColor = new Color(r, g, b);
        this_Btn.hover = new Color(r, g, b);
        this_Btn.pressed = new Color(r, g, b);
        this_Btn.disabledColor = new Color(r, g, b);
    }
    void OnClick()
    {
        switch (BtnType)
        {
            case btn_type.purch_gold:
                // check_Inven must succeed first, because it sets goSlot, the slot that receives
                // the new top.
                if (Cs_Stage2.instance.inGold >= lcostGold && check_Inven())
                {
                    tdGet = new TopData(index, "s2top_" + index, 0, 1);
                    goSlot.GetComponent<DS_TopSlot>().Set(tdGet);
                    Change_Value(0);
                    Cs_Audio.instance.AudioBuy();
                    Firebase.Analytics.FirebaseAnalytics.LogEvent("btn_shop_gold", "slevel", index + "");
                }
                else if (!Cs_Warning.instance.blWarning)
                {
                    // The warning starts only if one isn't already showing.
                    Cs_Warning.instance.StartCoroutine(Cs_Warning.instance.Warning(0));
                }
                break;

            case btn_type.purch_dia:
                if (Cs_Main.instance.inDia >= incostDia && check_Inven())
                {
                    tdGet = new TopData(index, "s2top_" + index, 0, 1);
                    goSlot.GetComponent<DS_TopSlot>().Set(tdGet);
                    Change_Value(1);
                    Cs_Audio.instance.AudioBuy();
                    Firebase.Analytics.FirebaseAnalytics.LogEvent("btn_shop_dia", "slevel", index + "");
                }
                else if (!Cs_Warning.instance.blWarning)
                {
                    Cs_Warning.instance.StartCoroutine(Cs_Warning.instance.Warning(0));
                }
                break;

            case btn_type.purch_ad:
                if (check_Inven())
                {
                    Cs_Ad.instance.Btn_Shop_DS();
                    // The flag is cleared again by DS_Shop.Rwd_Shop_Ad when the reward top is
                    // granted.
                    Cs_Stage2.instance.blGiftOverlap = true;
                }
                else if (!Cs_Warning.instance.blWarning)
                {
                    Cs_Warning.instance.StartCoroutine(Cs_Warning.instance.Warning(0));
                }
                break;
        }
    }

    void Change_Value(int type)
    {

        if (type == 0)
        {
            // Deducts gold and refreshes both gold labels with a bounce. It takes the next price
            // from Increase_buyCount, re-greys unaffordable buttons, and saves gold as a string
            // under "s2gold".
            Cs_Stage2.instance.inGold -= lcostGold;
            Cs_Stage2.instance.lbGold.text = Cs_Stage2.instance.Gold(Cs_Stage2.instance.inGold);
            DS_Shop.instance.lbShopGold.text = Cs_Stage2.instance.Gold(Cs_Stage2.instance.inGold);
            DS_Shop.instance.lbShopGold.GetComponent<TweenScale>().ResetToBeginning();
            DS_Shop.instance.lbShopGold.GetComponent<TweenScale>().PlayForward();

            lcostGold = Cs_Stage2.instance.Increase_buyCount(index);
            lbCost.text = Cs_Stage2.instance.Gold(lcostGold);
            DS_Shop.instance.Mng_ShopBtn(false);

            PlayerPrefs.SetString("s2gold", Cs_Stage2.instance.inGold.ToString());

        }
        else
        {
            Cs_Main.instance.inDia -= incostDia;
            Cs_Stage2.instance.lbDia.text = Cs_Main.instance.inDia.ToString("n0");
            DS_Shop.instance.lbShopDia.text = Cs_Main.instance.inDia.ToString("n0");

            // The diamond cost is reread from the same array entry, so it doesn't grow with
            // purchases.
            incostDia = Cs_DB.instance.costDiaArr[index - 1];
            lbCost.text = incostDia.ToString();
            DS_Shop.instance.Mng_ShopBtn(false);


            PlayerPrefs.SetInt("di", Cs_Main.instance.inDia);
        }
        // Flushes both the gold and the diamond pref writes to disk.
        PlayerPrefs.Save();
    }

    bool check_Inven()
    {
        for (int i = 0; i < Cs_Stage2.instance.inInven; i++)
        {
            // GetInt returns 0 for a missing key, so a slot with no saved pref also counts as
            // free; the slot object is found by the same "S2inv" + i name.
            if (PlayerPrefs.GetInt("S2inv" + i) == 0)
            {
                goSlot = GameObject.Find("S2inv" + i);
                return true;
            }
        }
        return false;
    }
}
