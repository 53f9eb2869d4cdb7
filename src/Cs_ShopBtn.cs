/*
 * Drives one shop button that sells a top for gold, diamonds or an ad view. BtnSetting reads the
 * button's prices, picks its payment type, tints and labels it, and registers it with Cs_Shop.
 * OnClick later checks for a free inventory slot, spends the currency and places a new TopData
 * into that slot. check_Inven must run before a purchase because it is what stores the target slot
 * in goSlot. After each purchase, Change_Value updates balances, labels and PlayerPrefs and asks
 * Cs_Shop to refresh the buttons.
 */
using UnityEngine;


public class Cs_ShopBtn : MonoBehaviour
{
    public UISprite sprType;
    public UILabel lbCost;
    public GameObject goInactive;

    /// <summary>
    /// A 1-based shop level taken from the object's name in Start; costDiaArr is read at index - 1.
    /// </summary>
    public int index;
    public int incostDia;
    public long lcostGold;
    public bool blactiveCor;

    public enum btn_type
    {
        none,
        purch_gold,
        purch_dia,
        purch_ad
    }
    /// <summary>
    /// BtnSetting sets this unless it is already purch_ad, which it keeps.
    /// </summary>
    public btn_type BtnType;

    TopData tdGet;
    GameObject goSlot;

    UIButton this_Btn;
    UISprite this_Spr;

    void Start()
    {
        // Parses every character after the first twelve of the name, so twelve prefix characters
        // followed by "7" give index 7. A name of twelve or fewer characters, or a non-numeric
        // tail, throws.
        index = int.Parse(this.gameObject.name.Substring(12));
        this_Btn = GetComponent<UIButton>();
        this_Spr = GetComponent<UISprite>();
    }
    public void BtnSetting(int i = 0)
    {
        // Prices are refreshed on every call; only i == 0 also redraws the button and registers
        // it.
        lcostGold = Cs_Main.instance.Set_Price(index);
        incostDia = Cs_DB.instance.costDiaArr[index - 1];
        if (i == 0)
        {
            if (BtnType != btn_type.purch_ad)
            {
                // The two levels just below inNewTop - 1 are sold for diamonds. With inNewTop at
                // 10, indexes 8 and 7 become purch_dia and every other non-ad button becomes
                // purch_gold.
                if (index == Cs_Main.instance.inNewTop - 2 || index == Cs_Main.instance.inNewTop - 3)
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
                    Change_Btn("gold_64", Cs_Main.instance.Gold(lcostGold));
                    Change_Color(0.68f, 0.52f, 0.32f);
                    // This method only hides the goInactive overlay, and only when the balance
                    // covers the price.
                    if (Cs_Main.instance.inGold >= lcostGold)
                    {
                        goInactive.SetActive(false);
                    }
                    break;
                case btn_type.purch_dia:
                    Change_Btn("dia_64", Cs_DB.instance.costDiaArr[index - 1].ToString());
                    Change_Color(0.93f, 0.5f, 0.79f);
                    if (Cs_Main.instance.inDia >= incostDia)
                    {
                        goInactive.SetActive(false);
                    }
                    break;
                case btn_type.purch_ad:
                    Change_Btn("icon_ad", "FREE!");
                    Change_Color(0.28f, 0.4f, 0.75f);
                    if (goInactive.activeSelf == true)
                    {
                        goInactive.SetActive(false);
                    }
                    break;
            }
            Cs_Shop.instance.Shop_Btn.Add(this.gameObject);
        }
    }
    public void Change_Btn(string stSpr, string stLb)
    {
        // Moves the icon left to make room for the cost label, which is switched on in case it was
        // hidden.
        sprType.transform.localPosition = new Vector3(-70, 0, 0);
        lbCost.enabled = true;
        sprType.spriteName = stSpr;
        lbCost.text = stLb + "";
    }
    void Change_Color(float r, float g, float b)
    {
        // The same colour goes into every UIButton state, so the tint does not change on hover,
        // press or disable.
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
                // check_Inven runs first because it fills goSlot with the free slot that the new
                // top is placed in.
                if (check_Inven() == true)
                {
                    if (Cs_Main.instance.inGold >= lcostGold)
                    {
                        tdGet = new TopData(index, "top_" + index, 0, 1);
                        goSlot.GetComponent<Cs_TopSlot>().Set(tdGet);

                        Change_Value(0);
                        Cs_Audio.instance.AudioBuy();

                        Firebase.Analytics.FirebaseAnalytics.LogEvent("btn_shop_gold", "slevel", index.ToString());
                    }
                    else
                    {
                        // A warning is started only when none is showing; each kind of failure
                        // passes its own warning code.
                        if (Cs_Warning.instance.blWarning == false)
                        {
                            Cs_Warning.instance.StartCoroutine(Cs_Warning.instance.Warning(5));
                        }
                    }
                }
                else
                {
                    if (Cs_Warning.instance.blWarning == false)
                    {
                        Cs_Warning.instance.StartCoroutine(Cs_Warning.instance.Warning(0));
                    }
                }
                break;
            case btn_type.purch_dia:
                if (check_Inven() == true)
                {
                    if (Cs_Main.instance.inDia >= incostDia)
                    {
                        tdGet = new TopData(index, "top_" + index, 0, 1);
                        goSlot.GetComponent<Cs_TopSlot>().Set(tdGet);

                        Change_Value(1);
                        Cs_Audio.instance.AudioBuy();

                        Firebase.Analytics.FirebaseAnalytics.LogEvent("btn_shop_dia", "slevel", index.ToString());
                    }
                    else
                    {
                        if (Cs_Warning.instance.blWarning == false)
                        {
                            Cs_Warning.instance.StartCoroutine(Cs_Warning.instance.Warning(2));
                        }
                    }
                }
                else
                {
                    if (Cs_Warning.instance.blWarning == false)
                    {
                        Cs_Warning.instance.StartCoroutine(Cs_Warning.instance.Warning(0));
                    }
                }
                break;
            case btn_type.purch_ad:
                // The ad path fills no slot itself; it only requires a free one before handing off
                // to Cs_Ad.Btn_Shop and setting blGiftOverlap.
                if (check_Inven() == true)
                {
                    Cs_Ad.instance.Btn_Shop();
                    Cs_Main.instance.blGiftOverlap = true;
                }
                else
                {
                    if (Cs_Warning.instance.blWarning == false)
                    {
                        Cs_Warning.instance.StartCoroutine(Cs_Warning.instance.Warning(0));
                    }
                }
                break;
        }
    }
    /// <summary>
    /// A type of 0 charges gold; any other value charges diamonds.
    /// </summary>
    void Change_Value(int type)
    {
        if (type == 0)
        {
            Cs_Main.instance.inGold -= lcostGold;
            Cs_Main.instance.lbGold.text = Cs_Main.instance.Gold(Cs_Main.instance.inGold);
            Cs_Shop.instance.lbShopGold.text = Cs_Main.instance.Gold(Cs_Main.instance.inGold);
            Cs_Shop.instance.lbShopGold.GetComponent<TweenScale>().ResetToBeginning();
            Cs_Shop.instance.lbShopGold.GetComponent<TweenScale>().PlayForward();

            // The next gold price comes from Increase_buyCount, so each gold purchase of this
            // level can change its price, while the diamond branch re-reads the same costDiaArr
            // entry.
            lcostGold = Cs_Main.instance.Increase_buyCount(index);
            lbCost.text = Cs_Main.instance.Gold(lcostGold);
            Cs_Shop.instance.Mng_ShopBtn(false);

            // Gold is a long, so it is saved as a string; diamonds go through PlayerPrefs.SetInt.
            PlayerPrefs.SetString("gold", Cs_Main.instance.inGold.ToString());
        }
        else
        {
            Cs_Main.instance.inDia -= incostDia;
            Cs_Main.instance.lbDia.text = Cs_Main.instance.inDia.ToString("n0");
            Cs_Shop.instance.lbShopDia.text = Cs_Main.instance.inDia.ToString("n0");

            incostDia = Cs_DB.instance.costDiaArr[index - 1];
            lbCost.text = Cs_DB.instance.costDiaArr[index - 1] + "";
            Cs_Shop.instance.Mng_ShopBtn(false);

            PlayerPrefs.SetInt("di", Cs_Main.instance.inDia);
        }
        PlayerPrefs.Save();
    }
    bool check_Inven()
    {
        // Slots 0 to inInven - 1 are checked in order. The first whose "inven" + i key reads 0
        // (also the value returned for a missing key) counts as free, and its scene object becomes
        // goSlot. With inInven at 0 or every slot taken, the method returns false and goSlot keeps
        // its old value.
        for (int i = 0; i < Cs_Main.instance.inInven; i++)
        {
            if (PlayerPrefs.GetInt("inven" + i) == 0)
            {
                goSlot = GameObject.Find("inven" + i);
                return true;
            }
        }
        return false;
    }
}
