/*
 * Shows or hides inventory slots and fills them from PlayerPrefs, for either the main stage (stage
 * 0, 20 slots) or stage 2 (any other value, 15 slots). The number of unlocked slots decides which
 * slots are visible. A saved integer per slot picks the sprite name of the tower it holds, or
 * leaves the slot empty when the value is 0.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Data passed to a slot's Set: level, sprite name, lock value and shop index.
/// </summary>
public class TopData
{
    public int inTopLv;
    public string stSpriteName;
    public int inLock;
    public int inShopIndex;
    public TopData(int Lv, string Name, int Lock, int ShopIndex = 0)
    {
        inTopLv = Lv;
        stSpriteName = Name;
        inLock = Lock;
        inShopIndex = ShopIndex;
    }
}

public class Cs_Inventory : MonoBehaviour
{

    public static Cs_Inventory instance;

    public UIAtlas atlas;

    //메인
    public List<GameObject> lstInven;

    //스테이지2
    public List<GameObject> lstInven_Stage2;    

    void Start()
    {
        // Other scripts reach this object through instance, so it is null until Start has run.
        instance = this;
	}

    //인벤토리 슬롯 생성
    public void LoadSlotData(int inInven, int stage)
    {
        if (stage == 0)
        {
            // First shows all slots, then hides them from the last one down to inInven. Only the
            // first inInven slots stay visible. For example, inInven 5 leaves slots 0 to 4 visible
            // and 5 to 19 hidden. A value of 20 or more hides nothing.
            for (int i = 0; i < 20; i++)
            {
                lstInven[i].SetActive(true);
            }

            for (int i = 19; i >= inInven; i--)
            {
                lstInven[i].SetActive(false);
            }
        }
        else
        {
            for (int i = 0; i < 15; i++)
            {
                lstInven_Stage2[i].SetActive(true);
            }

            for (int i = 14; i >= inInven; i--)
            {
                lstInven_Stage2[i].SetActive(false);
            }
        }
    }


    //인벤토리 슬롯 추가
    public void UnlockSlot(int inInvenNum, int stage)
    {
        if (stage == 0)
        {
            // inInvenNum is counted from 1, so a count of 6 shows list index 5.
            lstInven[inInvenNum - 1].SetActive(true);
        }
        else
        {
            lstInven_Stage2[inInvenNum - 1].SetActive(true);
        }
    }

    //인벤토리 탑 데이터 불러오기
    public void LoadTopData(int stage)
    {
        if(stage == 0)
        {
            for (int i = 0; i < 20; i++)
            {
                // GetInt returns 0 for a missing key, so a slot that was never saved shows as
                // empty and gets Set(null).
                if (PlayerPrefs.GetInt("inven" + i) != 0)
                {
                    //수집상점의 탑
                    if (PlayerPrefs.GetInt("inven" + i) == -1)
                    {
                        // Both branches build the same data. The saved value gives the level and
                        // the sprite "top_" plus that value, for example "top_-1" or "top_4". The
                        // lock value is read from "inven" plus i plus "lock", and the shop index
                        // is always 0.
                        TopData topData = new TopData(PlayerPrefs.GetInt("inven" + i), "top_" + PlayerPrefs.GetInt("inven" + i), PlayerPrefs.GetInt("inven" + i + "lock"), 0);
                        lstInven[i].GetComponent<Cs_TopSlot>().Set(topData);
                    }
                    //일반 탑
                    else
                    {
                        TopData topData = new TopData(PlayerPrefs.GetInt("inven" + i), "top_" + PlayerPrefs.GetInt("inven" + i), PlayerPrefs.GetInt("inven" + i + "lock"), 0);
                        lstInven[i].GetComponent<Cs_TopSlot>().Set(topData);
                    }
                }
                else
                {
                    lstInven[i].GetComponent<Cs_TopSlot>().Set(null);
                }
            }
        }
        else
        {
            for (int i = 0; i < 15; i++)
            {
                if (PlayerPrefs.GetInt("S2inv" + i) != 0)
                {
                    //수집상점의 탑
                    if (PlayerPrefs.GetInt("S2inv" + i) == -1)
                    {
                        TopData topData = new TopData(PlayerPrefs.GetInt("S2inv" + i), "Event_0", PlayerPrefs.GetInt("S2inv" + i + "lock"), 0);
                        // This replaces the data built on the line above, so the slot gets
                        // "s2top_" plus the saved value, for example "s2top_-1".
                        topData = new TopData(PlayerPrefs.GetInt("S2inv" + i), "s2top_" + PlayerPrefs.GetInt("S2inv" + i), PlayerPrefs.GetInt("S2inv" + i + "lock"), 0);
                        lstInven_Stage2[i].GetComponent<DS_TopSlot>().Set(topData);
                    }
                    //일반 탑
                    else
                    {
                        TopData topData = new TopData(PlayerPrefs.GetInt("S2inv" + i), "s2top_" + PlayerPrefs.GetInt("S2inv" + i), PlayerPrefs.GetInt("S2inv" + i + "lock"), 0);
                        lstInven_Stage2[i].GetComponent<DS_TopSlot>().Set(topData);
                    }
                }
                else
                {
                    lstInven_Stage2[i].GetComponent<DS_TopSlot>().Set(null);
                }
            }
        }
    }
}
