/*
 * Inventory slot for one top. Set fills or empties it; Field and Return mark it running and raise
 * or lower DG_Main.FieldNow. PickUp dims the icon while a throw is in flight, and Cancel restores
 * the icon without touching the counters. DG_Main and DG_Top read and write blRunning and blMoving
 * directly.
 */
using UnityEngine;

public class DG_TopSlot : MonoBehaviour
{
    /// <summary>
    /// Every slot's Awake overwrites this field, so it refers to whichever slot woke last.
    /// </summary>
    public static DG_TopSlot _instance;

    public UISprite uiIcon;
    public UISprite uiPower;

    public TopData_DG tdSlot;

    public bool blRunning;
    public bool blPressing;
    public bool blMoving;

    /// <summary>
    /// RGBA tints for the icon: full, dimmed and hidden.
    /// </summary>
    Vector4 v4On = new Vector4(1, 1, 1, 1);
    Vector4 v4Half = new Vector4(0.5f, 0.5f, 0.5f, 0.8f);
    Vector4 v4Off = new Vector4(1, 1, 1, 0);

    void Awake()
    {
        _instance = this;
    }

    public void Set(TopData_DG tdData = null, int shopIndex = 0)
    {
        if (tdData == null)
        {
            tdSlot = null;
            uiIcon.color = v4Off;
        }
        else
        {
            tdSlot = tdData;
            uiIcon.spriteName = tdSlot.stSpriteName;
            uiIcon.color = v4On;
        }
    }

    public void Field()
    {
        uiPower.enabled = true;
        blRunning = true;

        DG_Main._instance.FieldNow++;

        DG_Main._instance.lbField.text = DG_Main._instance.FieldNow + "/" + DG_Main._instance.FieldMax;
    }

    public void PickUp()
    {
        uiIcon.color = v4Half;
    }

    public void Return()
    {
        uiIcon.color = v4On;
        uiPower.enabled = false;
        blRunning = false;

        DG_Main._instance.FieldNow--;

        DG_Main._instance.lbField.text = DG_Main._instance.FieldNow + "/" + DG_Main._instance.FieldMax;
    }

    /// <summary>
    /// Unlike Return, leaves blRunning and FieldNow unchanged.
    /// </summary>
    public void Cancel()
    {
        uiIcon.color = v4On;
        uiPower.enabled = false;
    }
}
