/*
 * Runs one timed dungeon round. On start it resets the round, loads the player's tops, and then
 * either walks a first-time player through a five-step tutorial or shows the start dialog. TTS
 * starts the boss spawner and a per-second countdown. The round ends when the countdown reaches
 * zero or five bosses have spawned; either way the field tops are destroyed and the result panel
 * opens. Field tops report qualifying hits through ComoAttack, and every fifth hit starts a combo
 * rush and throws the idle inventory slots onto the field. Diamonds are saved to PlayerPrefs
 * whenever they buy a timed buff, and gold is handed to Cs_Connect when Quit_DG returns to the
 * main scene.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using Firebase.Analytics;

public class DG_Main : MonoBehaviour
{

    /// <summary>
    /// Assigned in Awake. DG_Top, DG_TopSlot and this class all reach shared state through it, so
    /// only one DG_Main should be live in a scene.
    /// </summary>
    public static DG_Main _instance;

    /// <summary>
    /// Count of tops on the field or in flight to it, shown as "FieldNow/FieldMax".
    /// DG_TopSlot.Field and ComoAttack raise it; CrtThrow and DG_TopSlot.Return lower it.
    /// </summary>
    public int FieldNow;
    public int FieldMax;
    /// <summary>
    /// Number of bosses spawned so far. BossTop uses BossIndex + 1 in the sprite name and ends the
    /// round once this reaches 5.
    /// </summary>
    public int BossIndex;

    public long gold;
    public int dia;
    /// <summary>
    /// Seconds left in the round. It starts at 60 and Count_Down lowers it; BossTop sets it to 0 so
    /// the countdown chain stops.
    /// </summary>
    public int time;

    public GameObject pfBoss;
    public GameObject pfAuto;

    public GameObject goPnTTS;
    public GameObject goPnResult;
    public GameObject goPnBlack;

    public GameObject goPower;
    public GameObject goGold;

    public GameObject goTarget;
    public GameObject goBlack;
    public GameObject goTuto;

    public UILabel lbGold;
    public UILabel lbDia;
    public UILabel lbField;
    public UILabel lbTime;

    public UILabel lbTotalGold;

    public UILabel lbCombo;
    public UILabel lbTutoCombo;

    public UISprite Boss_Face;
    public UISprite uiEvent;

    public Transform tfGold;
    public Transform tfField;

    /// <summary>
    /// True while the start dialog or the result panel is open; TTS clears it.
    /// </summary>
    public bool newDialog;
    public bool blPower;
    public bool blGold;
    /// <summary>
    /// Shared by every DG_Top during a combo rush. While it is true, combo resets, crash particles
    /// and drift forces are all suppressed.
    /// </summary>
    public bool blComboAttack;

    /// <summary>
    /// Guards BossTop so that a call made during the spawn wait does nothing.
    /// </summary>
    bool blisBoss;
    bool blTuto;

    private enum Tuto_Step
    {
        Tuto1,
        Tuto2,
        Tuto3,
        Tuto4,
        Tuto5,
        TutoEnd
    }

    /// <summary>
    /// Live field tops. DG_Top.Set adds each one and DG_Top.Down removes it; the combo rush and the
    /// end of the round iterate over this list.
    /// </summary>
    public List<GameObject> lstTop;

    /// <summary>
    /// Tutorial panels indexed 0 to 4, one for each step from Tuto1 to Tuto5.
    /// </summary>
    public List<GameObject> tutoList;

    Tuto_Step tutoStep;

    /// <summary>
    /// Current combo length. ComoAttack increments it, and ComboCountReset or DG_Top.Check_Combo
    /// clear it.
    /// </summary>
    public int inHitCount;

    private void Awake()
    {
        _instance = this;
    }

    void Start()
    {
        Dungeon_Init();
    }

    void Dungeon_Init()
    {
        BossIndex = 0;
        time = 60;
        gold = 0;

        // Diamonds persist under "di", and the buff buttons write the new balance back under the
        // same key.
        dia = PlayerPrefs.GetInt("di", 0);

        DG_Inven._instance.LoadTopData_DG();

        lbDia.text = dia.ToString("n0");
        lbGold.text = gold.ToString();

        // In this class FieldMax is used only as the denominator of the field label.
        FieldMax = Cs_Connect.instance.inMaxcount;

        inHitCount = 0;

        // A value of 0 means the tutorial has not been completed. TutoEnd stores 1, so the
        // tutorial runs only once per install.
        if (PlayerPrefs.GetInt("dungeon", 0) == 0)
        {
            blTuto = true;

            tutoStep = Tuto_Step.Tuto1;

            DG_Tuto();
        }
        else
        {
            blTuto = false;

            // Leaves the same state that TutoEnd does: start dialog shown and timer label visible.
            goPnTTS.SetActive(true);

            newDialog = true;

            lbTime.enabled = true;
        }
    }

    /// <summary>
    /// Hides the previous step's panel and shows the panel for tutoStep. Steps advance as follows:
    /// Btn_Buff_Power sets Tuto2, Tuto2() sets Tuto3, Btn_Buff_Gold sets Tuto4, Tuto4() sets Tuto5
    /// and Tuto5() sets TutoEnd. Each public method's name is therefore one step behind the step it
    /// sets.
    /// </summary>
    void DG_Tuto()
    {
        switch (tutoStep)
        {
            case Tuto_Step.Tuto1:
                tutoList[0].SetActive(true);
                break;
            case Tuto_Step.Tuto2:
                tutoList[0].SetActive(false);
                tutoList[1].SetActive(true);

                break;
            case Tuto_Step.Tuto3:
                tutoList[1].SetActive(false);
                tutoList[2].SetActive(true);
                break;
            case Tuto_Step.Tuto4:
                tutoList[2].SetActive(false);
                tutoList[3].SetActive(true);
                break;
            case Tuto_Step.Tuto5:
                tutoList[3].SetActive(false);
                tutoList[4].SetActive(true);

                StartCoroutine("TutoLabel");
                break;
            case Tuto_Step.TutoEnd:
                blTuto = false;

                PlayerPrefs.SetInt("dungeon", 1);

                tutoList[4].SetActive(false);

                goPnTTS.SetActive(true);

                newDialog = true;

                lbTime.enabled = true;

                break;
        }
    }

    /// <summary>
    /// Demonstrates the combo label by waiting 1 s and then showing "1 COMBO", "2 COMBO" and so on
    /// every 2 s. The loop exits once TutoEnd clears blTuto.
    /// </summary>
    IEnumerator TutoLabel()
    {
        int i = 0;
        yield return new WaitForSeconds(1f);
        while (blTuto)
        {
            i++;
            lbTutoCombo.text = i.ToString() + " COMBO";
            lbTutoCombo.GetComponent<TweenScale>().ResetToBeginning();
            lbTutoCombo.GetComponent<TweenScale>().PlayForward();

            yield return new WaitForSeconds(2f);
        }
    }

    public void Tuto2()
    {
        tutoStep = Tuto_Step.Tuto3;
        DG_Tuto();
    }

    public void Tuto4()
    {
        tutoStep = Tuto_Step.Tuto5;
        DG_Tuto();
    }

    public void Tuto5()
    {
        tutoStep = Tuto_Step.TutoEnd;
        DG_Tuto();
    }

    void OnApplicationQuit()
    {
        Cs_Time.Time();

        PlayerPrefs.SetInt("autotime", 0);
        PlayerPrefs.SetInt("s2autotime", 0);
    }

    /// <summary>
    /// Each call spawns at most one boss and ends the round once five have spawned. A projectile
    /// flies from the origin to a random field point, and the boss appears where it landed.
    /// </summary>
    public IEnumerator BossTop()
    {
        if (BossIndex >= 5)
        {
            // Zeroing time makes the next Count_Down run skip its body, so the result panel is not
            // opened a second time.
            time = 0;

            for (int i = 0; i < lstTop.Count; i++)
            {
                Destroy(lstTop[i]);
            }

            Open_PnResult();
        }
        else if (!blisBoss)
        {
            blisBoss = true;

            Vector3 v3Now = new Vector3(0, 1, 0);
            // Random landing point within x from -300 to 300 and y from -250 to 150.
            Vector3 v3Target = new Vector3(Random.Range(-300f, 300f), Random.Range(-250f, 150f), 0);

            GameObject goAuto = Instantiate(pfAuto, DG_Cursor.instance.tfField);

            goAuto.transform.position = v3Now;
            TweenPosition.Begin(goAuto, 0.2f, v3Target);

            // Waits 0.19 s, just under the 0.2 s tween, so the boss spawns at or very near the
            // landing point.
            yield return new WaitForSeconds(0.19f);
            Destroy(goAuto);

            // Destroy only takes effect at the end of the frame, so goAuto.transform is still
            // valid here as the spawn parent. SetParent then moves the boss under tfField and
            // keeps its world position.
            GameObject goTop = Instantiate(pfBoss, goAuto.transform);
            goTop.GetComponent<UISprite>().spriteName = "Boss_Top_" + (BossIndex + 1);
            Boss_Face.spriteName = "Boss_Top_" + (BossIndex + 1);
            goTop.transform.SetParent(tfField);

            BossIndex++;

            blisBoss = false;
        }
    }

    /// <summary>
    /// Type 0 adds the gain and pops the label, which is how drop rewards arrive. Type 1 adds it
    /// silently, which is how per-second income from DG_Top.CrtGold arrives. The gold icon is then
    /// shifted left by 18 units per character plus 25; for example, "1.5 M" has 5 characters and
    /// gives x = -115.
    /// </summary>
    public void GoldGain(long gain, int type = 0)
    {
        switch (type)
        {
            case 0:
                gold += gain;

                lbGold.GetComponent<TweenScale>().ResetToBeginning();
                lbGold.GetComponent<TweenScale>().PlayForward();
                break;
            case 1:
                gold += gain;
                break;
        }

        // Caps gold at 10^18, which stays below the long maximum of about 9.22 × 10^18.
        if (gold >= 1000000000000000000)
        {
            gold = 1000000000000000000;
        }

        lbGold.text = Gold(gold);

        float textLength = lbGold.text.Length;
        tfGold.localPosition = new Vector2(-18 * textLength - 25, 0);
    }

    /// <summary>
    /// Each threshold is strictly exceeded before its suffix applies. For example, 2,500,000
    /// becomes "2.5 M", 1,234,567,890 becomes "1.23 B", and exactly 1,000,000 stays "1,000,000".
    /// Zero or negative input returns "0".
    /// </summary>
    public string Gold(long gold)
    {
        if (gold > 1000000000000000)
        {
            return string.Format("{0:#.##} aa", gold / 1000000000000000f);
        }
        else if (gold > 1000000000000)
        {
            return string.Format("{0:#.##} T", gold / 1000000000000f);
        }
        else if (gold > 1000000000)
        {
            return string.Format("{0:#.##} B", gold / 1000000000f);
        }
        else if (gold > 1000000)
        {
            return string.Format("{0:#.##} M", gold / 1000000f);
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

    public void TTS()
    {
        goPnTTS.SetActive(false);

        StartCoroutine("BossTop");

        StartCoroutine("Count_Down");

        newDialog = false;
    }

    /// <summary>
    /// Each run lowers time by one, waits 1 s and starts a fresh copy of itself. The chain stops
    /// when time is no longer positive, and the run that lowers time from 1 to 0 ends the round.
    /// </summary>
    IEnumerator Count_Down()
    {
        if (time > 0)
        {
            time--;

            lbTime.text = time.ToString();

            if (time == 0)
            {
                for (int i = 0; i < lstTop.Count; i++)
                {
                    Destroy(lstTop[i]);
                }

                Open_PnResult();
            }

            yield return new WaitForSeconds(1f);
            StartCoroutine("Count_Down");
        }
    }

    void Open_PnResult()
    {
        goPnResult.GetComponent<TweenScale>().PlayForward();
        goPnBlack.GetComponent<TweenAlpha>().PlayForward();

        lbTotalGold.text = Gold(gold);

        newDialog = true;
    }

    /// <summary>
    /// Hands the round's gold to Cs_Connect and clears the dungeon flag before loading the "Main"
    /// scene.
    /// </summary>
    public void Quit_DG()
    {
        Cs_Connect.instance.connGold = gold;

        Cs_Dungeon.instance.inDungeon = false;

        SceneManager.LoadScene("Main");
    }

    /// <summary>
    /// During the tutorial the buff is free and advances the tutorial to Tuto2. Otherwise it costs
    /// 5 diamonds, saved immediately. If the buff is already active, Warning(4) shows; if there are
    /// fewer than 5 diamonds, Warning(2) shows. A warning is skipped while another warning is
    /// already showing.
    /// </summary>
    public void Btn_Buff_Power()
    {
        if (blTuto)
        {
            tutoStep = Tuto_Step.Tuto2;
            DG_Tuto();
            StartCoroutine("Buff_Power");
        }
        else if (!blPower && dia >= 5)
        {
            dia -= 5;

            lbDia.text = dia.ToString("n0");

            PlayerPrefs.SetInt("di", dia);
            PlayerPrefs.Save();

            StartCoroutine("Buff_Power");
            FirebaseAnalytics.LogEvent("btn_buff_power");
        }
        else if (blPower)
        {
            if (!Cs_Warning.instance.blWarning)
            {
                Cs_Warning.instance.StartCoroutine(Cs_Warning.instance.Warning(4));
            }
        }
        else if (dia < 5)
        {
            if (!Cs_Warning.instance.blWarning)
            {
                Cs_Warning.instance.StartCoroutine(Cs_Warning.instance.Warning(2));
            }
        }
    }

    /// <summary>
    /// The fill drains by 1/10 per second, so blPower stays true for about 10 s.
    /// </summary>
    IEnumerator Buff_Power()
    {
        blPower = true;

        goPower.SetActive(true);

        UISprite SprPower = goPower.GetComponent<UISprite>();

        SprPower.fillAmount = 1;

        while (SprPower.fillAmount > 0)
        {
            SprPower.fillAmount -= Time.deltaTime / 10;
            yield return null;
        }

        blPower = false;
        goPower.SetActive(false);
    }

    /// <summary>
    /// Follows the same rules as Btn_Buff_Power, except that the tutorial branch advances to Tuto4.
    /// </summary>
    public void Btn_Buff_Gold()
    {
        if (blTuto)
        {
            tutoStep = Tuto_Step.Tuto4;
            DG_Tuto();
            StartCoroutine("Buff_Gold");
        }
        else if (!blGold && dia >= 5)
        {
            dia -= 5;

            lbDia.text = dia.ToString("n0");

            PlayerPrefs.SetInt("di", dia);
            PlayerPrefs.Save();

            StartCoroutine("Buff_Gold");

            FirebaseAnalytics.LogEvent("btn_buff_gold");
        }
        else if (blGold)
        {
            if (!Cs_Warning.instance.blWarning)
            {
                Cs_Warning.instance.StartCoroutine(Cs_Warning.instance.Warning(4));
            }
        }
        else if (dia < 5)
        {
            if (!Cs_Warning.instance.blWarning)
            {
                Cs_Warning.instance.StartCoroutine(Cs_Warning.instance.Warning(2));
            }
        }
    }

    /// <summary>
    /// The fill drains by 1/5 per second, so this buff lasts about 5 s.
    /// </summary>
    IEnumerator Buff_Gold()
    {
        blGold = true;

        goGold.SetActive(true);

        UISprite SprGold = goGold.GetComponent<UISprite>();

        SprGold.fillAmount = 1;

        while (SprGold.fillAmount > 0)
        {
            SprGold.fillAmount -= Time.deltaTime / 5;
            yield return null;
        }

        blGold = false;
        goGold.SetActive(false);
    }

    /// <summary>
    /// Any nonzero argument shows inHitCount rather than the argument itself; zero hides the label.
    /// </summary>
    public void Combo_Label(int i = 0)
    {
        if (i != 0)
        {
            lbCombo.enabled = true;
            lbCombo.text = inHitCount + " COMBO";
            lbCombo.GetComponent<TweenScale>().ResetToBeginning();
            lbCombo.GetComponent<TweenScale>().PlayForward();
        }
        else
        {
            lbCombo.enabled = false;
        }
    }

    /// <summary>
    /// Every hit starts its own ComboCountReset with the count at that moment. On hits 5, 10, 15
    /// and so on, every field top starts ComboAttack, and each of the first inTops inventory slots
    /// that is not already running is thrown onto the field.
    /// </summary>
    public void ComoAttack() //DG_Top에서 실행
    {
        inHitCount++;

        StartCoroutine("ComboCountReset", inHitCount);

        if (inHitCount % 5 == 0)
        {
            for (int i = 0; i < lstTop.Count; i++)
            {
                lstTop[i].GetComponent<DG_Top>().StartCoroutine(lstTop[i].GetComponent<DG_Top>().ComboAttack());
            }

            for (int i = 0; i < Cs_Connect.instance.inTops; i++)
            {
                if (!DG_Inven._instance.lstInven[i].GetComponent<DG_TopSlot>().blRunning)  //사용중인 것이 아니면
                {
                    GameObject goSlot = DG_Inven._instance.lstInven[i];

                    // Counts the throw while it is in flight; CrtThrow lowers the count again
                    // after landing.
                    _instance.FieldNow++;

                    _instance.lbField.text = _instance.FieldNow + "/" + _instance.FieldMax;

                    // Marking the slot as running right away makes later combo loops skip it, and
                    // blMoving marks it as in transit.
                    goSlot.GetComponent<DG_TopSlot>().blRunning = true;
                    goSlot.GetComponent<DG_TopSlot>().blMoving = true;

                    StartCoroutine(CrtThrow(goSlot));
                }
            }
        }
    }

    /// <summary>
    /// Clears the combo only if no new hit arrived within 1.5 s and no rush is running. For
    /// example, if hit 3 lands and is followed by hit 4 a second later, the reset started by hit 3
    /// sees 4 ≠ 3 and does nothing.
    /// </summary>
    public IEnumerator ComboCountReset(int preCount)
    {
        yield return new WaitForSeconds(1.5f);
        if (preCount == inHitCount && !blComboAttack) //아직 코루틴 시작 전인 상태 & 콤보 발동 중이 아닌 상태
        {
            inHitCount = 0;
            Combo_Label(0);
        }
    }

    /// <summary>
    /// Dims the slot and flies a projectile with the slot's sprite to a random field point. After
    /// 0.19 s it clears blMoving, undoes the in-flight count, and calls DG_Cursor.FieldDrop at the
    /// projectile's transform.
    /// </summary>
    IEnumerator CrtThrow(GameObject goSlot)
    {
        Vector3 v3Now = goSlot.transform.position;
        Vector3 v3Target = new Vector3(Random.Range(-300f, 300f), Random.Range(-250f, 150f), 0);

        GameObject goAuto = Instantiate(pfAuto, DG_Cursor.instance.tfField);

        goAuto.GetComponent<UISprite>().spriteName = goSlot.GetComponent<DG_TopSlot>().tdSlot.stSpriteName;
        goAuto.transform.position = v3Now;

        goSlot.GetComponent<DG_TopSlot>().PickUp();

        TweenPosition.Begin(goAuto, 0.2f, v3Target);

        yield return new WaitForSeconds(0.19f);

        goSlot.GetComponent<DG_TopSlot>().blMoving = false;

        _instance.FieldNow--;

        _instance.lbField.text = _instance.FieldNow + "/" + _instance.FieldMax;

        DG_Cursor.instance.FieldDrop(goSlot, new Vector3(), goSlot.GetComponent<DG_TopSlot>().tdSlot, goAuto.transform);

        // Runs after FieldDrop because FieldDrop receives goAuto.transform.
        Destroy(goAuto);
    }
}
