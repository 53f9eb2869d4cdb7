/*
 * Fills the dungeon inventory slots from the sorted levels Cs_Connect carried over, one TopData_DG
 * per filled entry.
 */
using UnityEngine;
using System.Collections.Generic;

public class DG_Inven : MonoBehaviour
{
    public static DG_Inven _instance;

    #region 탑 15개의 인벤토리 슬롯 게임 오브젝트
    public List<GameObject> lstInven;
    #endregion

    #region awake
    void Awake()
    {
        _instance = this;
    }

    #endregion

    //사용할 탑 어떤 것인지
    public void LoadTopData_DG()
    {
        for (int i = 0; i < Cs_Connect.instance.inMaxcount; i++)
        {
            // Entries of 0 leave their slot untouched; only the first inMaxcount entries are read.
            if (Cs_Connect.instance.lvArr[i] > 0)
            {
                TopData_DG tdTemp = new TopData_DG(Cs_Connect.instance.lvArr[i], "top_" + Cs_Connect.instance.lvArr[i]);
                lstInven[i].GetComponent<DG_TopSlot>().Set(tdTemp);
            }
        }
    }
}
