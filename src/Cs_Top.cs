/*
 * Runs one spinning top in the arena from placement to payout. Set fills in its level, power and
 * effects and starts a per-second gold income. Update drains power, caps speed and adds a random
 * drift, while collisions cost power, raise the combo and brake or bounce the top. Once power runs
 * out, a top started by Set is recalled to its slot by Down, pays a drop reward in CrtDown and
 * calls the slot's Return. A top that Set never started keeps blRunning false and instead counts
 * down flGolden, paying the golden reward in CrtGolden at zero.
 */
using UnityEngine;

using System.Collections;
using System.Collections.Generic;

public class Cs_Top : MonoBehaviour
{
    public GameObject goThis;
    public GameObject goSlot;
    public GameObject pfAuto;

    public GameObject goGrid;
    public GameObject goTrail;

    public UILabel lbCombo;
    public UILabel lbDropGold;
    public UILabel lbTimer;

    public UISprite uiTop;
    public UISprite uiEvent;

    public ParticleSystem ptCrush;
    public ParticleSystem pt11;
    public ParticleSystem pt16;
    public ParticleSystem pt21;
    public ParticleSystem pt26;

    UISprite uiSlot;

    /// <summary>
    /// flPowerNow / flPowerMax is the remaining-power fraction shown in the slot bar; flGolden is
    /// the seconds left on the golden countdown, starting at 20.
    /// </summary>
    float flPowerMax;
    float flPowerNow;
    float flGolden;

    int inTopLv;
    /// <summary>
    /// inGold counts income ticks, not gold; inCrash counts hits for the combo multiplier.
    /// </summary>
    int inGold;
    int inCrash;
    string stSlotName;

    public bool blRunning;
    public bool blGoldDown;

    /// <summary>
    /// Two random drift pairs, each reset by its own coroutine and decayed every frame in Update.
    /// </summary>
    float x1;
    float y1;
    float x2;
    float y2;

    public void Set(string name, TopData tdData = null)
    {
        if (tdData != null)
        {
            stSlotName = name;
            inGold = 0;
            inCrash = 0;
            inTopLv = tdData.inTopLv;
            // Power drains one unit per second, plus 3 per hit, down to 0. A level 5 top runs 20 s
            // with no hits.
            flPowerMax = 15 + inTopLv;
            flPowerNow = flPowerMax;

            lbCombo.enabled = false;

            uiTop.spriteName = tdData.stSpriteName;
            goSlot = GameObject.Find(stSlotName);
            uiSlot = goSlot.GetComponent<Cs_TopSlot>().uiPower;

            // Effects stack: level 11 plays pt11, level 16 adds pt16, 21 adds pt21 and 26 adds
            // pt26. Only levels 26 to 30 also get a colour.
            if (tdData.inTopLv > 10)
            {
                pt11.Play();
                if (tdData.inTopLv > 15)
                {
                    pt16.Play();
                    if (tdData.inTopLv > 20)
                    {
                        pt21.Play();
                        if (tdData.inTopLv > 25)
                        {
                            pt26.Play();
                            switch (tdData.inTopLv)
                            {
                                case 26:
                                    Change_Color(Color.yellow);
                                    break;
                                case 27:
                                    Change_Color(Color.gray);
                                    break;
                                case 28:
                                    Change_Color(Color.red);
                                    break;
                                case 29:
                                    Change_Color(Color.blue);
                                    break;
                                case 30:
                                    Change_Color(Color.black);
                                    break;
                            }
                        }
                    }
                }
            }
            StartCoroutine("CrtGold");

            blRunning = true;
        }
    }
    void Change_Color(Color color)
    {
        // MainModule is a struct, but its setters write through to the particle system, so
        // changing these local copies is enough.
        ParticleSystem.MainModule pt11MM = pt11.main;
        ParticleSystem.MainModule pt16MM = pt16.main;
        ParticleSystem.MainModule pt21MM = pt21.main;
        ParticleSystem.MainModule pt26MM = pt26.main;

        pt11MM.startColor = color;
        pt16MM.startColor = color;
        pt21MM.startColor = color;
        pt26MM.startColor = color;

        pt11MM.startSize = 0.17f;
        pt16MM.startSize = 0.07f;
        pt21MM.startSize = 0.29f;
    }

    IEnumerator CrtGold()
    {
        // The counter rises before each wait, so payouts grow by inTopLv every second: a level 3
        // top pays 3, 6, 9 and so on.
        inGold++;

        yield return new WaitForSeconds(1.0f);

        Cs_Main.instance.GoldGain(inGold * inTopLv, 1);

        StartCoroutine("CrtGold");
    }

    void OnCollisionEnter2D(Collision2D collision)
    {
        // Only objects whose names start with "go" or "pf" count as hits.
        if (collision.gameObject.name.Substring(0, 2) == "go" || collision.gameObject.name.Substring(0, 2) == "pf")
        {
            Cs_Audio.instance.AudioCrush();

            Vector2 v = new Vector2((collision.transform.position.x - this.transform.position.x) * 0.5f,
                (collision.transform.position.y - this.transform.position.y) * 0.5f);
            // Places the effect halfway between the two centres, scaled by 500 as a local
            // position.
            ptCrush.transform.localPosition = v * 500;
            ptCrush.Play();

            // flPower100 is taken before this hit's power drain. flGolden100 is remaining golden
            // time out of 30, and since that time starts at 20, flGolden100 is at most about 0.67.
            float flPower100 = 1 - flPowerNow / flPowerMax; // 감속비율(순수 자동용)
            float flGolden100 = flGolden / 30;// 감속비율(골든 탑용)

            flPowerNow = Mathf.Clamp(flPowerNow - 3f, 0f, flPowerMax); // 힘 소모
            inCrash++; // 충돌 수
            lbCombo.enabled = true; // 충돌 텍스트 활성화
            // Three hits give a 1.3 multiplier, the same factor that CrtDown and CrtGolden apply.
            lbCombo.text = "x " + (1 + inCrash * 0.1f); // 충돌 수에 비례한 보상 텍스트 출력
            lbCombo.GetComponent<TweenScale>().ResetToBeginning();
            lbCombo.GetComponent<TweenScale>().PlayReverse();

            // A faster opponent knocks this top away with twice the opponent's velocity; otherwise
            // the top brakes. With flPowerMax 20 and flPowerNow 5 before the hit, flPower100 is
            // 0.75 and the braking force is -2.25 times the velocity, while a top at full power
            // gets no braking.
            if (collision.gameObject.GetComponent<Rigidbody2D>().velocity.magnitude > this.GetComponent<Rigidbody2D>().velocity.magnitude) // 만약 상대 탑 속도가 자신보다 빠르면
            {
                this.GetComponent<Rigidbody2D>().AddForce(collision.gameObject.GetComponent<Rigidbody2D>().velocity * 2f); // 상대방 탑 속도만큼 2배로 되 튕겨낸다.
            }
            else // 만약 그게 아니면
            {
                if (blRunning == true) // 순수 자동이면
                    this.GetComponent<Rigidbody2D>().AddForce(-this.GetComponent<Rigidbody2D>().velocity * 3f * flPower100); // 준비 탑의 감속비율에 정비례하여 감속되고
                else // 만약 골든 탑 또는 이벤트 탑이면 
                    this.GetComponent<Rigidbody2D>().AddForce(-this.GetComponent<Rigidbody2D>().velocity * 3f * flGolden100); // 탑의 남은 시간 비율에 정비례하여 감속된다.
            }
        }
    }
    public void Down(int type = 0)
    {
        goSlot.GetComponent<Cs_TopSlot>().blMoving = true;
        // With the collider disabled the returning top takes no more hits, and blMoving stops
        // Update from calling Down again.
        GetComponent<PolygonCollider2D>().enabled = false;
        StartCoroutine(CrtDown(type));
    }
    IEnumerator CrtDown(int notAni = 0)
    {
        Vector3 v3Now = this.transform.position;
        Vector3 v3Target = goSlot.transform.position;
        GameObject goAuto = Instantiate(pfAuto, goSlot.transform);
        goAuto.GetComponent<UISprite>().spriteName = uiTop.spriteName;

        // A nonzero type leaves the returning ghost almost transparent.
        if (notAni != 0)
        {
            goAuto.GetComponent<UISprite>().color = new Color(1f, 1f, 1f, 0.01f);
        }

        goAuto.transform.position = v3Now;

        TweenPosition.Begin(goAuto, 0.5f, v3Target);

        // When Down comes from Update, power is spent, so this ratio is about 1.
        float flPower100 = 1 - flPowerNow / flPowerMax;

        // The reward is inTopLv^4 times 5 for level 1 (3 otherwise), times the spent-power ratio,
        // the combo factor, and 1.3 under auto. A level 2 top with a ratio of 1, two hits and no
        // auto gives 16 × 3 × 1.2 = 57.6, cut to 57.
        if (inTopLv == 1)
        {
            Cs_Main.instance.GoldGain((long)(Mathf.Pow(inTopLv, 4f)
                    * 5f * flPower100 * (1f + inCrash * 0.1f) *
                    ((Cs_Auto.instance.blAuto == true) ? 1.3d : 1)), 0);
        }
        else
        {
            Cs_Main.instance.GoldGain((long)(Mathf.Pow(inTopLv, 4f)
                    * 3f * flPower100 * (1f + inCrash * 0.1f) *
                    ((Cs_Auto.instance.blAuto == true) ? 1.3d : 1)), 0);
        }
        lbDropGold.gameObject.SetActive(true);
        if (inTopLv == 1)
        {
            lbDropGold.text = Cs_Main.instance.Gold((long)(Mathf.Pow(inTopLv, 4f)
                    * 5f * flPower100 * (1f + inCrash * 0.1f) *
                    ((Cs_Auto.instance.blAuto == true) ? 1.3d : 1)));
        }
        else
        {
            lbDropGold.text = Cs_Main.instance.Gold((long)(Mathf.Pow(inTopLv, 4f)
                    * 3f * flPower100 * (1f + inCrash * 0.1f) *
                    ((Cs_Auto.instance.blAuto == true) ? 1.3d : 1)));
        }
        lbDropGold.GetComponent<TweenAlpha>().PlayForward();
        lbDropGold.GetComponent<TweenPosition>().PlayForward();
        Cs_Audio.instance.AudioGold();
        uiTop.gameObject.SetActive(false);
        lbCombo.gameObject.SetActive(false);
        goTrail.SetActive(false);

        // Waits out the 0.5 s tween. Destroy is deferred to the end of the frame, so the slot's
        // Return below still runs.
        yield return new WaitForSeconds(0.5f);
        goSlot.GetComponent<Cs_TopSlot>().blMoving = false;
        blRunning = false;
        Destroy(goAuto);
        Destroy(goThis);

        goSlot.GetComponent<Cs_TopSlot>().Return();
    }
    public IEnumerator CrtGolden()
    {
        // The golden reward uses the player's level inLv, not the top's: with inLv 3 and no hits
        // it is 81 × 5 = 405.
        Cs_Main.instance.GoldGain(
            (long)((1 + inCrash * 0.1f) * Mathf.Pow(Cs_Main.instance.inLv, 4f) * 5), 0);

        Cs_Main.instance.inGoldenTop++;
        Cs_Achievement.instance.complete_check();
        PlayerPrefs.SetInt("gdt", Cs_Main.instance.inGoldenTop);
        PlayerPrefs.Save();

        lbCombo.gameObject.SetActive(false);
        lbDropGold.gameObject.SetActive(true);
        lbDropGold.text = Cs_Main.instance.Gold(
            (long)((1 + inCrash * 0.1f) * Mathf.Pow(Cs_Main.instance.inLv, 4f) * 5));
        lbDropGold.GetComponent<TweenAlpha>().PlayForward();
        lbDropGold.GetComponent<TweenPosition>().PlayForward();

        // CrtEvent runs on Cs_Main, so it keeps going after this object is destroyed.
        Cs_Main.instance.StartCoroutine(Cs_Main.instance.CrtEvent());
        Cs_Audio.instance.AudioGold();
        Cs_Achievement.instance.Achiv4(Cs_Main.instance.inGoldenTop);

        yield return new WaitForSeconds(0.5f);

        Destroy(goThis);
    }

    IEnumerator CrtTimer()
    {
        // The "##" format drops zero digits, so once flGolden rounds to 0 the label is empty.
        lbTimer.text = flGolden.ToString("##");
        yield return new WaitForSeconds(1f);
        StartCoroutine("CrtTimer");
    }

    void Update()
    {
        // Above a speed of 10, a force of 0.9 times the velocity, in the opposite direction, pulls
        // the top back.
        if (GetComponent<Rigidbody2D>().velocity.magnitude > 10f)
        {
            GetComponent<Rigidbody2D>().AddForce(-GetComponent<Rigidbody2D>().velocity * 0.9f);
        }

        if (blRunning == true)
        {
            uiSlot.fillAmount = flPowerNow / flPowerMax;
            if (flPowerNow > 0)
            {
                flPowerNow -= Time.deltaTime;
            }
            else
            {
                // Down sets blMoving, so this fires once even though power stays at or below 0.
                if (goSlot.GetComponent<Cs_TopSlot>().blMoving == false)
                {
                    Down();
                }
            }
        }
        else
        {
            if (flGolden > 0)
            {
                flGolden -= Time.deltaTime;
            }
            else
            {
                // blGoldDown limits CrtGolden to a single start.
                if (blGoldDown == false)
                {
                    StartCoroutine(CrtGolden());
                    blGoldDown = true;
                }
            }
        }

        // Each pair shrinks by 1/500 of itself per frame (about 0.2%) until CrtMove1 or CrtMove2
        // replaces it.
        x1 -= x1 / 500;
        y1 -= y1 / 500;

        x2 -= x2 / 500;
        y2 -= y2 / 500;

        Vector2 v2Direction = new Vector2(x1 + x2, y1 + y2);

        // The summed drift is tripled while auto is on.
        GetComponent<Rigidbody2D>().AddForce(v2Direction * ((Cs_Auto.instance.blAuto == true) ? 3 : 1));
    }
    void Start()
    {
        Cs_Audio.instance.AudioDrag();

        flGolden = 20;

        if (lbTimer)
        {
            StartCoroutine("CrtTimer");
        }

        StartCoroutine("CrtMove1");
    }
    /// <summary>
    /// CrtMove1 and CrtMove2 alternate every 0.5 s, so each pair is replaced once a second, half a
    /// second apart.
    /// </summary>
    IEnumerator CrtMove1()
    {
        x1 = Random.Range(-0.02f, 0.02f);
        y1 = Random.Range(-0.02f, 0.02f);

        yield return new WaitForSeconds(0.5f);

        StartCoroutine("CrtMove2");
    }
    IEnumerator CrtMove2()
    {
        x2 = Random.Range(-0.02f, 0.02f);
        y2 = Random.Range(-0.02f, 0.02f);

        yield return new WaitForSeconds(0.5f);

        StartCoroutine("CrtMove1");
    }
}
