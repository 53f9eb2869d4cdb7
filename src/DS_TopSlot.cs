/*
 * Manages one slot of the top inventory. Set shows a level or clears the slot, and saves the level
 * and lock under the slot's object name. A click drops the running top named go_ plus this slot's
 * name, or unwraps a box into a random level. A long press toggles the lock, and Merge_Effect
 * raises the level after a half-second animation. Field and Return move the stage's on-field count
 * up and down and keep it right only when paired, while PickUp and Cancel only change the icon.
 */
using System.Collections;
using UnityEngine;

public class DS_TopSlot : MonoBehaviour
{
    public UISprite uiIcon;
    public UISprite uiGiftIcon;
    public UISprite AnimIcon_Left;
    public UISprite AnimIcon_Right;
    public UISprite uiPower;
    public UISprite uiLock;

    public TopData tdSlot;

    /// <summary>
    /// Icon tints used as colours: full, dimmed grey at alpha 0.8 while the top is out or picked
    /// up, and fully transparent for an empty slot.
    /// </summary>
    Vector4 v4On = new Vector4(1.0f, 1.0f, 1.0f, 1.0f);
    Vector4 v4Half = new Vector4(0.5f, 0.5f, 0.5f, 0.8f);
    Vector4 v4Off = new Vector4(1.0f, 1.0f, 1.0f, 0.0f);

    public bool blLock;
    /// <summary>
    /// True while the icon is a wrapped box or gift. OnClick opens it, and OnTooltip won't toggle
    /// the lock meanwhile.
    /// </summary>
    public bool blWrapping;
    public bool blRunning;
    public bool blPressing;
    /// <summary>
    /// Set by the top's Down for the half-second return; it blocks a second drop.
    /// </summary>
    public bool blMoving;
    public bool blGift;

    /// <summary>
    /// A null argument empties the slot and stores level 0 and lock 0. Otherwise level -1 gets a
    /// wider 130×90 box layout placed lower, and other levels get 110×110. Every call saves
    /// preferences, and a nonzero shop index turns the slot into a special gift.
    /// </summary>
    public void Set(TopData tdData = null)
    {
        blWrapping = false;
        if (tdData == null)
        {
            tdSlot = null;
            blLock = false;
            uiLock.enabled = false;
            uiIcon.color = v4Off;
            PlayerPrefs.SetInt(this.name, 0);
            PlayerPrefs.SetInt(this.name + "lock", 0);
        }
        else
        {
            tdSlot = tdData;
            if (tdSlot.inTopLv == -1)
            {
                uiIcon.width = 130;
                uiIcon.height = 90;
                uiIcon.transform.localPosition = new Vector2(0, 30);
            }
            else
            {
                uiIcon.width = 110;
                uiIcon.height = 110;
                uiIcon.transform.localPosition = new Vector2(0, 45);
            }
            uiIcon.spriteName = tdSlot.stSpriteName;
            uiIcon.color = v4On;
            if (tdSlot.inLock == 0)
            {
                blLock = false;
                uiLock.enabled = false;
            }
            else
            {
                blLock = true;
                uiLock.enabled = true;
            }
            //머지 일반
            uiIcon.GetComponent<TweenScale>().from = new Vector3(1.5f, 1.5f, 1);
            uiIcon.GetComponent<TweenScale>().to = new Vector3(1, 1, 1);
            uiIcon.GetComponent<TweenScale>().duration = 0.2f;
            uiIcon.GetComponent<TweenScale>().delay = 0;
            uiIcon.GetComponent<TweenScale>().style = UITweener.Style.Once;
            uiIcon.GetComponent<TweenScale>().ResetToBeginning();
            uiIcon.GetComponent<TweenScale>().PlayForward();
            //머지 후처리
            if (tdData.inTopLv < 0)
            {
                blWrapping = true;
                uiIcon.GetComponent<TweenScale>().from = new Vector3(0.9f, 0.9f, 1);
                uiIcon.GetComponent<TweenScale>().to = new Vector3(1, 1, 1);
                uiIcon.GetComponent<TweenScale>().duration = 1.1f;
                uiIcon.GetComponent<TweenScale>().delay = 1;
                uiIcon.GetComponent<TweenScale>().style = UITweener.Style.PingPong;
                uiIcon.GetComponent<TweenScale>().ResetToBeginning();
                uiIcon.GetComponent<TweenScale>().PlayForward();
            }
            if (tdSlot.inShopIndex != 0)
            {
                Special_Gift(true);
            }
            PlayerPrefs.SetInt(this.name, tdSlot.inTopLv);
            PlayerPrefs.SetInt(this.name + "lock", tdSlot.inLock);
        }
        PlayerPrefs.Save();
    }
    /// <summary>
    /// Experience is granted for the old level, then the new level is compared with the saved
    /// highest (s2nt, default 1) to announce a new top. The collider stays off during the 0.5 s
    /// animation, so the slot can't be clicked mid-merge. Set then saves the new level and plays
    /// the pop, e.g. level 4 with up 1 becomes s2top_5.
    /// </summary>
    public IEnumerator Merge_Effect(int up = 1)
    {
        Cs_Stage2.instance.Exp(tdSlot.inTopLv);
        int lv = tdSlot.inTopLv + up;
        if (lv > PlayerPrefs.GetInt("s2nt", 1))
        {
            Cs_Stage2.instance.New(lv);
        }
        MergeAnimation();
        yield return new WaitForSeconds(0.5f);
        AnimIcon_Left.enabled = false;
        AnimIcon_Right.enabled = false;
        tdSlot.inTopLv = lv;
        tdSlot.stSpriteName = "s2top_" + lv;
        tdSlot.inShopIndex = 0;
        Set(tdSlot);

        gameObject.GetComponent<BoxCollider>().enabled = true;
        Cs_Audio.instance.AudioMerge();
    }

    void MergeAnimation()
    {
        gameObject.GetComponent<BoxCollider>().enabled = false;

        // Makes the icon nearly invisible so the two animated halves show instead; Merge_Effect
        // hides them again afterwards.
        uiIcon.color = new Color(1f, 1f, 1f, 0.01f);
        AnimIcon_Left.enabled = true;
        AnimIcon_Right.enabled = true;
        AnimIcon_Left.spriteName = tdSlot.stSpriteName;
        AnimIcon_Right.spriteName = tdSlot.stSpriteName;
        AnimIcon_Left.GetComponent<Animation>().Play();
        AnimIcon_Right.GetComponent<Animation>().Play();
    }

    /// <summary>
    /// Called when the slot's top goes out on the field; Return undoes it.
    /// </summary>
    public void Field()
    {
        uiPower.enabled = true;
        uiIcon.color = v4Half;
        blRunning = true;
        Cs_Stage2.instance.inFieldNow++;
        Cs_Stage2.instance.lbField.text = Cs_Stage2.instance.inFieldNow + "/" + Cs_Stage2.instance.inFieldMax;
    }
    public void PickUp()
    {
        uiIcon.color = v4Half;
    }
    public void Return()
    {
        uiIcon.color = v4On;
        uiPower.enabled =false;
        blRunning = false;
        Cs_Stage2.instance.inFieldNow--;
        Cs_Stage2.instance.lbField.text = Cs_Stage2.instance.inFieldNow + "/" + Cs_Stage2.instance.inFieldMax;
    }
    public void Cancel()
    {
        uiIcon.color = v4On;
        uiPower.enabled = false;
    }

    void OnClick()
    {
        // Drops the top only if it is out and not already returning.
        if (blRunning && !blMoving)
        {
            GameObject go = GameObject.Find("go_" + this.name);
            if (!Cs_Stage2.instance.blInDropStage)
            {
                go.GetComponent<DS_Top>().Down();
            }
            else
            {
                go.GetComponent<DS_Top>().Down();
            }
        }
        // Unwrapping is ignored while a popup is open.
        if (blWrapping && !Cs_Stage2.instance.blPopup)
        {
            if(tdSlot.inTopLv == -1)
            {
                // Random.Range with ints excludes the upper bound. E.g. stage level 25 and
                // inNewTop 8 give Range(3, 5), so level 3 or 4. From inNewTop 6 upward, the top
                // three levels are left out.
                int newLv;
                if(Cs_Stage2.instance.inNewTop < 6)
                {
                    newLv = UnityEngine.Random.Range((Cs_Stage2.instance.inLv / 10)+1, Cs_Stage2.instance.inNewTop);
                }
                else
                {
                    newLv = UnityEngine.Random.Range((Cs_Stage2.instance.inLv / 10) + 1, Cs_Stage2.instance.inNewTop-3);
                }
                TopData tdGift = new TopData(newLv, "s2top_" + newLv, 0, 0);
                // The gift-panel chance is 10% per inGet above one, capped at 40%. E.g. inGet 3
                // gives 20%, checked against a roll of 0 to 99, and only once the saved nt value
                // exceeds 5.
                int inProbability = (Cs_Stage2.instance.inGet * 10) - 10;
                if(inProbability > 40)
                {
                    inProbability = 40;
                }
                if(inProbability > UnityEngine.Random.Range(0, 100) && PlayerPrefs.GetInt("nt") > 5)
                {
                    Cs_Main.instance.Panel_Gift(this.gameObject, tdGift);
                    Firebase.Analytics.FirebaseAnalytics.LogEvent("pop_gift_stage2");
                }
                else
                {
                    Set(tdGift);
                    Cs_Audio.instance.AudioOpen();
                }
                // The opened-box count rises and is saved whether the box went to the panel or
                // straight into the slot.
                Cs_Stage2.instance.inOpenTop++;
                PlayerPrefs.SetInt("s2ot", Cs_Stage2.instance.inOpenTop);
                PlayerPrefs.Save();
            }
            else if (blGift)
            {
                // A special gift shows the already stored top and clears its lock and shop index.
                uiIcon.enabled = true;
                uiGiftIcon.enabled = false;
                uiLock.enabled = false;
                blLock = false;
                tdSlot.inShopIndex = 0;
                uiIcon.GetComponent<TweenScale>().ResetToBeginning();
                uiIcon.GetComponent<TweenScale>().PlayForward();
                Cs_Audio.instance.AudioOpen();
                blGift = false;
            }
            blWrapping = false;
            Firebase.Analytics.FirebaseAnalytics.LogEvent("act_unwrap_stage2");
        }
    }
    void OnPress(bool isPressing)
    {
        blPressing = isPressing;
    }
    /// <summary>
    /// While the slot is held and not wrapped, this toggles the lock and saves it. Locking a
    /// running slot goes through OnClick, which drops its top; otherwise Cancel restores the icon.
    /// Either way the cursor is reset and grab is cleared.
    /// </summary>
    void OnTooltip()
    {
        if (tdSlot != null)
        {
            if (!blWrapping)
            {
                if (blPressing)
                {
                    if (blLock)
                    {
                        blLock = false;
                        uiLock.enabled = false;
                        if (!blRunning)
                        {
                            Cancel();
                        }
                        DS_Cursor.instance.Set();
                        DS_Cursor.instance.blGrab = false;
                        tdSlot.inLock = 0;
                        UnityEngine.PlayerPrefs.SetInt(this.name + "lock", 0);
                    }
                    else
                    {
                        blLock = true;
                        uiLock.enabled = true;
                        if (blRunning)
                        {
                            OnClick();
                        }
                        else
                        {
                            Cancel();
                        }
                        DS_Cursor.instance.Set();
                        DS_Cursor.instance.blGrab = false;
                        tdSlot.inLock = 1;
                        UnityEngine.PlayerPrefs.SetInt(this.name + "lock", 1);
                    }
                    UnityEngine.PlayerPrefs.Save();
                }
            }
        }
    }

    /// <summary>
    /// Drops this slot's top if it is out and not already returning, without the unwrapping part of
    /// OnClick.
    /// </summary>
    public void DownTops()
    {
        if (blRunning && !blMoving)
        {
            GameObject go = GameObject.Find("go_" + this.name);
            go.GetComponent<DS_Top>().Down();
        }
    }
    /// <summary>
    /// With true, hides the level icon behind the top_-2 gift sprite, marks the slot wrapped and
    /// gifted, and shows the lock sprite without setting blLock; false reverses these flags.
    /// </summary>
    public void Special_Gift(bool bl)
    {
        uiIcon.enabled = !bl;
        uiGiftIcon.spriteName = "top_-2";
        uiGiftIcon.enabled = bl;
        blWrapping = bl;
        blGift = bl;
        uiLock.enabled = bl;
    }
}
