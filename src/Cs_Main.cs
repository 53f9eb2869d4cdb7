/*
 * Runs the main stage of a merge game. Awake loads saved progress from PlayerPrefs in Initialize,
 * migrates saves from older builds, and builds the starting UI. Start fills the inventory, may
 * show a comeback reward, and starts the timed event and gift coroutines. Gold, diamonds, level,
 * experience and inventory size live in fields and are written back to PlayerPrefs whenever they
 * change. Many methods check Cs_Stage2.instance.blInDropStage to act on either this stage's slots
 * and popup flag or the drop stage's. Level-up and new-top popups wait in goPnlist so that only
 * one shows at a time, and top prices come from per-level buy counts kept in PlayerPrefs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Firebase.Analytics;

/// <summary>
/// Other scripts reach this controller through the static instance, which Awake sets before loading
/// any saved data.
/// </summary>
public class Cs_Main : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake. Code inside this class also reads its own fields through it, as in New
    /// and BtnBuyTop.
    /// </summary>
    public static Cs_Main instance = null;
    public UILabel lbGold, lbDia, lbField, lbLv, lbExp, lbPrice, lbAutoTime, lbLvupGold, lbNewLv, lbComebackGold, lbComebackGift,
                    lbChance1, lbChance2, lbGift0, lbGift2, lbGiftTime, lbLimitBonus, lbDGInfo, lbDropInfo;
    public UISprite uiLvupSlot, uiLvupLimit, uiLvupShop, uiNewTop, uiNewTop_S2, uiChance1, uiChance2, uiChance1_S2, uiChance2_S2, uiGift0, uiGift2, uiGift0_S2, uiGift2_S2, uiAuto, uiSell, uiTimer, uiGetTop, uiGetTop_BG, uiEvent, uiComebackGift;
    public GameObject goExp, goReviewSolt, goPnInventory, goPnTuto0, goPnTuto1, goPnTuto2, goPnAchievement;                       //기본화면GameObject
    public GameObject goPnLvUp, goPnLvUpGrid, goPnNew, goPnChance, goPnGift, goPnAuto, goPnQuit, goPnSell, goPnShop, goPnComeback, goPnOption, goPnReview, goPnBlack;   //팝업GameObject
    /// <summary>
    /// Queue of popups waiting to be shown. New and Exp append to it and show a panel only when it
    /// is at index 0. BtnClose_inList removes the closed panel and shows the next one, and the
    /// Escape handler clears the whole queue.
    /// </summary>
    public List<GameObject> goPnlist = new List<GameObject>();
    public GameObject goPnDataInfo;
    public GameObject goBtnDG, goBtnDropStage;
    public GameObject pfGolden, pfEvent, pfAuto;                                                                          //프리팹GameObject
    public Transform tfField, tfEvent, tfGold;        
    public string stVersionCode;

    /// <summary>
    /// inGet is the level of the top that BtnBuyTop creates. It is also the buyCount key suffix
    /// used for pricing, and Change_InGet raises it one step at a time, up to 25.
    /// </summary>
    public int inLv, inInven, inGet;                                                               //Level, 인벤토리갯수, 생성가능한 Top의 최대값
    public long inGold;
    public int inDia;                                                                            //내가 가진 돈
    public int inBuy, buyCount;                                                                  //구입횟수, TopPrice 계산용 구입횟수
    public long inPrice;                                                                      //추가버튼 가격
    public int inBuyTop, inSellTop, inNewTop, inGoldenTop, inOpenTop;                                            //자동구매횟수, 자동판매횟수, NewTop한계, 골든탑 처치횟수
    public int inFieldMax, inFieldNow;                                                   //필드최대갯수, 현재필드내 Top 갯수
    public int inExpMax, inExpNow;                                                       //최대경험치, 현재경험치
    public int shootCount;
    public int AdCount;
    /// <summary>
    /// blPopup blocks buying and the review popup while a panel is open. blTuto0 and blTuto1 track
    /// the tutorial steps that BtnBuyTop and New move through.
    /// </summary>
    public bool blPopup, blTuto0, blTuto1, blTutoflag;
    public bool blLimitBonus = false;
    public bool blGiftOverlap = false;
    public bool blwarning = false;
    public bool blStartEventCor = false;
    public bool SendGift = false;
    int inEventTime;
    int inEventType;
    int inGiftTime;
    /// <summary>
    /// Time.time of the last Escape press that was acted on, used for the one-second gap in Update.
    /// </summary>
    float currentTime;
    /// <summary>
    /// Half of the most recent GoldGain amount. Type 1 gains add it when blLimitBonus is set.
    /// </summary>
    double limBonusPoint;

    /// <summary>
    /// Counts the gifts Gift actually placed since Comeback reset it to 0. The comeback panel shows
    /// this count.
    /// </summary>
    int inGift;
    /// <summary>
    /// Gold that the comeback buttons pay out. Each button clears it to 0 after paying.
    /// </summary>
    public long comeback_Point;
    public bool blnotEnoughDia;

    public UIAtlas _Atlas0;
    public UIAtlas _Atlas1;

    /// <summary>
    /// Deletes every PlayerPrefs key, including those with the s2 prefix that the drop stage uses.
    /// Fields already loaded into memory keep their values.
    /// </summary>
    public void Reset()
    {
        PlayerPrefs.DeleteAll();
        Debug.Log("Reset");
    }


    /// <summary>
    /// Initialize runs in Awake rather than Start, so the loaded values exist before the Start
    /// methods of other components run.
    /// </summary>
    private void Awake()
    {
        instance = this;
        Initialize();
    }

    private void OnApplicationPause(bool pause)
    {
    }

    /// <summary>
    /// Writes 0 to both the autotime key and the s2autotime key as the application closes.
    /// </summary>
    private void OnApplicationQuit()    //애플리케이션 종료
    {
        Cs_Time.Time();
        PlayerPrefs.SetInt("autotime", 0);
        PlayerPrefs.SetInt("s2autotime", 0);
    }

    /// <summary>
    /// blStartEventCor lets only one pending event wait at a time. The wait is 20 to 29 whole
    /// seconds, because the integer Random.Range excludes its maximum. The type is 0, 1 or 2: only
    /// type 0 outside the drop stage spawns the event prefab, and every other case spawns a golden
    /// top. The coroutine does not reschedule itself. Clearing the flag lets a later call start a
    /// new one.
    /// </summary>
    public IEnumerator CrtEvent()
    {
        if (blStartEventCor == false)
        {
            blStartEventCor = true;
            inEventTime = Random.Range(20, 30);
            inEventType = Random.Range(0, 3);
            yield return new WaitForSeconds(inEventTime);
            if (inEventType == 0)
            {
                if (Cs_Stage2.instance.blInDropStage == false)
                {
                    CreateEvent();
                }
                else
                {
                    StartCoroutine(CrtGoldenTop());
                }
            }
            else
            {
                StartCoroutine(CrtGoldenTop());
            }

            blStartEventCor = false;
        }
    }

    /// <summary>
    /// Waits 50 to 59 seconds, places a gift, then restarts itself by name. It therefore repeats
    /// for as long as this component runs.
    /// </summary>
    IEnumerator CrtGift()
    {
        inGiftTime = Random.Range(50, 60);
        yield return new WaitForSeconds(inGiftTime);
        Gift();
        StartCoroutine("CrtGift");
    }

    /// <summary>
    /// Forces the local scale to 1 whatever scale the prefab or its parent carries.
    /// </summary>
    void CreateEvent()
    {
        GameObject goEvent = Instantiate(pfEvent, tfEvent);
        goEvent.transform.localScale = Vector3.one;

    }

    /// <summary>
    /// A gift is a TopData of level -1 with sprite top_-1, the same marker that New and the
    /// comeback panel use. No gift is given during either tutorial step. The gift goes into the
    /// first of the first inInven slots whose saved key is 0. If every slot is occupied, nothing
    /// happens and inGift does not change. GameObject.Find only finds active objects named inven
    /// plus the index.
    /// </summary>
    public void Gift()               //인벤토리에 선물생성
    {

        TopData tdGift = new TopData(-1, "top_-1", 1, 0);

        if (blTuto0 == false && blTuto1 == false)
        {
            for (int i = 0; i < inInven; i++)
            {
                if (PlayerPrefs.GetInt("inven" + i) == 0)
                {
                    GameObject goGift = GameObject.Find("inven" + i);
                    goGift.GetComponent<Cs_TopSlot>().Set(tdGift);
                    inGift++;
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Spawns the auto prefab under the cursor's field and tweens it to a random point with x from
    /// -300 to 300 and y from -250 to 150. A golden top then appears where the prefab landed, and a
    /// 20-second timer starts.
    /// </summary>
    public IEnumerator CrtGoldenTop()
    {
        Vector3 v3Now = new Vector3(0f, 1f, 0f);
        Vector3 v3Target = new Vector3(Random.Range(-300f, 300f), Random.Range(-250f, 150f), 0f);

        GameObject goAuto = Instantiate(pfAuto, Cs_Cursor.instance.tfField);
        goAuto.transform.position = v3Now;
        TweenPosition.Begin(goAuto, 0.2f, v3Target);
        yield return new WaitForSeconds(0.19f);
        Destroy(goAuto);

        // Destroy is deferred to the end of the frame, so goAuto's transform is still usable here.
        // The golden top is reparented to tfField in the same frame so that it is not destroyed
        // along with its parent.
        GameObject goTop = Instantiate(pfGolden, goAuto.transform);
        goTop.transform.SetParent(tfField);

        StartCoroutine(CrtGoldenTimer());
    }

    /// <summary>
    /// Drains uiTimer from full to empty over 20 seconds using per-frame deltaTime. After 5
    /// seconds, for example, the fill is 1 - 5/20 = 0.75. Several golden tops started close
    /// together run separate timers that all write to the same sprite.
    /// </summary>
    IEnumerator CrtGoldenTimer()
    {
        float time = 0f;
        while(time < 20f)
        {
            time += Time.deltaTime;
            uiTimer.fillAmount = 1f - (time / 20f);
            yield return null;
        }
    }


    /// <summary>
    /// Loads the level first so that Calc_Exp can set inExpMax before the saved experience is read.
    /// A new player starts at level 1 with 2 inventory slots, 3 field places and top level 1 to
    /// buy.
    /// </summary>
    public void Initialize()
    {
        inDia = PlayerPrefs.GetInt("di", 0);
        inLv = PlayerPrefs.GetInt("lv", 1);
        Calc_Exp();
        inExpNow = PlayerPrefs.GetInt("xp", 0);
        inInven = PlayerPrefs.GetInt("iv", 2);
        inFieldMax = PlayerPrefs.GetInt("fd", 3);
        inGet = PlayerPrefs.GetInt("gt", 1);
        inBuy = PlayerPrefs.GetInt("by", 0);
        inNewTop = PlayerPrefs.GetInt("nt", 1);
        inGoldenTop = PlayerPrefs.GetInt("gdt", 0);
        inOpenTop = PlayerPrefs.GetInt("ot", 0);

        stVersionCode = PlayerPrefs.GetString("vc", "1.00.00");

        // The saved version string has its dots removed and is compared as a whole number, so
        // "1.00.00" (no saved version) becomes 10000. Each block like this one migrates saves from
        // builds at or below that number.
        if (int.Parse(stVersionCode.Replace(".", string.Empty)) <= 13101)
        {
            // These older saves kept gold in the int key gd. It is copied as text into the gold
            // key, which holds a long. A negative stored value is replaced by int.MaxValue.
            inGold = PlayerPrefs.GetInt("gd", 2000);

            if (inGold < 0)
            {
                inGold = int.MaxValue;
            }

            PlayerPrefs.SetString("gold", inGold.ToString());
        }

        // Saves from these builds that already have 15 or more slots get the review flag, so the
        // review slot is not offered to them.
        if(int.Parse(stVersionCode.Replace(".", string.Empty)) <= 14001)
        {
            if(inInven >= 15)
            {
                PlayerPrefs.SetInt("review", 1);
            }
        }

        // Grants the field size and buy level that these levels unlock: field max 8 from level 40,
        // and buy level 9, 10 or 11 from level 60, 65 or 70.
        if(int.Parse(stVersionCode.Replace(".", string.Empty)) <= 14601)
        {
            if(inLv >= 40)
            {
                inFieldMax = 8;
                PlayerPrefs.SetInt("fd", inFieldMax);
            }

            if (inLv >= 60)
            {
                inGet = 9;
                if (inLv >= 65)
                {
                    inGet = 10;
                    if (inLv >= 70)
                    {
                        inGet = 11;
                    }
                }
                PlayerPrefs.SetInt("gt", inGet);
            }

            
        }


        // Saves before gold is read below, so any migrated gold value is already stored under the
        // gold key.
        PlayerPrefs.Save();


        inGold = long.Parse(PlayerPrefs.GetString("gold", "2000"));

        // A missing inven0 key means a fresh install. The tutorial starts, keys for slots 1 to 14
        // are written as empty and unlocked, and slot 0 is given the value 1. Keys for 15 slots
        // are written even though only 2 are open.
        if (!PlayerPrefs.HasKey("inven0"))
        {
            blPopup = true;
            blTuto0 = true;
            goPnTuto0.SetActive(true);
            for (int i = 1; i < 15; i++)
            {
                PlayerPrefs.SetInt("inven" + i, 0);
                PlayerPrefs.SetInt("inven" + i + "lock", 0);
            }
            PlayerPrefs.SetInt("inven0", 1);
            PlayerPrefs.SetInt("inven0lock", 0);
        }

        // Storing the running version means the migration blocks above are skipped on later
        // launches once the version passes their thresholds.
        PlayerPrefs.SetString("vc", Application.version);

        stVersionCode = PlayerPrefs.GetString("vc", "1.00.00");

        // This checks the running build, not the saved one. A save with exactly 15 slots is raised
        // according to level: level 66, for example, gets 19 slots. Below level 30 it stays at 15.
        if (int.Parse(Application.version.Replace(".", string.Empty)) >= 14601)
        {
            if (inInven == 15)
            {
                if (inLv >= 75)
                {
                    inInven = 20;
                }
                else if (inLv >= 65)
                {
                    inInven = 19;
                }
                else if (inLv >= 50)
                {
                    inInven = 18;
                }
                else if (inLv >= 40)
                {
                    inInven = 17;
                }
                else if (inLv >= 30)
                {
                    inInven = 16;
                }
            }
            PlayerPrefs.SetInt("iv", inInven);

            
            uiGetTop.spriteName = "top_" + inGet;
            uiGetTop_BG.spriteName = "top_" + inGet;

            // These unlocks match the ones in New and Exp: the dungeon button from new-top level
            // 15 and the drop-stage button from level 24.
            if(inNewTop >= 15)
            {
                goBtnDG.GetComponent<UISprite>().color = new Color(1f, 1f, 1f, 1f);
                goBtnDG.GetComponent<UIButton>().enabled = true;
                lbDGInfo.enabled = false;

            }


            if(inLv >= 24)
            {
                goBtnDropStage.GetComponent<UISprite>().color = new Color(1f, 1f, 1f, 1f);
                goBtnDropStage.GetComponent<UIButton>().enabled = true;
                lbDropInfo.enabled = false;
            }

        }

        // The review slot shows from level 10 until the review flag is set.
        if(inLv >= 10 && PlayerPrefs.GetInt("review", 0) == 0)
        {
            goReviewSolt.SetActive(true);
        }
        else if(inLv < 10 && goReviewSolt.activeSelf)
        {
            goReviewSolt.SetActive(false);
        }

        PlayerPrefs.Save();

        inPrice = Set_Price(inGet);

        // With a duration of 0 the fill is set at once. inExpMax is at least 1 because the level
        // is at least 1, so the division is defined.
        TweenFill.Begin(goExp, 0.0f, (float)inExpNow / (float)inExpMax);

        lbLv.text = inLv.ToString();
        lbGold.text = Gold(inGold);

        // Moves the gold icon left by 18 units per character of the label, plus 30. For example,
        // "2,000" has 5 characters, giving -120.
        float textLength = lbGold.text.Length;
        tfGold.localPosition = new Vector2(-18f * textLength - 30f, 0f);

        if (inPrice == 0)
        {
            lbPrice.text = "GET TOP!";
        }
        else
        {
            lbPrice.text = Gold(inPrice);
        }
        lbDia.text = inDia.ToString("n0");
        lbField.text = inFieldNow + "/" + inFieldMax;
        lbExp.text = inExpNow + " / " + inExpMax;
        goExp.GetComponent<UISprite>().fillAmount = (float)inExpNow / (float)inExpMax;

    }

    /// <summary>
    /// Comeback is skipped when the dungeon flag on Cs_Connect is set. The update notice opens when
    /// the stored notice version differs from the running version. If nothing was ever stored, the
    /// empty string passes false, so no update event is logged.
    /// </summary>
    void Start()
    {
        if(!Cs_Connect.instance.inDungeonFlag)
        {
            Comeback();
        }
        Start_Setting();
        StartCoroutine(CrtEvent());
        StartCoroutine(CrtGift());
        Cs_Connect.instance.calc_PlusGold();

        // 새로 Play 빌드한 유저(이전 빌드한적 없거나, 종료 전 액션)는 뒤에 notice_version을 비워둠
        var notice_version = PlayerPrefs.GetString("active_notice", "");

        if (notice_version != Application.version)
        {
            Open_Update_Notice_Panel(notice_version.Length != 0);
        }

        shootCount = 0;
        // Picks a random value from 30 to 49 for AdCount and resets shootCount to 0.
        AdCount = Random.Range(30, 50);
    }

    /// <summary>
    /// Loads the stage-0 slot and top data, then repositions the grid so the layout matches the
    /// number of unlocked slots.
    /// </summary>
    public void Start_Setting()
    {
        Cs_Inventory.instance.LoadSlotData(inInven, 0);
        Cs_Inventory.instance.LoadTopData(0);

        goPnInventory.GetComponent<UIGrid>().Reposition();
    }

    /// <summary>
    /// Handles the Escape key only on Android and only outside the drop stage. GetKey is true on
    /// every frame the key is held, so the one-second gap keeps a single press from toggling the
    /// panels back and forth. With a popup open, every panel closes and the queue is cleared. With
    /// none open, the quit panel opens.
    /// </summary>
    private void Update()
    {
        if (Cs_Stage2.instance.blInDropStage == false)
        {
            if (Application.platform == RuntimePlatform.Android)
            {
                if (Input.GetKey(KeyCode.Escape) == true)
                {
                    if (Time.time - currentTime >= 1.0f)
                    {
                        if (blPopup == true)
                        {
                            goPnLvUp.SetActive(false);
                            goPnlist.Clear();
                            goPnNew.SetActive(false);
                            goPnChance.SetActive(false);
                            goPnGift.SetActive(false);
                            Cs_Auto.instance.BtnPanel_Auto_Close();
                            Cs_Shop.instance.PnShop_Close();
                            Cs_Dungeon.instance.BtnPanel_Dungeon_Close();
                            Cs_Menu.instance.Btn_Panel_Menu_Close();
                            goPnSell.SetActive(false);
                            goPnQuit.SetActive(false);
                            goPnComeback.SetActive(false);
                            goPnAchievement.SetActive(false);
                            blPopup = false;
                        }
                        else
                        {
                            goPnQuit.SetActive(true);
                            blPopup = true;
                        }
                        
                        currentTime = Time.time;
                    }
                }
            }
        }
        
    }

    /// <summary>
    /// Type 0 adds the gain and plays the label's scale tween. Type 1 adds the gain plus half of it
    /// when the limit bonus is on, so 1000 becomes 1500. Other types add nothing. Every call still
    /// caps gold at 10^18, refreshes the main and shop labels, and saves. BtnBuyTop calls
    /// GoldGain(0) after subtracting a price just to refresh the display and save.
    /// </summary>
    public void GoldGain(long gain, int type = 0)
    {
        limBonusPoint = gain * 0.5;
        switch (type)
        {
            case 0:
                inGold += gain;
                lbGold.GetComponent<TweenScale>().ResetToBeginning();
                lbGold.GetComponent<TweenScale>().PlayForward();
                break;

            case 1:
                inGold += gain + (blLimitBonus ? (long)limBonusPoint : 0);
                break;
        }

        if(inGold >= 1000000000000000000)
        {
            inGold = 1000000000000000000;
        }

        lbGold.text = Gold(inGold);
        Cs_Shop.instance.lbShopGold.text = Gold(inGold);
        float textLength = lbGold.text.Length;
        tfGold.localPosition = new Vector2(-18f * textLength - 30f, 0f);

        PlayerPrefs.SetString("gold", inGold.ToString());
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Each threshold is a strict greater-than, so exactly 1,000,000 falls through to "1,000,000",
    /// while 1,500,000 shows as "1.5 M". The #.## format drops trailing zeros, so 2,000,000 shows
    /// as "2 M". Amounts above 10^15 use the aa suffix. Zero and negative amounts show "0".
    /// </summary>
    public string Gold(long gold)
    {
        if (gold > 1000000000000000)
        {
            return string.Format("{0:#.##} aa", gold / 1000000000000000.0f);
        }
        else if (gold > 1000000000000)
        {
            return string.Format("{0:#.##} T", gold / 1000000000000.0f);
        }
        else if (gold > 1000000000)
        {
            return string.Format("{0:#.##} B", gold / 1000000000.0f);
        }
        else if (gold > 1000000)
        {
            return string.Format("{0:#.##} M", gold / 1000000.0f);
        }
        else if (gold > 0)
        {
            return string.Format("{0:#,###}", gold);
        }
        else
        {
            return "0";
        }
    }

    /// <summary>
    /// No reward is given when the value from Cs_Time.Time() is below 5, and the value is capped at
    /// 360. One gift is tried per 10 units, so at most 36, limited by free slots. The gold reward
    /// is level^5 × time × 0.02: level 10 with time 100 gives 100000 × 100 × 0.02 = 200,000. The
    /// drop stage's reward uses the same formula with its own level.
    /// </summary>
    public void Comeback()
    {
        int time = Cs_Time.Time();

        inGift = 0;

        if (time >= 5)
        {
            if(time >= 360)
            {
                time = 360;
            }

            int GiftLoop = time / 10;

            for (int i = 0; i < GiftLoop; i++)
                Gift();

            comeback_Point = (long)(Mathf.Pow(inLv, 5) * time * 0.02f);

            Cs_Stage2.instance.inLv = PlayerPrefs.GetInt("s2lv", 1);
            Cs_Stage2.instance.comeback_Point = (long)(Mathf.Pow(Cs_Stage2.instance.inLv, 5) * time * 0.02f);
            Cs_Stage2.instance.gift = GiftLoop;

            lbComebackGold.text = Gold((long)(Mathf.Pow(inLv, 5) * time * 0.02f));
            lbComebackGift.text = inGift.ToString();
            uiComebackGift.spriteName = "top_-1";

            goPnComeback.SetActive(true);
            blPopup = true;
            FirebaseAnalytics.LogEvent("act_comeback");
        }
    }

    /// <summary>
    /// Pays the stored reward once to whichever stage is active, then clears it so a second press
    /// pays nothing.
    /// </summary>
    public void BtnComeback()
    {
        if (!Cs_Stage2.instance.blInDropStage)
        {
            GoldGain(comeback_Point, 0);
            comeback_Point = 0;
            goPnComeback.SetActive(false);
            blPopup = false;
            FirebaseAnalytics.LogEvent("comeback_just_rew");
        }
        else
        {
            Cs_Stage2.instance.GoldGain(Cs_Stage2.instance.comeback_Point, 0);
            Cs_Stage2.instance.comeback_Point = 0;
            goPnComeback.SetActive(false);
            Cs_Stage2.instance.blPopup = false;
            FirebaseAnalytics.LogEvent("comeback_just_rew_stage2");
        }
    }

    /// <summary>
    /// With at least 5 diamonds, the diamonds are spent and saved before triple the reward is paid.
    /// Without enough diamonds, the comeback panel closes, its reward stays unpaid, and the shop
    /// opens on its other tab.
    /// </summary>
    public void BtnComeback_Dia()
    {
        if (inDia >= 5)
        {
            inDia -= 5;
            lbDia.text = inDia.ToString();
            Cs_Stage2.instance.lbDia.text = inDia.ToString();
            PlayerPrefs.SetInt("di", inDia);
            PlayerPrefs.Save();

            if (!Cs_Stage2.instance.blInDropStage)
            {
                GoldGain(comeback_Point * 3, 0);
                comeback_Point = 0;
                goPnComeback.SetActive(false);
                blPopup = false;
                
            }
            else
            {
                Cs_Stage2.instance.GoldGain(Cs_Stage2.instance.comeback_Point * 3, 0);
                Cs_Stage2.instance.comeback_Point = 0;
                goPnComeback.SetActive(false);
                Cs_Stage2.instance.blPopup = false;
            }
            FirebaseAnalytics.LogEvent("comeback_dia_rew");
        }
        else
        {
            if(!Cs_Stage2.instance.blInDropStage)
            {
                goPnComeback.SetActive(false);
                blPopup = false;

                blnotEnoughDia = true;
                Cs_Shop.instance.blShopToggle = false;
                Cs_Shop.instance.BtnPanel_Shop();
                Cs_Shop.instance.Btn_Shop_Other();
            }
            else
            {
                goPnComeback.SetActive(false);
                Cs_Stage2.instance.blPopup = false;

                Cs_Stage2.instance.blnotEnoughDia = true;
                Cs_Shop.instance.blShopToggle = false;
                Cs_Shop.instance.BtnPanel_Shop();
                Cs_Shop.instance.Btn_Shop_Other();
            }
            FirebaseAnalytics.LogEvent("not_enough_dia_go_shop");
        }
    }

    /// <summary>
    /// Pays double the stored reward to the active stage without spending diamonds, then clears it.
    /// </summary>
    public void ActComeback()
    {
        if (!Cs_Stage2.instance.blInDropStage)
        {
            GoldGain(comeback_Point * 2, 0);
            comeback_Point = 0;
            goPnComeback.SetActive(false);
            blPopup = false;
        }
        else
        {
            Cs_Stage2.instance.GoldGain(Cs_Stage2.instance.comeback_Point * 2, 0);
            Cs_Stage2.instance.comeback_Point = 0;
            goPnComeback.SetActive(false);
            Cs_Stage2.instance.blPopup = false;
        }
    }

    /// <summary>
    /// lv is the newly reached highest top level. The shop button is switched from ad to gold
    /// purchase using the previous inNewTop before it is overwritten: a previous value of 8, for
    /// example, selects index 3.
    /// </summary>
    public void New(int lv)
    {
        if (blTuto0 == true)
        {
            goPnTuto2.SetActive(false);

            blTuto0 = false;
            blTuto1 = false;
            blPopup = false;
        }
        if (inNewTop >= 6)
        {
            Cs_ShopBtn shopBtn = Cs_Shop.instance.Btn_Buy_Top[instance.inNewTop - 5];
            if (shopBtn.BtnType == Cs_ShopBtn.btn_type.purch_ad)
            {
                shopBtn.BtnType = Cs_ShopBtn.btn_type.purch_gold;
                Cs_Shop.instance.goFree.SetActive(false);
                shopBtn.GetComponent<Cs_ShopBtn>().BtnSetting(0);
                StartCoroutine(Cs_Shop.instance.BtnEvent());
            }
        }

        // The unlock checks for levels 6 and 15 below compare against this new value.
        inNewTop = lv;

        Cs_Achievement.instance.complete_check();
        if (inNewTop == 6)
        {
            StartCoroutine(Cs_Shop.instance.BtnEvent());
        }

        if (inNewTop == 15)
        {
            goBtnDG.GetComponent<UISprite>().color = new Color(1f, 1f, 1f, 1f);
            goBtnDG.GetComponent<UIButton>().enabled = true;
            lbDGInfo.enabled = false;

        }

        PlayerPrefs.SetInt("nt", lv);
        PlayerPrefs.Save();

        if (!Cs_Stage2.instance.blInDropStage)
        {
            uiNewTop.enabled = true;
            uiNewTop_S2.enabled = false;

            uiNewTop.spriteName = "top_" + lv;
        }
        else
        {
            uiNewTop.enabled = false;
            uiNewTop_S2.enabled = true;

            uiNewTop_S2.spriteName = "s2top_" + lv;
        }

        lbNewLv.text = "LV. " + lv;
        TopData td = new TopData(-1, "top_-1", 1, 0);

        // Places a gift marker into the cursor's slot 0 as the reward for the new level.
        Cs_Cursor.goSlot0.GetComponent<Cs_TopSlot>().Set(td);

        goPnlist.Add(goPnNew);
        if (goPnNew == goPnlist[0])
        {
            goPnNew.SetActive(true);
        }

        blPopup = true;

        // A higher inNewTop can let Change_InGet raise the buy level, so the price is recomputed
        // here.
        inPrice = Change_InGet(inPrice, inGet);
        lbPrice.text = Gold(inPrice);

        Cs_Achievement.instance.Achiv1(lv);
    }

    /// <summary>
    /// Remembers the slot until ActChance or BtnPanel_Close resolves it. The panel shows the two
    /// levels above the slot's top: a level 7 top shows 8 and 9. It reads Cs_TopSlot or DS_TopSlot
    /// depending on the active stage.
    /// </summary>
    public void Panel_Chance(GameObject go)
    {
        if (!Cs_Stage2.instance.blInDropStage)
        {
            merge = go;
            uiChance1.enabled = true;
            uiChance2.enabled = true;
            uiChance1_S2.enabled = false;
            uiChance2_S2.enabled = false;
            uiChance1.spriteName = "top_" + (merge.GetComponent<Cs_TopSlot>().tdSlot.inTopLv + 1);
            uiChance2.spriteName = "top_" + (merge.GetComponent<Cs_TopSlot>().tdSlot.inTopLv + 2);
            lbChance1.text = (merge.GetComponent<Cs_TopSlot>().tdSlot.inTopLv + 1).ToString();
            lbChance2.text = (merge.GetComponent<Cs_TopSlot>().tdSlot.inTopLv + 2).ToString();

            goPnChance.SetActive(true);

            blPopup = true;
        }
        else
        {
            merge = go;
            uiChance1.enabled = false;
            uiChance2.enabled = false;
            uiChance1_S2.enabled = true;
            uiChance2_S2.enabled = true;

            uiChance1_S2.spriteName = "s2top_" + (merge.GetComponent<DS_TopSlot>().tdSlot.inTopLv + 1);
            uiChance2_S2.spriteName = "s2top_" + (merge.GetComponent<DS_TopSlot>().tdSlot.inTopLv + 2);

            lbChance1.text = (merge.GetComponent<DS_TopSlot>().tdSlot.inTopLv + 1).ToString();
            lbChance2.text = (merge.GetComponent<DS_TopSlot>().tdSlot.inTopLv + 2).ToString();

            goPnChance.SetActive(true);

            Cs_Stage2.instance.blPopup = true;
        }
        
    }

    /// <summary>
    /// Must follow Panel_Chance, which sets merge. Merge_Effect(2) is the accepted path, and
    /// BtnPanel_Close runs Merge_Effect(1) when the panel is closed instead.
    /// </summary>
    public void ActChance()
    {
        if (!Cs_Stage2.instance.blInDropStage)
        {
            merge.GetComponent<Cs_TopSlot>().StartCoroutine(merge.GetComponent<Cs_TopSlot>().Merge_Effect(2));
            merge = null;

            goPnChance.SetActive(false);
            blPopup = false;
        }
        else
        {
            merge.GetComponent<DS_TopSlot>().StartCoroutine(merge.GetComponent<DS_TopSlot>().Merge_Effect(2));
            merge = null;

            goPnChance.SetActive(false);
            Cs_Stage2.instance.blPopup = false;
        }
    }

    /// <summary>
    /// The pending chance slot and gift slot, held between the Panel_ calls and their resolution.
    /// They are null when nothing is pending, and BtnPanel_Close tests them with Unity's
    /// object-to-bool conversion.
    /// </summary>
    GameObject merge;
    GameObject gift;
    TopData tdGift0, tdGift2;

    /// <summary>
    /// tdGift0 keeps the offered top so that closing the panel can restore it. tdGift2 is two
    /// levels higher with the active stage's sprite prefix: a level 5 offer gives 7.
    /// </summary>
    public void Panel_Gift(GameObject go, TopData td)
    {
        if (!Cs_Stage2.instance.blInDropStage)
        {
            gift = go;
            tdGift0 = td;
            tdGift2 = new TopData(td.inTopLv + 2, "top_" + (td.inTopLv + 2), 0, 0);
            uiGift0.enabled = true;
            uiGift2.enabled = true;
            uiGift0_S2.enabled = false;
            uiGift2_S2.enabled = false;
            uiGift0.spriteName = "top_" + td.inTopLv;
            uiGift2.spriteName = "top_" + tdGift2.inTopLv;
        }
        else
        {
            gift = go;
            tdGift0 = td;
            tdGift2 = new TopData(td.inTopLv + 2, "s2top_" + (td.inTopLv + 2), 0, 0);
            uiGift0.enabled = false;
            uiGift2.enabled = false;
            uiGift0_S2.enabled = true;
            uiGift2_S2.enabled = true;
            uiGift0_S2.spriteName = "s2top_" + td.inTopLv;
            uiGift2_S2.spriteName = "s2top_" + tdGift2.inTopLv;
        }

        lbGift0.text = td.inTopLv.ToString();
        lbGift2.text = tdGift2.inTopLv.ToString();

        goPnGift.SetActive(true);

        if (!Cs_Stage2.instance.blInDropStage)
        {
            blPopup = true;
        }
        else
        {
            Cs_Stage2.instance.blPopup = true;
        }
    }

    /// <summary>
    /// Replaces the slot's top with the +2 version and clears all pending gift state, so a later
    /// close cannot restore the old one.
    /// </summary>
    public void ActGift()
    {
        if (!Cs_Stage2.instance.blInDropStage)
        {
            gift.GetComponent<Cs_TopSlot>().Set(tdGift2);
            gift = null;
            tdGift0 = null;
            tdGift2 = null;

            goPnGift.SetActive(false);
            blPopup = false;
        }
        else
        {
            gift.GetComponent<DS_TopSlot>().Set(tdGift2);
            gift = null;
            tdGift0 = null;
            tdGift2 = null;

            goPnGift.SetActive(false);
            Cs_Stage2.instance.blPopup = false;
        }
        
    }

    /// <summary>
    /// Kinds of experience gain for Exp: ADD is the plain add, without type 0's doubling.
    /// </summary>
    public static class CHANGETYPE
    {
        public const int ADD = 1;
    }

    /// <summary>
    /// Type 0 doubles the gain, so 5 becomes 10, and any other type adds the plain amount. At most
    /// one level is gained per call. Example: at level 3 (max 9) with 8 experience, a gain of 1 at
    /// type 0 gives 10, which leaves 1 at level 4 with max 16. A larger excess stays above the new
    /// max until the next call.
    /// </summary>
    public void Exp(int getXp, int type = 0)
    {
        if (type == 0)
        {
            inExpNow = inExpNow + (getXp * 2);
        }
        else
        {
            inExpNow = inExpNow + getXp;
        }

        if (inExpNow >= inExpMax && inLv < 100)
        {
            Cs_Audio.instance.AudioPopup();
            uiLvupLimit.gameObject.SetActive(false);
            uiLvupShop.gameObject.SetActive(false);
            uiLvupSlot.gameObject.SetActive(false);
            inExpNow -= inExpMax;

            inLv++;

            if(inLv >= 24)
            {
                goBtnDropStage.GetComponent<UISprite>().color = new Color(1f, 1f, 1f, 1f);
                goBtnDropStage.GetComponent<UIButton>().enabled = true;
                lbDropInfo.enabled = false;
            }


            Cs_Achievement.instance.complete_check();

            Calc_Exp();

            // The reward for reaching level 2 is element 0 of lvUpGold.
            lbLvupGold.text = Gold(Cs_DB.instance.lvUpGold[inLv - 2]);
            GoldGain(Cs_DB.instance.lvUpGold[inLv - 2]);

            // Field size grows at level 3 and at every multiple of 10, stopping at 8. Starting
            // from 3 it becomes 4 at level 3, then reaches 8 at level 40.
            if (inLv == 3 && inFieldMax < 8)
            {
                inFieldMax++;
                uiLvupLimit.gameObject.SetActive(true);
                lbField.text = inFieldNow + "/" + inFieldMax;
                PlayerPrefs.SetInt("fd", inFieldMax);
            }
            if (inLv % 5 == 0 && inLv % 2 == 0 && inFieldMax < 8)
            {
                inFieldMax++;
                uiLvupLimit.gameObject.SetActive(true);
                lbField.text = inFieldNow + "/" + inFieldMax;
                PlayerPrefs.SetInt("fd", inFieldMax);

                if (inLv == 10)
                {
                    goReviewSolt.SetActive(true);
                }
            }
            // Inventory grows at even levels up to 20 (level 2 adds 3), then at 30, 40 and 50,
            // then at 65, 80 and 95. Starting from 2 with nothing else added, it reaches 14 at
            // level 20, 17 at level 50 and 20 at level 95.
            if (inInven < 20)
            {
                if (inLv < 21)
                {
                    if ((inLv) % 2 == 0)
                    {
                        if (inLv == 2)
                        {
                            AddInven(2);
                        }
                        AddInven(1);
                    }
                }
                else if (inLv < 51)
                {
                    if ((inLv - 20) % 10 == 0)
                    {
                        AddInven(1);
                    }
                }
                else
                {
                    if ((inLv - 50) % 15 == 0)
                    {
                        AddInven(1);
                    }
                }
            }

            lbLv.text = inLv.ToString();


            PlayerPrefs.SetInt("lv", inLv);
            // Queued like the new-top popup; it shows now only if nothing is ahead of it.
            goPnlist.Add(goPnLvUp);
            if (goPnLvUp == goPnlist[0])
            {
                goPnLvUp.SetActive(true);
            }

            blPopup = true;


            goPnLvUpGrid.GetComponent<UIGrid>().Reposition();
            goPnInventory.GetComponent<UIGrid>().Reposition();

            FirebaseAnalytics.LogEvent("pop_levelup");

            Cs_Achievement.instance.Achiv0(inLv);
        }

        lbExp.text = inExpNow + " / " + inExpMax;

        // At level 100, experience is held at 0 and the label reads "0 / 0".
        if (inLv >= 100)
        {
            inExpNow = 0;
            lbExp.text = 0 + " / " + 0;
        }
        TweenFill.Begin(goExp, 0.1f, (float)inExpNow / (float)inExpMax);

        PlayerPrefs.SetInt("xp", inExpNow);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Each pass raises inInven first, then unlocks using the new count: with 2 slots and count 2
    /// it calls UnlockSlot(3), then UnlockSlot(4). At 20 slots the review slot is retired and the
    /// review flag is set. The count is saved by key here, and Exp calls Save afterward.
    /// </summary>
    void AddInven(int count)
    {
        for (int i = 0; i < count; i++)
        {
            inInven++;
            Cs_Inventory.instance.UnlockSlot(inInven, 0);
        }
        if (inInven >= 20)
        {
            PlayerPrefs.SetInt("review", 1);
            goReviewSolt.SetActive(false);
        }
        uiLvupSlot.gameObject.SetActive(true);
        PlayerPrefs.SetInt("iv", inInven);
    }

    /// <summary>
    /// Experience needed per level. For example, level 20 needs 400, level 21 needs 21*28=588,
    /// level 41 needs 2050, level 61 needs 4392 and level 81 needs 7614. Level 100 uses the last
    /// formula too.
    /// </summary>
    void Calc_Exp()
    {
        if (inLv < 21)
        {
            inExpMax = inLv * inLv;
        }
        else if (inLv < 41)
        {
            inExpMax = inLv * (inLv + 7);
        }
        else if (inLv < 61)
        {
            inExpMax = inLv * (inLv + 9);
        }
        else if (inLv < 81)
        {
            inExpMax = inLv * (inLv + 11);
        }
        else
        {
            inExpMax = inLv * (inLv + 13);
        }
    }

    /// <summary>
    /// Resolves any pending choice before closing. A pending chance runs Merge_Effect(1), and a
    /// pending gift gets its original top back. Then the given panel closes and the active stage's
    /// popup flag is cleared.
    /// </summary>
    public void BtnPanel_Close(GameObject goPanel = null)
    {
        if (merge)
        {
            if(!Cs_Stage2.instance.blInDropStage)
            {
                merge.GetComponent<Cs_TopSlot>().StartCoroutine(merge.GetComponent<Cs_TopSlot>().Merge_Effect(1));
                merge = null;
            }
            else
            {
                merge.GetComponent<DS_TopSlot>().StartCoroutine(merge.GetComponent<DS_TopSlot>().Merge_Effect(1));
                merge = null;
            }
            
        }
        if (gift)
        {
            if(!Cs_Stage2.instance.blInDropStage)
            {
                gift.GetComponent<Cs_TopSlot>().Set(tdGift0);
                gift = null;
                tdGift0 = null;
                tdGift2 = null;
            }
            else
            {
                gift.GetComponent<DS_TopSlot>().Set(tdGift0);
                gift = null;
                tdGift0 = null;
                tdGift2 = null;
            }
        }

        goPanel.SetActive(false);
        if(!Cs_Stage2.instance.blInDropStage)
        {
            blPopup = false;
        }
        else
        {
            Cs_Stage2.instance.blPopup = false;
        }
        
    }

    /// <summary>
    /// Removes the closed panel from the active stage's queue and shows the next one. With a
    /// level-up panel and a new-top panel queued, for example, closing the level-up panel opens the
    /// new-top panel.
    /// </summary>
    public void BtnClose_inList(GameObject goPn = null)
    {
        BtnPanel_Close(goPn);
        if (!Cs_Stage2.instance.blInDropStage)
        {
            goPnlist.Remove(goPn);
            if (goPnlist.Count != 0)
            {
                goPnlist[0].SetActive(true);
                blPopup = true;
            }
        }
        else
        {
            Cs_Stage2.instance.goPnlist.Remove(goPn);
            if(Cs_Stage2.instance.goPnlist.Count != 0)
            {
                Cs_Stage2.instance.goPnlist[0].SetActive(true);
                Cs_Stage2.instance.blPopup = true;
            }
        }
    }

    public void BtnQuit()
    {
        Application.Quit();
    }
    /// <summary>
    /// Opens only when no other popup is showing.
    /// </summary>
    public void BtnReview_Slot()
    {
        if (!blPopup)
        {
            goPnReview.GetComponent<TweenScale>().PlayForward();
            goPnBlack.GetComponent<TweenAlpha>().PlayForward();
            blPopup = true;
        }
    }

    /// <summary>
    /// Closing the review popup grants one inventory slot and sets the review flag permanently,
    /// just as BtnGo_Review does.
    /// </summary>
    public void BtnClose_Review()
    {
        goPnReview.GetComponent<TweenScale>().PlayReverse();
        goPnBlack.GetComponent<TweenAlpha>().PlayReverse();
        blPopup = false;
        inInven++;
        Cs_Inventory.instance.UnlockSlot(inInven, 0);
        PlayerPrefs.SetInt("iv", inInven);
        PlayerPrefs.SetInt("review", 1);
        PlayerPrefs.Save();

        StartCoroutine(CrtReview());
    }

    /// <summary>
    /// Runs only while the review flag is unset: it grants the slot, logs the event, then opens the
    /// store page.
    /// </summary>
    public void BtnGo_Review()
    {
        if(PlayerPrefs.GetInt("review", 0) == 0)
        {
            BtnClose_Review();
            FirebaseAnalytics.LogEvent("btn_main_review_slot");
            Application.OpenURL("https://play.google.com/store/apps/details?id=com.brivevik.mergetops");
        }
        
    }

    /// <summary>
    /// Hides the review button, plays the slot's particle effect, and removes the slot after 1.5
    /// seconds so the effect can be seen.
    /// </summary>
    IEnumerator CrtReview()
    {
        reviewBtn.SetActive(false);
        goReviewSolt.GetComponentInChildren<ParticleSystem>().Play();
        yield return new WaitForSeconds(1.5f);
        goReviewSolt.SetActive(false);
    }


    public GameObject reviewBtn;
    private int count;

    /// <summary>
    /// A warning is started only when none is already showing: Warning(0) for a full inventory and
    /// Warning(5) for too little gold.
    /// </summary>
    public void BtnBuyTop()
    {
        if(!check_Inven())
        {
            if (!Cs_Warning.instance.blWarning)
            {
                Cs_Warning.instance.StartCoroutine(Cs_Warning.instance.Warning(0));
            }
        }
        else if (inGold < inPrice)
        {
            if (!Cs_Warning.instance.blWarning)
            {
                Cs_Warning.instance.StartCoroutine(Cs_Warning.instance.Warning(5));
            }
        }

        // Because && binds tighter than ||, the tutorial buy step (blTuto1 set, blTuto0 clear)
        // goes through whatever the gold or popup state. Outside it, a buy needs enough gold and
        // no open popup. The top goes into the first empty slot, and nothing is bought when every
        // slot is full.
        if(!instance.blTuto0 && instance.blTuto1 || (inPrice <= inGold && blPopup == false))
        {
            for (int i = 0; i < inInven; i++)
            {
                if (PlayerPrefs.GetInt("inven" + i) == 0)
                {
                    TopData td = new TopData(inGet, "top_" + inGet, 0, 0);
                    GameObject go = GameObject.Find("inven" + i);
                    go.GetComponent<Cs_TopSlot>().Set(td);

                    inGold = inGold - inPrice;

                    GoldGain(0);
                    // Raises the saved buy count and price for this level, then lets Change_InGet
                    // move to the next level if this one has become too expensive.
                    inPrice = Increase_buyCount(inGet);
                    inPrice = Change_InGet(inPrice, inGet);
                    lbPrice.text = Gold(inPrice);

                    Cs_Audio.instance.AudioBuy();
                    FirebaseAnalytics.LogEvent("btn_main_buy");

                    Cs_Achievement.instance.Achiv2(inBuy + Total_buyCount());
                    Cs_Achievement.instance.complete_check();
                    break;
                }
            }
        }
        
        // Moves the tutorial to its last panel. Setting blTuto0 here closes the tutorial-only path
        // above, and New ends the tutorial.
        if (instance.blTuto1)
        {
            instance.goPnTuto1.SetActive(false);
            instance.goPnTuto2.SetActive(true);
            blTuto0 = true;
        }
    }

    /// <summary>
    /// Returns true when any of the first inInven slots has a saved value of 0.
    /// </summary>
    bool check_Inven()
    {
        for (int i = 0; i < instance.inInven; i++)
        {
            if (PlayerPrefs.GetInt("inven" + i) == 0)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// The price is costGoldArr[index-1] multiplied by 1.1 once per past purchase, then truncated:
    /// a base of 100 after 3 buys gives 133. The only free top is the first level-1 buy, when its
    /// own count and inBuy are both 0. The result is capped at 10^18.
    /// </summary>
    public long Set_Price(int index)
    {
        long get_Money = 0;
        buyCount = PlayerPrefs.GetInt("buyCount" + index, 0);

        if (buyCount == 0 && index == 1)
        {
            if (inBuy == 0)
            {
                get_Money = 0;
            }
            else
            {
                double d = Cs_DB.instance.costGoldArr[index - 1];
                for (int i = 0; i < buyCount; i++)
                {
                    d *= 1.1;
                }
                get_Money = (long)d;
            }
        }
        else
        {
            double d = Cs_DB.instance.costGoldArr[index - 1];
            for (int i = 0; i < buyCount; i++)
            {
                d *= 1.1;
            }
            get_Money = (long)d;
        }

        if (get_Money > 1000000000000000000)
        {
            get_Money = 1000000000000000000;
        }
        return get_Money;
    }

    /// <summary>
    /// Adds one purchase to the saved count for this level and returns the price of the next one: a
    /// count going from 2 to 3 gives base × 1.331. The field and label are updated only when this
    /// is the current buy level.
    /// </summary>
    public long Increase_buyCount(int index)
    {
        buyCount = PlayerPrefs.GetInt("buyCount" + index, 0);
        buyCount++;
        long get_Money;

        double d = Cs_DB.instance.costGoldArr[index - 1];
        for (int i = 0; i < buyCount; i++)
        {
            d *= 1.1;
        }
        get_Money = (long)d;
        
        if(index == inGet)
        {
            inPrice = get_Money;
            lbPrice.text = Gold(inPrice);
        }


        PlayerPrefs.SetInt("buyCount" + index, buyCount);
        PlayerPrefs.Save();

        if (get_Money > 1000000000000000000)
        {
            get_Money = 1000000000000000000;
        }

        return get_Money;
    }

    /// <summary>
    /// Moves the buy level up by one when it is below 25, when index is at most inNewTop - 5, and
    /// when price is above 60% of costGoldArr[index], the base cost of the next level. Example:
    /// with inGet 4 and inNewTop 10, a price above 0.6 of level 5's base switches buying to level 5
    /// and reprices it. Otherwise the price is returned unchanged.
    /// </summary>
    public long Change_InGet(long price, int index)
    {
        if (inGet < 25 && index <= inNewTop - 5 && price > Cs_DB.instance.costGoldArr[index] * 0.6)
        {
            inGet++;
            price = Set_Price(inGet);
            uiGetTop.spriteName = "top_" + inGet;
            uiGetTop_BG.spriteName = "top_" + inGet;

            PlayerPrefs.SetInt("gt", inGet);
        }

        return price;
    }

    /// <summary>
    /// Sums the saved buy counts under keys buyCount0 to buyCount29.
    /// </summary>
    public int Total_buyCount()
    {
        int total_Count = 0;
        for (int i = 0; i < 30; i++)
        {
            total_Count = total_Count + PlayerPrefs.GetInt("buyCount" + i, 0);
        }

        return total_Count;
    }

    /// <summary>
    /// Counts the occupied slots that do not hold a gift. The total is also kept in the count
    /// field.
    /// </summary>
    public int Count_Top()
    {
        count = 0;
        for (int i = 0; i < inInven; i++)
        {
            if (GameObject.Find("inven" + i).GetComponent<Cs_TopSlot>().blGift == false && PlayerPrefs.GetInt("inven" + i) > 0)
            {
                count++;
            }
        }

        return count;
    }


    public bool blUpdate;


    /// <summary>
    /// Storing the running version means the panel does not open again for this build. The
    /// version_update event is logged only for players who had a stored notice version.
    /// </summary>
    public void Open_Update_Notice_Panel(bool bUpdateUser)
    {
        goPnDataInfo.SetActive(true);
        blPopup = true;
        // 버전이 바뀌었으면 경고 (처음 빌드할 때는 무시) 
        if (bUpdateUser)
        {
            blUpdate = true;
            FirebaseAnalytics.LogEvent("version_update", "svalue", Application.version);
        }
        // 알림 갱신
        PlayerPrefs.SetString("active_notice", Application.version);
    }

    /// <summary>
    /// Stops auto mode and empties its gauge on both stages, then waits half a second before
    /// calling DownTops on every unlocked slot in both inventories. Each stage uses its own inInven
    /// count.
    /// </summary>
    public IEnumerator Top_Donw()
    {
        Cs_Auto.instance.inAutoTime = 0;
        Cs_Auto.instance.blAuto = false;
        Cs_Auto.instance.uiAutoGauge.fillAmount = 0;

        DS_Auto.instance.inAutoTime = 0;
        DS_Auto.instance.blAuto = false;
        DS_Auto.instance.uiAutoGauge.fillAmount = 0;
        yield return new WaitForSeconds(0.5f);


        for(int i = 0; i < inInven; i++)
        {
            Cs_Inventory.instance.lstInven[i].GetComponent<Cs_TopSlot>().DownTops();
        }

        for(int i = 0; i < Cs_Stage2.instance.inInven; i++)
        {
            Cs_Inventory.instance.lstInven_Stage2[i].GetComponent<DS_TopSlot>().DownTops();
        }
    }
}
