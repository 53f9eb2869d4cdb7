/*
 * Runs one tappable event sprite that circles on an ellipse, faces a target object it spawns, and
 * pays gold on each tap. Start reads speed and lifetime from Cs_EventTarget, starts a timeout
 * coroutine and a two-frame sprite animation, and fills a pool of five damage labels. Update moves
 * the sprite each frame and handles taps. Tap gold goes to Cs_Main or Cs_Stage2, chosen by
 * blInDropStage. After five taps, or when the timeout ends, the object starts CrtEvent on that
 * same manager and destroys itself.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Firebase.Analytics;

public class Cs_Event : MonoBehaviour {
    /// <summary>
    /// Static, so every instance shares it; it is found once, from this object's layer, by the
    /// first instance whose Start sees it null.
    /// </summary>
    public static Camera uiCamera;
    /// <summary>
    /// Incremented after each tap's payout, so it is 4 while the fifth tap is being paid.
    /// </summary>
    int touch_Count;
    double PlusGold;
    /// <summary>
    /// Phase angle that is fed into Cos and Sin; Update advances it by eventSpeed per second.
    /// </summary>
    private float EventPos;
    public ParticleSystem ptTouch;
    public GameObject efDamage;
    public GameObject pfTarget;
    private GameObject goTarget;

    private UISprite Spr;
    private bool blalive;

    IEnumerator CorAnim;
    List<GameObject> poolList;



    void Start () {
        EventPos = 1f;
        touch_Count = 0;
        PlusGold = 0;
        poolList = new List<GameObject>();
        SetPooling();
        // Must run before CrtEvent starts: StartCoroutine runs the coroutine up to its first
        // yield, so eventTime is read at once.
        Cs_EventTarget.instance.Set_Event();
        StartCoroutine(CrtEvent());
        blalive = true;
        Spr = GetComponentInChildren<UISprite>();
        // Spr and blalive must already be set, because the coroutine reads both as soon as it
        // starts.
        CorAnim = EventAnimation();
        StartCoroutine(CorAnim);
        
        goTarget = Instantiate(pfTarget, transform);
        if(uiCamera == null)
        {
            uiCamera = NGUITools.FindCameraForLayer(gameObject.layer);
        }
    }




    IEnumerator EventAnimation()
    {
        while(blalive)
        {
            Spr.spriteName = "event_Moving1";
            yield return new WaitForSeconds(0.2f);

            Spr.spriteName = "event_Moving2";
            yield return new WaitForSeconds(0.2f);
        }
    }

	
	void Update ()
    {


        // EventPos starts at 1, so the first frame lands near x = -0.5 and y = 0.19, which is
        // Sin(0) * 0.35 + 0.19. In the drop stage, y = -0.45 instead.
        EventPos += Time.deltaTime * Cs_EventTarget.instance.eventSpeed;
        float x = Mathf.Cos(EventPos-1f) * -0.5f;
        float y;
        if (!Cs_Stage2.instance.blInDropStage)
        {
            y = Mathf.Sin(EventPos-1f) * 0.35f + 0.19f;
        }
        else
        {
            y = Mathf.Sin(EventPos - 1f) * 0.37f - 0.45f;
        }
        float z = 0;
        // Once the fifth tap has cleared blalive, the sprite stops moving and turning where it
        // died.
        if (blalive)
        {
            transform.position = new Vector3(x, y, z);
            // The angle is measured clockwise from +y toward the target, then negated and offset
            // by 270 degrees. A target straight above gives 0, so Z becomes 270.
            Spr.transform.eulerAngles = new Vector3(0, 0, -GetAngle(transform.position.x, transform.position.y, goTarget.transform.position.x, goTarget.transform.position.y) + 270);
        }

        

            if (!Cs_Main.instance.blPopup && Input.GetMouseButtonDown(0))
            {
              

                Vector2 wp = uiCamera.ScreenToWorldPoint(Input.mousePosition);
                if (GetComponent<PolygonCollider2D>().OverlapPoint(wp))
                {
                    // A count of 4 is the fifth and final tap, which pays 1.5 times as much and
                    // skips the normal tap sound. Example: level 10 with multiple 1.5 gives 10^4 *
                    // 5 * 1.5 = 75000 per tap, and 112500 on the fifth.
                    if (touch_Count == 4)
                    {
                        if (!Cs_Stage2.instance.blInDropStage)
                        {
                            PlusGold = Mathf.Pow(Cs_Main.instance.inLv, 4) * 5 * multiple() * 1.5;
                        }
                        else
                        {
                            PlusGold = Mathf.Pow(Cs_Stage2.instance.inLv, 4) * 5 * multiple() * 1.5;
                        }
                    }
                    else
                    {
                        if (!Cs_Stage2.instance.blInDropStage)
                        {
                            PlusGold = Mathf.Pow(Cs_Main.instance.inLv, 4) * 5 * multiple();
                        }
                        else
                        {
                            PlusGold = Mathf.Pow(Cs_Stage2.instance.inLv,4)*5*multiple();
                        }
                        Cs_Audio.instance.AudioEvent_Touch(0);
                    }
                    if (!Cs_Stage2.instance.blInDropStage)
                    {
                        // The cast to long truncates any fractional gold.
                        Cs_Main.instance.GoldGain((long)PlusGold,0);
                    }
                    else
                    {
                        Cs_Stage2.instance.GoldGain((long)PlusGold,0);
                    }
                
                    touch_Count++;

                    DamageEffect();
                    Set_ptTouch();

                    // The count has already been incremented, so the first tap logs "2".
                    FirebaseAnalytics.LogEvent(
                         "touch_event",
                         "slevel",
                        (touch_Count + 1).ToString());

                    if (touch_Count == 5)
                    {
                    blalive = false;

                        Cs_Audio.instance.AudioEvent_Touch(1);
                        StopCoroutine(CorAnim);
                        Spr.spriteName = "event_Die";
                        // Disabling the collider stops OverlapPoint from matching, so no further
                        // taps pay out during the 0.5 s before destruction.
                        GetComponent<PolygonCollider2D>().enabled = false;
                        if (!Cs_Stage2.instance.blInDropStage)
                        {
                            Cs_Main.instance.StartCoroutine(Cs_Main.instance.CrtEvent());
                        }
                        else
                        {
                            Cs_Stage2.instance.StartCoroutine(Cs_Stage2.instance.CrtEvent());
                        }
                        StartCoroutine(Destroy());

                

                    }
                }
            }
    }

    /// <summary>
    /// Only Cs_Main's level is read here, in both stage modes. For example, level 35 falls in the
    /// "&gt;= 30" band and returns 3.5.
    /// </summary>
    double multiple()
    {
        if(Cs_Main.instance.inLv >= 50)
        {
            return 5.5;
        }
        else if (Cs_Main.instance.inLv >= 40)
        {
            return 4.5;
        }
        else if (Cs_Main.instance.inLv >= 30)
        {
            return 3.5;
        }
        else if (Cs_Main.instance.inLv >= 20)
        {
            return 2.5;
        }
        else
        {
            return 1.5;
        }
    }

    float GetAngle(float x1 , float y1 , float x2 , float y2)
    {
        float dx = x2 - x1;

        float dy = y2 - y1;

        // Passing (dx, dy) in that order makes 0 mean straight up and positive mean toward +x.
        float rad = Mathf.Atan2(dx, dy);

        return rad * Mathf.Rad2Deg;
    }



    IEnumerator Destroy()
    {
        yield return new WaitForSeconds(0.5f);

        Destroy(this.gameObject);

    }

    /// <summary>
    /// Timeout path: if eventTime seconds pass, it hands off to the active stage manager's CrtEvent
    /// and destroys the object immediately.
    /// </summary>
    IEnumerator CrtEvent()
    {
        yield return new WaitForSeconds(Cs_EventTarget.instance.eventTime);
        if (!Cs_Stage2.instance.blInDropStage)
        {
            Cs_Main.instance.StartCoroutine(Cs_Main.instance.CrtEvent());
        }
        else
        {
            Cs_Stage2.instance.StartCoroutine(Cs_Stage2.instance.CrtEvent());
        }
        Destroy(this.gameObject);
    }

    void Set_ptTouch()
    {
        ParticleSystem.MainModule PSMain = ptTouch.main;
        // Runs after touch_Count is incremented, so the cap grows by 5 with each tap: 5 on the
        // first, 25 on the fifth.
        PSMain.maxParticles = touch_Count * 5;
        ptTouch.Play();
    }



    void SetPooling()
    {
        for (int i = 0; i < 5; i++)
        {
            GameObject obj = Instantiate(efDamage);
            obj.transform.parent = transform;
            obj.transform.localScale = Vector3.one;
            obj.SetActive(false);
            poolList.Add(obj);
        }
    }

    /// <summary>
    /// Returns the first inactive effect, or null when all five are showing.
    /// </summary>
    GameObject GetPooling()
    {
        for (int i = 0; i < poolList.Count; i++)
        {

            if (!poolList[i].activeInHierarchy)
            {
                return poolList[i];


            }


        }
        return null;
    }
    void DamageEffect()
    {
        GameObject efObj = GetPooling();

        if (efObj != null)
        {
            // PlusGold must already hold this tap's amount. When the pool is exhausted, the label
            // for that tap is simply not shown.
            efObj.GetComponent<UILabel>().text = Cs_Main.instance.Gold((long)PlusGold);
            efObj.SetActive(true);



        }
        else
        {
            return;
        }
    }



}
