/*
 * Runs a timed auto mode for stage two that keeps throwing tops from the slots onto the field.
 * inAutoTime holds the remaining seconds: panel buttons add 120 each, capped at 241 for a non-zero
 * type or paid with 3 diamonds. CrtTimer removes one second each second and refreshes the labels,
 * gauge and panel objects. While blAuto is true, CrtAuto picks the best free slot each frame and
 * hands it to CrtThrow, which animates a copy and calls FieldDrop. A time saved under "s2autotime"
 * resumes at start when Cs_Connect's flag is set.
 */
using System.Collections;
using Firebase.Analytics;
using UnityEngine;

public class DS_Auto : MonoBehaviour {

    public static DS_Auto   instance;

    public UISprite         uiTimeGage;
    public UISprite         uiAd;
    public UISprite         uiAutoGauge;

    public GameObject       goBtnAuto;
    public GameObject       goBtnAdAuto;
    public GameObject       goBtnDiaAuto;
    public GameObject       pfAuto;
    public GameObject       goBtnParticle;
    public GameObject       pnBlack;

    public UILabel          lbAuto;
    public UILabel          lbAutoPanel;
    public UILabel          lbDia_Auto;

    public ParticleSystem   ptTimer;

    /// <summary>
    /// Remaining auto seconds. Above 480 no more can be added, and 600 fills the gauge.
    /// </summary>
    public int              inAutoTime;

    /// <summary>
    /// True while CrtAuto's loop runs; CrtTimer clears it at zero, which ends the loop.
    /// </summary>
    public bool             blAuto;
    public bool             blAddAuto;
    /// <summary>
    /// Set while the panel is open, and Check_Auto_Stack deactivates goBtnAdAuto only while it is
    /// set.
    /// </summary>
    public bool             blActivePanel;

    /// <summary>
    /// Waits 1.5 s, resumes a saved time only when Cs_Connect's flag is set, then clears the flag
    /// so this happens once.
    /// </summary>
    IEnumerator Start()
    {
        instance = this;
       
        yield return new WaitForSeconds( 1.5f );

        if (Cs_Connect.instance.inDungeonFlag == true)
        {
            inAutoTime = PlayerPrefs.GetInt("s2autotime", 0);

            if (inAutoTime > 0)
            {
                StartCoroutine(CrtAuto());
            }

            Cs_Connect.instance.inDungeonFlag = false;
        }
    }

    public void BtnPanel_Auto() //메인에 하나뿐인 오토오픈 버튼 (자동돌림)
    {
        // Opens only with no other popup and under 480 seconds.
        if ( Cs_Stage2.instance.blPopup == false && inAutoTime < 480 )
        {
            Cs_Stage2.instance.goPnAuto.GetComponent<TweenScale>().PlayForward();
            pnBlack.GetComponent<TweenAlpha>().PlayForward();

            Cs_Stage2.instance.blPopup = true;
            blActivePanel = true;

            // Below 230 seconds goBtnAdAuto is deactivated, and with 3 or more diamonds
            // goBtnDiaAuto is too; closing the panel reactivates both.
            if ( inAutoTime < 230 )
            {
                Active_BtnAuto_Panel( false, goBtnAdAuto );    
            }

            if ( Cs_Main.instance.inDia >= 3 )
            {
                Active_BtnAuto_Panel( false, goBtnDiaAuto );
            }
           
            FirebaseAnalytics.LogEvent( "btn_main_auto" );
            lbDia_Auto.text = Cs_Main.instance.inDia.ToString( "n0" );
        }
    }

    public void BtnPanel_Auto_Close()
    {
        Cs_Stage2.instance.goPnAuto.GetComponent<TweenScale>().PlayReverse();
        pnBlack.GetComponent<TweenAlpha>().PlayReverse();
        Cs_Stage2.instance.blPopup = false;
        Active_BtnAuto_Panel( true, goBtnAdAuto );
        Active_BtnAuto_Panel( true, goBtnDiaAuto );
        blActivePanel = false;
    }

    public void BtnAct_Auto( int type = 0 )
    {
        if ( inAutoTime <= 480 )
        {
            // Any non-zero type caps the result at 241. For example, 200 + 120 = 320 becomes 241.
            // Type 0, the gem path, is uncapped and can reach 480 + 120 = 600.
            inAutoTime += 120;

            if ( type != 0 )
            {
                if ( inAutoTime > 240 )
                {
                    inAutoTime = 241;
                }
            }
        }     

        // Started only when not already running, so only one selection loop and one timer chain
        // exist.
        if (!blAuto)
        {
            StartCoroutine(CrtAuto());
        }

        // Past 480 it closes the panel and disables the main button until CrtTimer sees the time
        // below 480.
        if ( inAutoTime > 480 )
        {
            BtnPanel_Auto_Close();
            Active_BtnAuto( false );
        }
    }

    /// <summary>
    /// Charges 3 diamonds, saves, refreshes both labels and adds time through the uncapped type 0.
    /// The event is logged even when fewer than 3 diamonds were held.
    /// </summary>
    public void BtnAct_Auto_Dia()
    {
        if ( Cs_Main.instance.inDia >= 3 )
        {
            Cs_Main.instance.inDia -= 3;
            PlayerPrefs.SetInt("di", Cs_Main.instance.inDia);
            PlayerPrefs.Save();
            Cs_Stage2.instance.lbDia.text = Cs_Main.instance.inDia.ToString( "n0" );
            lbDia_Auto.text               = Cs_Main.instance.inDia.ToString( "n0" );

            // Reactivates goBtnDiaAuto once fewer than 3 remain, reversing the step done when the
            // panel opened.
            if ( Cs_Main.instance.inDia < 3 )
            {
                Active_BtnAuto_Panel( true, goBtnDiaAuto );
            }

            BtnAct_Auto();
        }

        FirebaseAnalytics.LogEvent("btn_auto_dia");
    }

    /// <summary>
    /// False turns the gradient on and the collider off so the button can't be tapped; true
    /// reverses both.
    /// </summary>
    private void Active_BtnAuto(bool state)
    {
        goBtnAuto.GetComponent<UISprite>().applyGradient= !state;
        goBtnAuto.GetComponent<BoxCollider>().enabled = state;
    }

    /// <summary>
    /// go takes state, and go_2, when given, takes the opposite.
    /// </summary>
    private void Active_BtnAuto_Panel( bool state, GameObject go, GameObject go_2 = null )
    {
        go.SetActive(state);

        if(go_2 != null)
        {
            go_2.SetActive(!state);
        }
    }

    /// <summary>
    /// Each pass yields a frame, then, if the field has room, scans S2inv0 to S2inv19 for the
    /// highest saved level that is not running, locked or a gift. The strict &gt; keeps the lower
    /// index on ties, so levels 3, 5, 5 pick slot 1, and level 0 is never picked.
    /// </summary>
    IEnumerator CrtAuto()
    {
        blAuto = true;
        ptTimer.Play();
       
        StartCoroutine("CrtTimer");
      
        while (blAuto)
        {
            yield return null;
            if (Cs_Stage2.instance.inFieldNow < Cs_Stage2.instance.inFieldMax)
            {
                int bestLevel = 0;

                GameObject goBest = null;

                for (int i = 0; i < 20; i++)
                {
                    if (PlayerPrefs.GetInt("S2inv" + i) > bestLevel && GameObject.Find("S2inv" + i).GetComponent<DS_TopSlot>().blRunning == false && (GameObject.Find("S2inv" + i).GetComponent<DS_TopSlot>().blLock == false && GameObject.Find("S2inv" + i).GetComponent<DS_TopSlot>().blGift == false))
                    {
                        bestLevel = PlayerPrefs.GetInt("S2inv" + i);
                        goBest = GameObject.Find("S2inv" + i);
                    }
                }

                // Marked running and counted before the throw, so the next scan skips the slot and
                // the field limit includes it.
                if (goBest != null && goBest.GetComponent<DS_TopSlot>().blRunning == false)
                {
                    Cs_Stage2.instance.inFieldNow++;
                    Cs_Stage2.instance.lbField.text = Cs_Stage2.instance.inFieldNow + "/" + Cs_Stage2.instance.inFieldMax;
                    goBest.GetComponent<DS_TopSlot>().blRunning = true;
                    goBest.GetComponent<DS_TopSlot>().blMoving = true;
                    StartCoroutine(CrtThrow(goBest));
                }
            }

        }

        ptTimer.Stop();

        lbAuto.enabled = false;
    }

    /// <summary>
    /// Decrements first, then displays, and each call schedules a new CrtTimer after one second. At
    /// 124 seconds the labels read 2:04.
    /// </summary>
    IEnumerator CrtTimer()
    {
        inAutoTime--;

        if ( inAutoTime > 0 )
        {
            int     minutes  = inAutoTime / 60;
            float   seconds  = inAutoTime % 60;

            lbAuto.enabled      = true;
            lbAuto.text         = minutes + ":" + seconds.ToString( "0#" );
            lbAutoPanel.text    = minutes + ":" + seconds.ToString( "0#" );
        }

        else
        {
            // At zero the chain ends without rescheduling, and clearing blAuto stops CrtAuto.
            lbAuto.enabled      = false;
            lbAutoPanel.text    = "00:00";
            blAuto              = false;

            yield break;
        }

        if ( inAutoTime < 480 )
        {
            Active_BtnAuto( true );
        }

        // At 300 seconds the gauge is half full.
        uiAutoGauge.fillAmount  = inAutoTime / 600f;

        Check_Auto_Stack();

        yield return new WaitForSeconds( 1f );

        StartCoroutine( CrtTimer() );
    }

    /// <summary>
    /// At 240 or more goBtnAdAuto is activated; below 240 it is deactivated only while the panel is
    /// open.
    /// </summary>
    private void Check_Auto_Stack()
    {
        if ( inAutoTime >= 240 )
        {
            Active_BtnAuto_Panel( true, goBtnAdAuto );
        }

        if ( inAutoTime < 240 && blActivePanel == true )
        {
            Active_BtnAuto_Panel( false, goBtnAdAuto );
        }
    }

    /// <summary>
    /// Spawns a copy of the slot's sprite at the slot and tweens it for 0.2 s to 280 left of the
    /// slot's local x, at a random height from -140 to 190. After 0.19 s it frees the slot, lowers
    /// the field count, passes the slot, its data and the copy's transform to FieldDrop, and
    /// destroys the copy.
    /// </summary>
    IEnumerator CrtThrow(GameObject goSlot)
    {
        Vector3 v3Now           = goSlot.transform.position;
        Vector3 v3Target        = new Vector3(goSlot.transform.localPosition.x - 280, Random.Range(-140f, 190f), 0);
        GameObject goAuto       = Instantiate( pfAuto, Cs_Stage2.instance.tfField );

        goAuto.GetComponent<UISprite>().spriteName  = goSlot.GetComponent<DS_TopSlot>().tdSlot.stSpriteName;
        goAuto.transform.position                   = v3Now;       

        goSlot.GetComponent<DS_TopSlot>().PickUp();
        TweenPosition.Begin(goAuto, 0.2f, v3Target);
         
        yield return new WaitForSeconds( 0.19f );

        goSlot.GetComponent<DS_TopSlot>().blMoving = false;
        Cs_Stage2.instance.inFieldNow--;
        Cs_Stage2.instance.lbField.text = Cs_Stage2.instance.inFieldNow + "/" + Cs_Stage2.instance.inFieldMax;
        Cs_Stage2.instance.FieldDrop(goSlot, Vector3.zero, goSlot.GetComponent<DS_TopSlot>().tdSlot, goAuto.transform);

        Destroy( goAuto );
    }
}
