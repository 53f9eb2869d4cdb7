/*
 * Runs the gold-dungeon panel in the main scene. Opening it reloads the daily ticket count and
 * fills the preview slots from saved inventory levels. The player can then spend a ticket or 3
 * diamonds to load the Dungeon scene. Set_Top writes the sorted levels, the shown-slot limit and
 * the count of filled slots into Cs_Connect, whose fields carry that data into the dungeon. The
 * eighth slot stays locked at a limit of seven until Increse_Slot raises it.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using Firebase.Analytics;

public class Cs_Dungeon : MonoBehaviour
{
    public static Cs_Dungeon instance;

    public int inTicket;
    public bool BonusSlot;

    public GameObject goPnDungeon;
    public GameObject goPnBlack;
    public List<UISprite> lstTop;
    public GameObject goInactive;
    public GameObject goIconVideo;
    public GameObject goIconLock;
    public UISprite[] goTicket;
    public bool inDungeon;

    int temp = 0;

    void Awake()
    {
        instance = this;
    }

    /* BtnPanel_Dungeon
	 * UI - SubMenu - Dungeon
	 * 패널 애니메이션 실행
	*/
    public void BtnPanel_Dungeon()
    {
        // Does nothing while another popup is open or before inNewTop reaches 15.
        if (!Cs_Main.instance.blPopup && Cs_Main.instance.inNewTop >= 15)
        {
            //Top Slot Lock
            if (!BonusSlot)
            {
                lstTop[7].enabled = false;
                goInactive.SetActive(true);
                goIconVideo.SetActive(true);
                goIconLock.SetActive(true);

                // Without the bonus slot the dungeon takes only the seven highest tops; when
                // BonusSlot is already set, the limit Increse_Slot raised is kept as is.
                Cs_Connect.instance.inMaxcount = 7;
                Cs_Connect.instance.inLv = Cs_Main.instance.inLv;
            }

            Set_Top();
            //Dungeon Enter
            inTicket = PlayerPrefs.GetInt("dgticket", 2);

            //매일
            // A new day sets tickets back to 2. It does not add to what is left.
            if (xNetworkTime.isDateUpdated())
            {
                inTicket = 2;
                PlayerPrefs.SetInt("dgticket", inTicket);
            }

            Ticket_Img(inTicket);
            //Panel Animation
            goPnDungeon.GetComponent<TweenScale>().PlayForward();
            goPnBlack.GetComponent<TweenAlpha>().PlayForward();
            // Set after the tweens start, so other panels stay blocked until
            // BtnPanel_Dungeon_Close clears it.
            Cs_Main.instance.blPopup = true;

            //골드 던전 입장
            FirebaseAnalytics.LogEvent("btn_dungeon");

        }
    }

    /* BtnPanel_Dungeon_Close
	 * UI - SubMenu - Dungeon
	 * 패널 애니메이션 실행
	*/
    public void BtnPanel_Dungeon_Close()
    {
        goPnDungeon.GetComponent<TweenScale>().PlayReverse();
        goPnBlack.GetComponent<TweenAlpha>().PlayReverse();
        Cs_Main.instance.blPopup = false;
    }

    /* Set_Top
     * Unclocked TopSlot - Show Top
    */
    void Set_Top()
    {
        Cs_Connect.instance.inTops = 0;
        // Slots whose Cs_TopSlot is a gift keep the array's default 0, so they count as empty.
        Cs_Connect.instance.lvArr = new int[Cs_Main.instance.inInven];
        for (int i = 0; i < Cs_Main.instance.inInven; i++)
        {
            if (!GameObject.Find("inven" + i).GetComponent<Cs_TopSlot>().blGift)
            {
                Cs_Connect.instance.lvArr[i] = PlayerPrefs.GetInt("inven" + i);
            }
        }

        // Bubble sort, highest level first: levels {3, 0, 5} end as {5, 3, 0}, so empty slots fall
        // to the end.
        for (int a = 0; a < Cs_Main.instance.inInven; a++)
        {
            for (int b = 0; b < Cs_Main.instance.inInven - 1; b++)
            {
                if (Cs_Connect.instance.lvArr[b] < Cs_Connect.instance.lvArr[b + 1])
                {
                    temp = Cs_Connect.instance.lvArr[b];
                    Cs_Connect.instance.lvArr[b] = Cs_Connect.instance.lvArr[b + 1];
                    Cs_Connect.instance.lvArr[b + 1] = temp;
                }
            }
        }

        // Only the first inMaxcount entries are shown; a level of 0 gets the "null" sprite and is
        // not counted in inTops. Index 7 is reached only when the limit is 8, which re-enables the
        // sprite hidden while the slot was locked.
        for (int i = 0; i < Cs_Connect.instance.inMaxcount; i++)
        {
            if (Cs_Connect.instance.lvArr[i] > 0)
            {
                lstTop[i].spriteName = "top_" + Cs_Connect.instance.lvArr[i];
                Cs_Connect.instance.inTops++;
            }
            else
            {
                lstTop[i].spriteName = "null";
            }

            //잠긴 자리도 투명도 0으로 해서 불러오게
            if (i == 7)
                lstTop[7].enabled = true;
        }
    }

    /* Increse_Slot
     * Dungeon Bonus Slot Opened
     */
    public void Increse_Slot()
    {
        BonusSlot = true;
        // Raises the limit from 7 to 8 before Set_Top runs again, so the new slot is filled at
        // once.
        Cs_Connect.instance.inMaxcount++;
        goIconLock.SetActive(false);
        goIconVideo.SetActive(false);
        goInactive.SetActive(false);
        Set_Top();
    }

    /* Enter_Dungeon
     * UI - SubMenu - Dungeon - Btn_Enter
     * 1. 던전 입장권 차감
     * 2. Dungeon으로 씬넘어감
    */
    public void Enter_Dungeon()
    {
        if (inTicket > 0)
        {
            // The spent ticket is saved before the scene loads, so leaving the dungeon early still
            // costs it.
            inTicket--;
            PlayerPrefs.SetInt("dgticket", inTicket);
            PlayerPrefs.SetInt("autotime", Cs_Auto.instance.inAutoTime);
            PlayerPrefs.SetInt("s2autotime", DS_Auto.instance.inAutoTime);
            // LoadScene finishes on the next frame, so the flags and the analytics event below
            // still run here.
            SceneManager.LoadScene("Dungeon");
            inDungeon = true;
            Cs_Connect.instance.inDungeonFlag = true;

            FirebaseAnalytics.LogEvent("btn_dungeon_enter");
        }
        else
        {
            //입장권이 부족합니다
            if (!Cs_Warning.instance.blWarning)
                Cs_Warning.instance.StartCoroutine(Cs_Warning.instance.Warning(Field.Dungeon));
        }
    }

    public void Enter_Dungeon_Bell()
    {
        // Alternative entry paid with 3 diamonds; the ticket count is left untouched.
        if (Cs_Main.instance.inDia >= 3)
        {
            Cs_Main.instance.inDia -= 3;
            PlayerPrefs.SetInt("di", Cs_Main.instance.inDia);
            PlayerPrefs.SetInt("autotime", Cs_Auto.instance.inAutoTime);
            PlayerPrefs.SetInt("s2autotime", DS_Auto.instance.inAutoTime);
            SceneManager.LoadScene("Dungeon");
            inDungeon = true;
            Cs_Connect.instance.inDungeonFlag = true;

            FirebaseAnalytics.LogEvent("btn_dungeon_enter_bell");
        }
        else
        {
            //다이아 부족
            if (!Cs_Warning.instance.blWarning)
                Cs_Warning.instance.StartCoroutine(Cs_Warning.instance.Warning(Field.ShopAD));
        }
    }

    public void Ticket_Img(int ticket)
    {
        // A value of 2 clears both gradients. The 1 and 0 branches read the field rather than the
        // argument; the caller here passes that same field. Those branches turn the gradient on
        // for the second ticket image, then for both.
        if (ticket == 2)
        {
            goTicket[0].applyGradient = false;
            goTicket[1].applyGradient = false;
        }
        else if (inTicket == 1)
        {
            goTicket[1].applyGradient = true;
        }
        else if (inTicket == 0)
        {
            goTicket[0].applyGradient = true;
            goTicket[1].applyGradient = true;
        }
    }
}
