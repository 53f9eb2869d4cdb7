/*
 * Runs one spinning top on the play field. Set gives it a level, a power supply that drains over
 * time and with each hit, and a gold payout every second. Update steers it with a fading random
 * drift, caps its speed and calls Down once power is gone. Hits from objects named go or pf cost
 * power, raise the combo and may tilt and nudge it. Down flies a copy of the icon back to the
 * slot, pays gold by level, power spent and combo, then destroys the top and frees the slot. A top
 * that never gets data runs a golden countdown instead and pays once through CrtGolden.
 */
using System.Collections;
using UnityEngine;

public class DS_Top : MonoBehaviour
{
    /// <summary>
    /// Root object that is destroyed when the top leaves the field; CrtDown and CrtGolden both end
    /// by destroying it.
    /// </summary>
    public GameObject goThis;
    public GameObject goSlot;
    public GameObject pfAuto;
    public GameObject goGrid;
    public GameObject goTrail;
    public GameObject goDropEffect;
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

    /// <summary>
    /// Holds the last tilt started by a collision; CollisionEffect stops it when a newer tilt
    /// begins, so at most one tilt runs.
    /// </summary>
    public IEnumerator Coroutine;

    UISprite uiSlot;
    /// <summary>
    /// Power is measured in seconds. Set makes the maximum 15 plus the level, e.g. level 5 gives 20
    /// seconds, and Update drains 1 per second while the top is running.
    /// </summary>
    float flPowerMax;
    float flPowerNow;
    /// <summary>
    /// Golden countdown in seconds. Start sets it to 20, and it only runs down while the top is not
    /// running.
    /// </summary>
    float flGolden;
    int inTopLv;
    /// <summary>
    /// Tick counter for the per-second payout. Each tick pays this times the level, so the payouts
    /// grow as 1×, 2×, 3× the level.
    /// </summary>
    int inGold;
    /// <summary>
    /// Hits taken so far. It drives the combo multiplier of 1 + 0.1 per hit, shown in the label and
    /// used in both payouts.
    /// </summary>
    int inCrash;
    string stSlotName;
    /// <summary>
    /// True from Set with data until the end of CrtDown. It chooses between the power and golden
    /// branches in Update and in collision braking.
    /// </summary>
    public bool blRunning;
    bool blSlow;
    /// <summary>
    /// Latch that lets CrtGolden start only once after the golden timer runs out.
    /// </summary>
    public bool blGoldDown;

    /// <summary>
    /// Does nothing when tdData is null, which leaves the top in its golden, non-running mode. The
    /// slot is found by the given name, and its power sprite becomes the bar that Update fills.
    /// Level 11 sets blSlow, which shrinks the drift and the tilt pushes.
    /// </summary>
    public void Set(string name, TopData tdData = null)
    {
        if (tdData != null)
        {
            stSlotName = name;
            inGold = 0;
            inCrash = 0;
            inTopLv = tdData.inTopLv;
            if (inTopLv == 11)
            {
                blSlow = true;
            }
            flPowerMax = 15 + inTopLv;
            flPowerNow = flPowerMax;
            lbCombo.enabled = false;
            uiTop.spriteName = tdData.stSpriteName;
            goSlot = GameObject.Find(stSlotName);
            uiSlot = goSlot.GetComponent<DS_TopSlot>().uiPower;
            StartCoroutine("CrtGold");
            blRunning = true;
        }
    }

    void Change_Color(Color color)
    {
        var main11 = pt11.main;
        var main16 = pt16.main;
        var main21 = pt21.main;
        var main26 = pt26.main;
        main11.startColor = color;
        main16.startColor = color;
        main21.startColor = color;
        main26.startColor = color;
        main11.startSize = 0.17f;
        main16.startSize = 0.07f;
        main21.startSize = 0.29f;
    }

    /// <summary>
    /// Restarts itself after each payout, so it pays once a second until the object is destroyed.
    /// The counter rises before the wait, so the first payout is level × 1.
    /// </summary>
    IEnumerator CrtGold()
    {
        inGold++;
        yield return new WaitForSeconds(1.0f);
        Cs_Stage2.instance.GoldGain(inGold * inTopLv, 1);
        StartCoroutine("CrtGold");
    }

    void OnCollisionEnter2D(Collision2D collision)
    {
        // Only hits from objects whose names start with go or pf count; any other contact is
        // ignored.
        if (collision.gameObject.name.Substring(0, 2) == "go" || collision.gameObject.name.Substring(0, 2) == "pf")
        {
            Cs_Audio.instance.AudioCrush_DS();
            // Half the offset to the other object. It places the crush particles (scaled by 500),
            // picks the tilt direction and sets the tilt length.
            Vector2 crashPower = new Vector2((collision.transform.position.x - transform.position.x) * 0.5f, (collision.transform.position.y - transform.position.y) * 0.5f);
            ptCrush.transform.localPosition = crashPower * 500;
            ptCrush.Play();

            // Fraction of power already spent, read before this hit's cost: 0 on a fresh top and 1
            // when drained. The golden fraction divides the remaining golden time by 30, so it is
            // at most 20/30 ≈ 0.67.
            float flPower100 = 1.0f - flPowerNow / flPowerMax;
            float flGolden100 = flGolden / 30.0f;

            // Each hit costs 3 seconds of power, down to 0, and adds 0.1 to the combo multiplier,
            // e.g. 4 hits show "x 1.4".
            flPowerNow = Mathf.Clamp(flPowerNow - 3f, 0f, flPowerMax);
            inCrash++;

            // Tilting only applies when this top's own name starts with go.
            if (gameObject.name.Substring(0, 2) == "go")
            {
                // The field takes the new tilt only once it has started, so the new tilt stops the
                // previous one, not itself.
                IEnumerator crtTilt = CollisionEffect(crashPower);
                StartCoroutine(crtTilt);
                Coroutine = crtTilt;

                // On exactly the second hit the top switches to its _0 sprite variant; at level 8
                // it also moves the event sprite to (0, 60).
                if (inCrash == 2)
                {
                    gameObject.GetComponent<DS_Top>().uiTop.spriteName = "s2top_" + inTopLv + "_0";
                    if (inTopLv == 8)
                    {
                        uiEvent.transform.localPosition = new Vector2(0 , 60);
                    }
                }
            }
            lbCombo.enabled = true;
            lbCombo.text = "x " + (1 + inCrash * 0.1f);
            // Resets the pop tween so that every hit replays it.
            lbCombo.GetComponent<TweenScale>().ResetToBeginning();
            lbCombo.GetComponent<TweenScale>().PlayReverse();

            // A faster opponent shoves this top along the opponent's velocity × 2. Otherwise the
            // top brakes against its own velocity, harder the more power is spent (while running)
            // or the more golden time remains.
            if (collision.gameObject.GetComponent<Rigidbody2D>().velocity.magnitude > GetComponent<Rigidbody2D>().velocity.magnitude)
            {
                GetComponent<Rigidbody2D>().AddForce(collision.gameObject.GetComponent<Rigidbody2D>().velocity * 2.0f);
            }
            else
            {
                if (blRunning)
                {
                    GetComponent<Rigidbody2D>().AddForce(-GetComponent<Rigidbody2D>().velocity * 3.0f * flPower100);
                }
                else
                {
                    GetComponent<Rigidbody2D>().AddForce(-GetComponent<Rigidbody2D>().velocity * 3.0f * flGolden100);
                }
            }
        }
    }

    /// <summary>
    /// Marks the slot as moving first, so Update, OnClick and DownTops can't start a second drop
    /// during the half second. The collider is turned off so no hit changes the combo or power in
    /// the meantime.
    /// </summary>
    public void Down(int type = 0)
    {
        goSlot.GetComponent<DS_TopSlot>().blMoving = true;
        GetComponent<PolygonCollider2D>().enabled = false;
        StartCoroutine(CrtDown(type));
    }

    /// <summary>
    /// The payout is level⁴ × 5 for level 1 and level⁴ × 3 for other levels, times the power spent,
    /// the combo and 1.3 under auto, cast to long. E.g. level 3, fully drained, 4 hits, no auto: 81
    /// × 3 × 1 × 1.4 = 340.2, paid as 340. A top dropped with full power pays 0.
    /// </summary>
    IEnumerator CrtDown(int notAni = 0)
    {
        Vector3 v3Now = transform.position;
        Vector3 v3Target = goSlot.transform.position;
        GameObject goAuto = Instantiate(pfAuto, goSlot.transform);
        goAuto.GetComponent<UISprite>().spriteName = uiTop.spriteName;
        // A nonzero notAni makes the flying icon nearly invisible (alpha 0.01) while it is still
        // tweened.
        if (notAni != 0)
        {
            goAuto.GetComponent<UISprite>().color = new Color(1f, 1f, 1f, 0.01f);
        }
        goAuto.transform.position = v3Now;
        TweenPosition.Begin(goAuto, 0.5f, v3Target);
        float flPower100 = 1.0f - flPowerNow / flPowerMax;
        if(inTopLv == 1)
        {
            Cs_Stage2.instance.GoldGain((long)(Mathf.Pow(inTopLv, 4) * 5 * flPower100 * (1 + inCrash * 0.1f) * (DS_Auto.instance.blAuto ? 1.3 : 1)));
        }
        else {
            Cs_Stage2.instance.GoldGain((long)(Mathf.Pow(inTopLv, 4) * 3 * flPower100 * (1 + inCrash * 0.1f) * (DS_Auto.instance.blAuto ? 1.3 : 1)));
        }
        // The label repeats the payout formula, so it shows the amount that was just paid.
        lbDropGold.gameObject.SetActive(true);
        if(inTopLv == 1)
        {
            lbDropGold.text = Cs_Stage2.instance.Gold((long)(Mathf.Pow(inTopLv, 4) * 5 * flPower100 * (1 + inCrash * 0.1f) * (DS_Auto.instance.blAuto ? 1.3 : 1)));
        }
        else
        {
            lbDropGold.text = Cs_Stage2.instance.Gold((long)(Mathf.Pow(inTopLv, 4) * 3 * flPower100 * (1 + inCrash * 0.1f) * (DS_Auto.instance.blAuto ? 1.3 : 1)));
        }
        lbDropGold.GetComponent<TweenAlpha>().PlayForward();
        lbDropGold.GetComponent<TweenPosition>().PlayForward();
        Cs_Audio.instance.AudioGold_DS();
        uiTop.gameObject.SetActive(false);
        lbCombo.gameObject.SetActive(false);
        goTrail.SetActive(false);
        // After the 0.5 s tween the moving flag is cleared and the slot is returned. Destroy takes
        // effect at the end of the frame, so the Return call after it still runs and lowers the
        // field count.
        yield return new WaitForSeconds(0.5f);
        goSlot.GetComponent<DS_TopSlot>().blMoving = false;
        blRunning = false;
        Destroy(goAuto);
        Destroy(goThis);
        goSlot.GetComponent<DS_TopSlot>().Return();
    }

    /// <summary>
    /// Pays by the stage level, not the top's: (1 + 0.1 × hits) × stage level⁴ × 5, e.g. stage
    /// level 2 with no hits pays 80. It also raises the golden-top count and saves it under s2gdt.
    /// </summary>
    public IEnumerator CrtGolden()
    {
        Cs_Stage2.instance.GoldGain((long)((1 + inCrash * 0.1f) * Mathf.Pow(Cs_Stage2.instance.inLv, 4) * 5));
        Cs_Stage2.instance.inGoldenTop++;
        Cs_Achievement.instance.complete_check();
        PlayerPrefs.SetInt("s2gdt", Cs_Stage2.instance.inGoldenTop);
        PlayerPrefs.Save();
        lbCombo.gameObject.SetActive(false);
        lbDropGold.gameObject.SetActive(true);
        lbDropGold.text = Cs_Stage2.instance.Gold((long)((1 + inCrash * 0.1f) * Mathf.Pow(Cs_Stage2.instance.inLv, 4) * 5));
        lbDropGold.GetComponent<TweenAlpha>().PlayForward();
        lbDropGold.GetComponent<TweenPosition>().PlayForward();
        // Started on the stage object, so the event keeps running after this top is destroyed.
        Cs_Stage2.instance.StartCoroutine(Cs_Stage2.instance.CrtEvent());
        Cs_Audio.instance.AudioGold_DS();
        yield return new WaitForSeconds(0.5f);
        Destroy(goThis);
    }

    /// <summary>
    /// Refreshes the label once a second from the countdown that Update runs. It restarts itself
    /// and only stops when the object is gone.
    /// </summary>
    IEnumerator CrtTimer()
    {
        lbTimer.text = flGolden.ToString("##");
        yield return new WaitForSeconds(1.0f);
        StartCoroutine("CrtTimer");
    }

    void Update()
    {
        // Above speed 10, a braking force of 0.9 × velocity is added every frame.
        if (GetComponent<Rigidbody2D>().velocity.magnitude > 10)
        {
            GetComponent<Rigidbody2D>().AddForce(-GetComponent<Rigidbody2D>().velocity * 0.9f);
        }
        if (blRunning)
        {
            uiSlot.fillAmount = flPowerNow / flPowerMax;
            if (flPowerNow > 0)
            {
                flPowerNow -= Time.deltaTime;
            }
            else
            {
                // Waiting until the slot stops moving keeps Down from being called every frame
                // once power reaches 0.
                if (!goSlot.GetComponent<DS_TopSlot>().blMoving)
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
                if (!blGoldDown)
                {
                    StartCoroutine(CrtGolden());
                    blGoldDown = true;
                }
            }
        }

        // Each frame keeps 499/500 of the drift terms, so a drift fades by about a third over 200
        // frames.
        x1 -= x1 / 500;
        y1 -= y1 / 500;
        x2 -= x2 / 500;
        y2 -= y2 / 500;

        // Drift is paused while a tilt runs. It is tripled under auto and cut to 0.2 for level 11.
        if (!blCorIng)
        {
            Vector2 v2Direction = new Vector2(x1 + x2, y1 + y2);
            GetComponent<Rigidbody2D>().AddForce(v2Direction * (DS_Auto.instance.blAuto ? 3 : 1) * (blSlow ? 0.2f : 1));
        }
    }

    /// <summary>
    /// Runs as a coroutine. It spawns the optional drop effect in the field 70 units below the top,
    /// starts the golden timer at 20 seconds and waits 0.2 s before the drift starts.
    /// </summary>
    IEnumerator Start()
    {
        if (goDropEffect != null)
        {
            GameObject goEffect = Instantiate(goDropEffect, Cs_Stage2.instance.tfField);
            goEffect.transform.localPosition = new Vector2(this.gameObject.transform.localPosition.x, this.gameObject.transform.localPosition.y - 70);
        }
        Cs_Audio.instance.AudioDrag();
        flGolden = 20.0f;
        if (lbTimer)
        {
            StartCoroutine("CrtTimer");
        }
        yield return new WaitForSeconds(0.2f);
        StartCoroutine("CrtMove1");
    }

    /// <summary>
    /// Two drift pairs, each given a random value from -0.02 to 0.02; their sum is the drift force.
    /// </summary>
    float x1, y1, x2, y2;

    /// <summary>
    /// CrtMove1 and CrtMove2 restart each other every 0.5 s, so each pair is replaced once a
    /// second, half a second apart.
    /// </summary>
    IEnumerator CrtMove1()
    {
        x1 = UnityEngine.Random.Range(-0.02f, 0.02f);
        y1 = UnityEngine.Random.Range(-0.02f, 0.02f);
        yield return new WaitForSeconds(0.5f);
        StartCoroutine("CrtMove2");
    }

    IEnumerator CrtMove2()
    {
        x2 = UnityEngine.Random.Range(-0.02f, 0.02f);
        y2= UnityEngine.Random.Range(-0.02f, 0.02f);
        yield return new WaitForSeconds(0.5f);
        StartCoroutine("CrtMove1");
    }

    /// <summary>
    /// True while a tilt runs; it pauses the drift in Update.
    /// </summary>
    bool blCorIng;

    /// <summary>
    /// An opponent to the left (power.x &lt; 0) tilts the top to -10 degrees and pushes it right;
    /// otherwise the tilt is +10 and the push goes left. An opponent below pushes it up, one above
    /// pushes it down, and a level one adds no vertical push. The tilt lasts |power.x × 7| seconds,
    /// e.g. 0.35 s for power.x 0.05, then the angle resets.
    /// </summary>
    IEnumerator CollisionEffect(Vector2 power)
    {
        // Stopping the previous tilt leaves its angle in place, but the new tilt sets its own
        // angle at once.
        if(blCorIng)
        {
            StopCoroutine(Coroutine);
            blCorIng = false;
        }
        if (!blCorIng)
        {
            blCorIng = true;
            if (power.x < 0)
            {
                if (power.y != 0)
                {
                    if (power.y < 0)
                    {
                        gameObject.transform.eulerAngles = new Vector3(0, 0, -10);
                        GetComponent<Rigidbody2D>().AddForce(new Vector2(1f * (blSlow ? 0.5f : 1), 1f * (blSlow ? 0.5f : 1)));
                        yield return new WaitForSeconds(Mathf.Abs(power.x * 7));
                        gameObject.transform.eulerAngles = new Vector3(0, 0, 0);
                    }
                    else
                    {
                        gameObject.transform.eulerAngles = new Vector3(0, 0, -10);
                        GetComponent<Rigidbody2D>().AddForce(new Vector2(1f * (blSlow ? 0.5f : 1), -1f * (blSlow ? 0.5f : 1)));
                        yield return new WaitForSeconds(Mathf.Abs(power.x * 7));
                        gameObject.transform.eulerAngles = new Vector3(0, 0, 0);
                    }
                }
                else
                {
                    gameObject.transform.eulerAngles = new Vector3(0, 0, -10);
                    GetComponent<Rigidbody2D>().AddForce(new Vector2(1f * (blSlow ? 0.5f : 1), 0));
                    yield return new WaitForSeconds(Mathf.Abs(power.x * 7));
                    gameObject.transform.eulerAngles = new Vector3(0, 0, 0);
                }
            }
            else
            {
                if (power.y != 0)
                {
                    if (power.y < 0)
                    {
                        gameObject.transform.eulerAngles = new Vector3(0, 0, 10);
                        GetComponent<Rigidbody2D>().AddForce(new Vector2(-1f * (blSlow ? 0.5f : 1), 1f * (blSlow ? 0.5f : 1)));
                        yield return new WaitForSeconds(Mathf.Abs(power.x * 7));
                        gameObject.transform.eulerAngles = new Vector3(0, 0, 0);
                    }
                    else
                    {
                        gameObject.transform.eulerAngles = new Vector3(0, 0, 10);
                        GetComponent<Rigidbody2D>().AddForce(new Vector2(-1f * (blSlow ? 0.5f : 1), -1f * (blSlow ? 0.5f : 1)));
                        yield return new WaitForSeconds(Mathf.Abs(power.x * 7));
                        gameObject.transform.eulerAngles = new Vector3(0, 0, 0);
                    }
                }
                else
                {
                    gameObject.transform.eulerAngles = new Vector3(0, 0, 10);
                    GetComponent<Rigidbody2D>().AddForce(new Vector2(-1f * (blSlow ? 0.5f : 1), 0));
                    yield return new WaitForSeconds(Mathf.Abs(power.x * 7));
                    gameObject.transform.eulerAngles = new Vector3(0, 0, 0);
                }
            }
            blCorIng = false;
        }
    }
}
