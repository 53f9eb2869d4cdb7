/*
 * Drives one top on the field. Set loads its level and power, finds its inventory slot by name,
 * starts per-second gold income and registers it in DG_Main.lstTop. While the top runs, Update
 * drains a 3 s power gauge shown on the slot, brakes excessive speed and adds a random drift. When
 * the gauge is empty and the slot is not in transit, Down and CrtDown pay a reward and return the
 * top to its slot. A hit in its first 0.1 s counts toward DG_Main's combo, and during a rush
 * ComboAttack pulls the top toward DG_Main.goTarget.
 */
using UnityEngine;
using System.Collections;

public class DG_Top : MonoBehaviour
{
    public GameObject goThis;
    public GameObject goSlot;
    public GameObject pfAuto;
    public GameObject goGrid;
    public GameObject goTrail;

    GameObject target;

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

    int inTopLv;
    public int inTopPower;
    int inGold; //골드
    /// <summary>
    /// CrtDown multiplies the drop reward by 1 + 0.1 for each crash counted here.
    /// </summary>
    int inCrash; //충돌 횟수

    float flPowerNow;
    float flPowerMax;
    /// <summary>
    /// Seconds since Set, counted while the slot is running. Only collisions before 0.1 s count as
    /// combo hits.
    /// </summary>
    float flrunTime;

    string stSlotName;

    public bool blRunning;
    bool blCombo;

    public Vector3 m_curPos, m_prevPos;

    Vector2 startPos;
    Vector2 EndPos;
    /// <summary>
    /// Two drift force pairs that CrtMove1 and CrtMove2 re-roll alternately every 0.5 s; Update
    /// shrinks each one by 1/500 every frame.
    /// </summary>
    float x1;
    float y1;
    float x2;
    float y2;

    /// <summary>
    /// Does nothing when tdData is null. Particle layers stack by level: above 10 plays pt11, above
    /// 15 adds pt16, above 20 adds pt21 and above 25 adds pt26. Levels 26 to 30 also tint all four
    /// layers. For example, level 18 plays only pt11 and pt16.
    /// </summary>
    public void Set(string name, TopData_DG tdData = null)
    {
        if (tdData != null)
        {
            stSlotName = name;
            inGold = 0;
            inCrash = 0; //충돌 횟수 초기화
            inTopLv = tdData.inTopLv;
            inTopPower = tdData.inTopPower;

            flPowerMax = 3;
            flPowerNow = flPowerMax;

            lbCombo.enabled = false;

            uiTop.spriteName = tdData.stSpriteName;

            // The slot must be findable by this name, and its uiPower becomes the gauge display.
            goSlot = GameObject.Find(stSlotName);
            uiSlot = goSlot.GetComponent<DG_TopSlot>().uiPower;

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

            // Registering here makes the top part of combo rushes and of the clean-up at the end
            // of the round.
            DG_Main._instance.lstTop.Add(this.gameObject);

            blRunning = true;

            flrunTime = 0f;
            StartCoroutine("runTime");
        }
    }

    /// <summary>
    /// Stops counting once the slot's blRunning turns false.
    /// </summary>
    IEnumerator runTime() //Top의 Time을 체크하는 코루틴
    {
        while (goSlot.GetComponent<DG_TopSlot>().blRunning)
        {
            flrunTime += Time.deltaTime;

            yield return null;
        }
    }

    void Change_Color(Color color)
    {
        var mainModule11 = pt11.main;
        var mainModule16 = pt16.main;
        var mainModule21 = pt21.main;
        var mainModule26 = pt26.main;

        mainModule11.startColor = color;
        mainModule16.startColor = color;
        mainModule21.startColor = color;
        mainModule26.startColor = color;

        mainModule11.startSize = 0.17f;
        mainModule16.startSize = 0.07f;
        mainModule21.startSize = 0.29f;
    }

    /// <summary>
    /// inGold rises by 1 on each run, so payouts grow over time. At level 4 the payouts are 20,
    /// then 40, then 60 at one-second intervals.
    /// </summary>
    IEnumerator CrtGold()
    {
        inGold++;

        yield return new WaitForSeconds(1);

        DG_Main._instance.GoldGain(inGold * inTopLv * 5, 1);

        StartCoroutine("CrtGold");
    }

    void OnCollisionEnter2D(Collision2D collision) //평타 공격
    {
        // Setting blCombo stops Check_Combo from resetting the combo for this top.
        if (collision.gameObject.name.Substring(0, 2) == "pf" && inCrash == 0 && flrunTime < 0.1) //pf로 시작 && 충돌 횟수가 0 && 활성화되고 나서 0.1초이냐
        {
            blCombo = true;

            DG_Main._instance.ComoAttack();
            DG_Main._instance.Combo_Label(1);
        }

        if (collision.gameObject.name.Substring(0, 2) == "go" || collision.gameObject.name.Substring(0, 2) == "pf") //go나 pf랑 부딪쳤을 때
        {
            Cs_Audio.instance.AudioCrush(); //충돌 효과음

            // Takes half the offset to the other object and scales it by 500 as a local position.
            // An object 0.2 units to the right puts the particle at x = 50.
            Vector2 dir = new Vector2((collision.transform.position.x - this.transform.position.x) * 0.5f, (collision.transform.position.y - this.transform.position.y) * 0.5f);

            ptCrush.transform.localPosition = dir * 500;

            if (!DG_Main._instance.blComboAttack)
            {
                ptCrush.Play(); //충돌 파티클 효과
            }

            inCrash++;

            //골드 보상 증가 라벨 부분
            lbCombo.enabled = true;
            // Shows the same 1 + 0.1-per-crash multiplier that CrtDown applies, for example about
            // "x 1.3" after three crashes.
            lbCombo.text = "x " + (1 + inCrash * 0.1f);
            lbCombo.GetComponent<TweenScale>().ResetToBeginning();
            lbCombo.GetComponent<TweenScale>().PlayReverse();
        }
    }

    void Update() //반사 각도를 비정형적으로 만든다
    {
        // Above a speed of 10, pushes back with 0.9 times the velocity each frame.
        if (GetComponent<Rigidbody2D>().velocity.magnitude > 10f) //velocity값이 10 넘어가면
        {
            GetComponent<Rigidbody2D>().AddForce(-GetComponent<Rigidbody2D>().velocity * 0.9f);
        }

        // Subtracting 1/500 each frame shrinks each drift by a factor of 0.998 per frame.
        x1 -= x1 / 500f;
        y1 -= y1 / 500f;
        x2 -= x2 / 500f;
        y2 -= y2 / 500f;

        if (blRunning)
        {
            // The gauge falls from flPowerMax to 0, and the slot's fill shows the remaining
            // fraction.
            uiSlot.fillAmount = flPowerNow / flPowerMax;

            if (flPowerNow > 0f)
            {
                flPowerNow -= Time.deltaTime;
            }
            else if (!goSlot.GetComponent<DG_TopSlot>().blMoving)
            {
                // Down sets the slot's blMoving, so this branch fires only once.
                Down();
            }
        }

        if (!DG_Main._instance.blComboAttack)
        {
            Vector2 v2 = new Vector2(x1 + x2, y1 + y2);

            GetComponent<Rigidbody2D>().AddForce(v2);
        }
    }

    /// <summary>
    /// The flag is shared, so the first top to finish its 3 s, or any top finishing, ends the loop
    /// for every top. Each frame the top moves toward goTarget by deltaTime / 2, which is 0.5 units
    /// per second. Afterwards a reset check runs with the current hit count.
    /// </summary>
    public IEnumerator ComboAttack()
    {
        DG_Main._instance.blComboAttack = true;
        float coolTime = 0f;

        while (DG_Main._instance.blComboAttack && coolTime < 3f)
        {
            coolTime += Time.deltaTime;

            Vector3 targetPos = DG_Main._instance.goTarget.transform.position;

            transform.position = Vector3.MoveTowards(transform.position, targetPos, Time.deltaTime / 2);

            yield return null;
        }

        DG_Main._instance.blComboAttack = false;
        DG_Main._instance.StartCoroutine(DG_Main._instance.ComboCountReset(DG_Main._instance.inHitCount));
    }

    void Start()
    {
        Cs_Audio.instance.AudioDrag();

        StartCoroutine("CrtMove1");

        // A top that spawns during a rush joins it.
        if (DG_Main._instance.blComboAttack)
        {
            StartCoroutine("ComboAttack");
        }

        StartCoroutine("Check_Combo");
    }

    IEnumerator Check_Combo() //활성화된 0.5초 후에 평타 공격을 하지 않았는가 체크한다.
    {
        yield return new WaitForSeconds(0.5f);

        if (!DG_Main._instance.blComboAttack && !blCombo)
        {
            DG_Main._instance.inHitCount = 0;
            DG_Main._instance.Combo_Label(0);
        }
    }

    /// <summary>
    /// CrtMove1 and CrtMove2 alternate indefinitely, and each draws one pair from the range -0.02
    /// to 0.02.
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

    public void Down()
    {
        goSlot.GetComponent<DG_TopSlot>().blMoving = true;

        GetComponent<PolygonCollider2D>().enabled = false; //아이템을 주워가는 모션이기 때문에, 충돌 막음

        DG_Main._instance.lstTop.Remove(this.gameObject); //리스트에서 제거

        StartCoroutine("CrtDown");
    }

    /// <summary>
    /// The reward is level^4 × 15 × (fraction of the gauge used) × (1 + 0.1 × crashes). For
    /// example, level 3 with a fully used gauge and 2 crashes gives 81 × 15 × 1 × 1.2 = 1458. The
    /// label repeats the same calculation.
    /// </summary>
    IEnumerator CrtDown()
    {
        Vector3 v3Now = transform.position;
        Vector3 v3Target = goSlot.transform.position;

        GameObject goAuto = Instantiate(pfAuto, goSlot.transform);

        goAuto.GetComponent<UISprite>().spriteName = uiTop.spriteName;
        goAuto.transform.position = v3Now;

        TweenPosition.Begin(goAuto, 0.5f, v3Target);

        //골드 보상
        float flPower100 = 1 - (flPowerNow / flPowerMax);

        DG_Main._instance.GoldGain((long)(Mathf.Pow(inTopLv, 4) * 15 * flPower100 * (1 + inCrash * 0.1f)), 0);

        //골드 획득 Label 연출
        lbDropGold.gameObject.SetActive(true);

        lbDropGold.text = DG_Main._instance.Gold((long)(Mathf.Pow(inTopLv, 4) * 15 * flPower100 * (1 + inCrash * 0.1f)));

        lbDropGold.GetComponent<TweenAlpha>().PlayForward();
        lbDropGold.GetComponent<TweenPosition>().PlayForward();

        Cs_Audio.instance.AudioGold(); //골드 획득 사운드

        uiTop.gameObject.SetActive(false);
        lbCombo.gameObject.SetActive(false);

        goTrail.SetActive(false);

        yield return new WaitForSeconds(0.5f);

        goSlot.GetComponent<DG_TopSlot>().blMoving = false;

        blRunning = false;

        Destroy(goAuto);
        // Destroy is deferred to the end of the frame, so the slot's Return still runs, lowering
        // FieldNow and restoring the icon.
        Destroy(goThis);

        goSlot.GetComponent<DG_TopSlot>().Return();
    }
}
