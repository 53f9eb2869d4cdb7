/*
 * Shows one item of a merge grid as a slot icon and saves the slot's level and lock flag to
 * PlayerPrefs under the GameObject's name. Set fills or clears the slot. Merge_Effect animates a
 * merge, raises the level and passes the same TopData back through Set. Field and Return mark the
 * item as deployed or withdrawn and keep Cs_Main's shared field counter and label in step. OnClick
 * unwraps wrapped or gift slots, and a press followed by OnTooltip toggles the lock, with the bool
 * flags deciding which of these actions apply.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Cs_TopSlot : MonoBehaviour
{
    /// <summary>
    /// RGBA tints for uiIcon.color; v4Off hides the icon through zero alpha while the sprite stays
    /// enabled.
    /// </summary>
    UnityEngine.Vector4 v4On = new UnityEngine.Vector4(1, 1, 1, 1.0f);              //정상
    UnityEngine.Vector4 v4Half = new UnityEngine.Vector4(0.5f, 0.5f, 0.5f, 0.8f);   //전투준비
    UnityEngine.Vector4 v4Off = new UnityEngine.Vector4(1, 1, 1, 0.0f);             //비어있음

    public UISprite uiIcon;
    public UISprite uiGiftIcon;
    public UISprite AnimIcon_Left;
    public UISprite AnimIcon_Right;
    public UISprite uiPower;
    public UISprite uiLock;

    public TopData tdSlot;

    public bool blLock;
    public bool blWrapping;     //포장 상태
    public bool blRunning;      //전투 대기
    public bool blPressing;     //스와이프 인식, 다른 슬롯과 혼동 방지
    public bool blMoving;       //이동중인 Top의 클릭 방지
    public bool blGift;         //선물상자

    /// <summary>
    /// Null clears the slot and writes 0 to both PlayerPrefs keys. Otherwise the slot keeps a
    /// reference to tdData, so Merge_Effect's later edits act on this same object; it plays a 1.5
    /// to 1.0 pop and saves inTopLv and inLock.
    /// </summary>
    public void Set(TopData tdData = null)
    {
        // Cleared first so that only the negative-level branch or Special_Gift can mark the slot
        // as wrapped again.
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

            uiIcon.GetComponent<TweenScale>().from = new Vector3(1.5f, 1.5f, 1);
            uiIcon.GetComponent<TweenScale>().to = new Vector3(1.0f, 1.0f, 1);
            uiIcon.GetComponent<TweenScale>().duration = 0.2f;
            uiIcon.GetComponent<TweenScale>().delay = 0.0f;
            uiIcon.GetComponent<TweenScale>().style = UITweener.Style.Once;
            uiIcon.GetComponent<TweenScale>().ResetToBeginning();
            uiIcon.GetComponent<TweenScale>().PlayForward();
            
            // A negative level marks a wrapped item. The pop settings are replaced by a slow 0.9
            // to 1.0 PingPong pulse after a one-second delay, which keeps repeating.
            if (tdData.inTopLv < 0)
            {
                blWrapping = true;

                uiIcon.GetComponent<TweenScale>().from = new Vector3(0.9f, 0.9f, 1);
                uiIcon.GetComponent<TweenScale>().to = new Vector3(1.0f, 1.0f, 1);
                uiIcon.GetComponent<TweenScale>().duration = 1.1f;
                uiIcon.GetComponent<TweenScale>().delay = 1.0f;
                uiIcon.GetComponent<TweenScale>().style = UITweener.Style.PingPong;
                uiIcon.GetComponent<TweenScale>().ResetToBeginning();
                uiIcon.GetComponent<TweenScale>().PlayForward();
            }

            // A nonzero shop index turns the slot into a gift box: the icon is hidden and
            // blWrapping and blGift are set.
            if(tdSlot.inShopIndex != 0)
            {
                Special_Gift(true);
            }

            // Wrapped slots save their negative level as is.
            PlayerPrefs.SetInt(this.name, tdSlot.inTopLv);
            PlayerPrefs.SetInt(this.name + "lock", tdSlot.inLock);
        }

        PlayerPrefs.Save();
    }

    /// <summary>
    /// The level is read for Exp before it is raised. "nt" (default 1) holds the highest level
    /// seen: merging level 4 with up=1 gives 5, and New(5) fires if nt is 4. After the 0.5 s
    /// animation, the level, sprite "top_5" and cleared shop index are written, and Set saves them.
    /// The collider that MergeAnimation turned off is turned back on at the end.
    /// </summary>
    public IEnumerator Merge_Effect(int up = 1)
    {
        Cs_Main.instance.Exp(tdSlot.inTopLv, 0);
        int lv = tdSlot.inTopLv + up;
        if (lv > PlayerPrefs.GetInt("nt", 1))
        {
            Cs_Main.instance.New(lv);
        }

        MergeAnimation();

        yield return new WaitForSeconds(0.5f);

        AnimIcon_Left.enabled = false;
        AnimIcon_Right.enabled = false;

        tdSlot.inTopLv = lv;
        tdSlot.stSpriteName = "top_" + lv;
        tdSlot.inShopIndex = 0;

        Set(tdSlot);

        this.gameObject.GetComponent<BoxCollider>().enabled = true;
        Cs_Audio.instance.AudioMerge();
    }

    /// <summary>
    /// Both half-icons show the pre-merge sprite, because tdSlot is only updated after the wait in
    /// Merge_Effect.
    /// </summary>
    private void MergeAnimation()
    {
        base.gameObject.GetComponent<BoxCollider>().enabled = false;        //머지중 Top 조작 방지

        uiIcon.color = new UnityEngine.Color(1, 1, 1, 0.01f);               //합쳐지기전 Top 흐리게
        AnimIcon_Left.enabled = true;
        AnimIcon_Right.enabled = true;
        AnimIcon_Left.spriteName = tdSlot.stSpriteName;
        AnimIcon_Right.spriteName = tdSlot.stSpriteName;

        AnimIcon_Left.GetComponent<UnityEngine.Animation>().Play();
        AnimIcon_Right.GetComponent<UnityEngine.Animation>().Play();
    }

    /// <summary>
    /// Top 전투 준비
    /// </summary>
    public void Field()
    {
        // Deploys the item: dims the icon, shows the power sprite and adds one to Cs_Main's field
        // counter.
        uiIcon.color = v4Half;
        uiPower.enabled = true;
        blRunning = true;

        Cs_Main.instance.inFieldNow++;
        // The bonus turns on only when the counter exactly equals the maximum, e.g. 5 of 5.
        if (Cs_Main.instance.inFieldNow == Cs_Main.instance.inFieldMax)
        {
            Cs_Main.instance.blLimitBonus = true;
            Cs_Main.instance.lbLimitBonus.enabled = true;
        }

        // The label reads as current over maximum, e.g. "3/5".
        Cs_Main.instance.lbField.text = Cs_Main.instance.inFieldNow + "/" + Cs_Main.instance.inFieldMax;
    }

    /// <summary>
    /// Top 집기
    /// </summary>
    public void PickUp()
    {
        uiIcon.color = v4Half;
    }

    /// <summary>
    /// Top 내리기
    /// </summary>
    public void Return()
    {
        uiIcon.color = v4On;
        uiPower.enabled = false;
        blRunning = false;
        
        Cs_Main.instance.inFieldNow--;
        // Any count other than the maximum clears the bonus, so withdrawing from 5/5 to 4/5 turns
        // it off.
        if (Cs_Main.instance.inFieldNow != Cs_Main.instance.inFieldMax)
        {
            Cs_Main.instance.blLimitBonus = false;
            Cs_Main.instance.lbLimitBonus.enabled = false;
        }

        Cs_Main.instance.lbField.text = Cs_Main.instance.inFieldNow + "/" + Cs_Main.instance.inFieldMax;
    }

    /// <summary>
    /// Top 집기 취소
    /// </summary>
    public void Cancel()
    {
        // Unlike Return, this leaves blRunning and the field counter untouched.
        uiIcon.color = v4On;
        uiPower.enabled = false;
    }
    
    private void OnClick()
    {
        GameObject go;

        //클릭으로 떼어놓기
        if (blRunning && !blMoving)
        {
            go = UnityEngine.GameObject.Find("go_" + this.name);
            if (!Cs_Stage2.instance.blInDropStage)
            {
                go.GetComponent<Cs_Top>().Down();
            }
            else
            {
                go.GetComponent<DS_Top>().Down();
            }
        }

        // The unwrap check is separate from the withdraw above, so one click can do both.
        if (blWrapping && !Cs_Main.instance.blPopup)
        {
            if (tdSlot.inTopLv == -1)
            {
                int newLv;
                // The upper bound of the int Random.Range is exclusive. With inLv 25 and inGet 2
                // the call is Range(3, 5), giving 3 or 4; once inNewTop is 6 or more, inNewTop 8
                // gives an upper bound of 5.
                if (Cs_Main.instance.inNewTop < 6)
                {
                    newLv = UnityEngine.Random.Range(Cs_Main.instance.inLv / 10 + 1, Cs_Main.instance.inGet * 2 + 1);
                }
                else
                {
                    newLv = UnityEngine.Random.Range(Cs_Main.instance.inLv / 10 + 1, Cs_Main.instance.inNewTop - 3);
                }
                TopData tdNew = new TopData(newLv, "top_" + newLv, 0, 0);

                // Gift chance in percent is inGet*10-10, capped at 40. inGet 3 gives 20 percent,
                // and the gift also needs "nt" above 5.
                int inProbability = Cs_Main.instance.inGet * 10 - 10;
                if(inProbability > 40)
                {
                    inProbability = 40;
                }

                if (UnityEngine.Random.Range(0, 100) < inProbability && PlayerPrefs.GetInt("nt") > 5)
                {
                    // On a gift, the new data goes to Panel_Gift instead of being placed in the
                    // slot here.
                    Cs_Main.instance.Panel_Gift(this.gameObject, tdNew);
                    Firebase.Analytics.FirebaseAnalytics.LogEvent("pop_gift");
                }
                else
                {
                    Set(tdNew);
                    Cs_Audio.instance.AudioOpen();
                }

                // The opened count rises on both branches and is saved under "ot".
                Cs_Main.instance.inOpenTop++;
                Cs_Achievement.instance.complete_check();
                PlayerPrefs.SetInt("ot", Cs_Main.instance.inOpenTop);
                PlayerPrefs.Save();
            }
            else
            {
                if (blGift)
                {
                    // Opening a gift box shows the underlying icon again, clears the lock and shop
                    // index and replays the icon tween.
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
            }
            // Runs for every wrapped slot that passes the popup check, so the event and Achiv3
            // fire even when neither inner branch ran.
            blWrapping = false;
            Firebase.Analytics.FirebaseAnalytics.LogEvent("act_unwrap");
            Cs_Achievement.instance.Achiv3(Cs_Main.instance.inOpenTop);
        }
    }
    
    private void OnPress(bool isPressing)
    {
        // Remembers whether this slot is held, so OnTooltip toggles the lock only on the slot
        // actually pressed.
        blPressing = isPressing;
    }
    
    private void OnTooltip()
    {
        if(this.tdSlot != null)
        {
            if (!this.blWrapping && this.blPressing)
            {
                // Empty and wrapped slots are ignored. Unlocking calls Cancel only when the item
                // is not deployed. Locking a deployed item goes through OnClick to withdraw it.
                // Both paths reset the cursor and save the new lock value.
                if (this.blLock)
                {
                    this.blLock = false;
                    this.uiLock.enabled = false;

                    //전투중인 Top은 잠금으로 클릭 감지해제 시키기
                    if (!this.blRunning)
                    {
                        this.Cancel();
                    }

                    Cs_Cursor.instance.Set();
                    Cs_Cursor.instance.blGrab = false;

                    this.tdSlot.inLock = 0;
                    PlayerPrefs.SetInt(this.name + "lock", 0);
                }
                else
                {
                    this.blLock = true;
                    this.uiLock.enabled = true;

                    if (blRunning)
                    {
                        OnClick();
                    }
                    else
                    {
                        this.Cancel();
                    }

                    Cs_Cursor.instance.Set();
                    Cs_Cursor.instance.blGrab = false;

                    this.tdSlot.inLock = 1;
                    PlayerPrefs.SetInt(this.name + "lock", 1);
                }

                PlayerPrefs.Save();
            }
        }
    }

    /// <summary>
    /// Same withdraw step as OnClick, but it always uses Cs_Top and ignores the drop stage.
    /// </summary>
    public void DownTops()
    {
        GameObject go;
        
        //클릭으로 떼어놓기
        if (blRunning && !blMoving)
        {
            go = UnityEngine.GameObject.Find("go_" + this.name);
            go.GetComponent<Cs_Top>().Down();
        }
    }

    public void Special_Gift( bool bl)
    {
        // true swaps the icon for the "top_-2" gift sprite and shows the lock sprite without
        // changing blLock; false reverses the visuals and flags.
        uiIcon.enabled = !bl;
        uiGiftIcon.spriteName = "top_-2";
        uiGiftIcon.enabled = bl;
        blWrapping = bl;
        blGift = bl;
        uiLock.enabled = bl;
    }
}
