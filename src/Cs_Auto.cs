using System.Collections;
using Firebase.Analytics;
using UnityEngine;

/// <summary>
/// Timed auto-play on stage one, bought by a rewarded ad. inAutoTime holds seconds left, bought in
/// 120-second blocks and counted down once per second; while it runs the strongest free top is
/// thrown onto the field whenever there is room.
/// </summary>
public class Cs_Auto : MonoBehaviour {

    public static Cs_Auto   instance;

    public UISprite         uiAutoGauge;

    public GameObject       goBtnAuto;
    public GameObject       goBtnAdAuto;
    public GameObject       pfAuto;
    public GameObject       pnBlack;

    public UILabel          lbAuto;
    public UILabel          lbAutoPanel;
    public UILabel          lbDia_Auto;

    public ParticleSystem   ptTimer;

    public int              inAutoTime;

    public bool             blAuto;
    public bool             blActivePanel;

    IEnumerator Start()
    {
        instance = this;

        // Read before the wait: DS_Auto clears the flag when its own wait ends.
        bool blResume = Cs_Connect.instance.inDungeonFlag;

        yield return new WaitForSeconds( 1.5f );

        // Time saved when the dungeon was entered is resumed only on the way back from it.
        if (blResume)
        {
            inAutoTime = PlayerPrefs.GetInt("autotime", 0);

            if (inAutoTime > 0)
            {
                StartCoroutine(CrtAuto());
            }
        }
    }

    public void BtnPanel_Auto()
    {
        // Nothing opens at 480 or more seconds, where the main button is disabled.
        if ( Cs_Main.instance.blPopup == false && inAutoTime < 480 )
        {
            Cs_Main.instance.goPnAuto.GetComponent<TweenScale>().PlayForward();
            pnBlack.GetComponent<TweenAlpha>().PlayForward();

            Cs_Main.instance.blPopup = true;
            blActivePanel = true;

            // Passing false deactivates the cover over the ad button. Closing reactivates it.
            if ( inAutoTime < 230 )
            {
                Active_BtnAuto_Panel( false, goBtnAdAuto );
            }

            FirebaseAnalytics.LogEvent( "btn_main_auto" );
            lbDia_Auto.text = Cs_Main.instance.inDia.ToString( "n0" );
        }
    }

    public void BtnPanel_Auto_Close()
    {
        Cs_Main.instance.goPnAuto.GetComponent<TweenScale>().PlayReverse();
        pnBlack.GetComponent<TweenAlpha>().PlayReverse();
        Cs_Main.instance.blPopup = false;
        Active_BtnAuto_Panel( true, goBtnAdAuto );
        blActivePanel = false;
    }

    public void BtnAct_Auto( int type = 0 )
    {
        if ( inAutoTime < 480 )
        {
            // Any non-zero type (the ad) caps the result at 241. For example, 200 + 120 = 320
            // becomes 241.
            inAutoTime += 120;

            if ( type != 0 )
            {
                if ( inAutoTime > 240 )
                {
                    inAutoTime = 241;
                }
            }
        }

        // A running loop is not restarted, so buying again only extends the time.
        if (!blAuto)
        {
            StartCoroutine(CrtAuto());
        }

        // Past 480 the panel closes and the main button is greyed with its collider off. CrtTimer
        // re-enables it once the time drops below 480.
        if ( inAutoTime > 480 )
        {
            BtnPanel_Auto_Close();
            Active_BtnAuto( false );
        }
    }

    private void Active_BtnAuto(bool state)
    {
        goBtnAuto.GetComponent<UISprite>().applyGradient = !state;
        goBtnAuto.GetComponent<BoxCollider>().enabled = state;
    }

    private void Active_BtnAuto_Panel( bool state, GameObject go )
    {
        go.SetActive(state);
    }

    IEnumerator CrtAuto()
    {
        blAuto = true;
        ptTimer.Play();

        // CrtTimer ends the loop below by clearing blAuto when time runs out.
        StartCoroutine("CrtTimer");

        while (blAuto)
        {
            yield return null;
            // At most one slot is thrown per frame, and only while the field has room.
            if (Cs_Main.instance.inFieldNow < Cs_Main.instance.inFieldMax)
            {
                int bestLevel = 0;

                GameObject goBest = null;

                // The strongest top that is idle, unlocked and not a gift; ties go to the lower
                // index, and an empty slot (0) or a wrapped one (-1) is never picked.
                for (int i = 0; i < 20; i++)
                {
                    if (PlayerPrefs.GetInt("inven" + i) > bestLevel && GameObject.Find("inven" + i).GetComponent<Cs_TopSlot>().blRunning == false && (GameObject.Find("inven" + i).GetComponent<Cs_TopSlot>().blLock == false && GameObject.Find("inven" + i).GetComponent<Cs_TopSlot>().blGift == false))
                    {
                        bestLevel = PlayerPrefs.GetInt("inven" + i);
                        goBest = GameObject.Find("inven" + i);
                    }
                }

                if (goBest != null && goBest.GetComponent<Cs_TopSlot>().blRunning == false)
                {
                    Cs_Main.instance.inFieldNow++;
                    Cs_Main.instance.lbField.text = Cs_Main.instance.inFieldNow + "/" + Cs_Main.instance.inFieldMax;
                    goBest.GetComponent<Cs_TopSlot>().blRunning = true;
                    goBest.GetComponent<Cs_TopSlot>().blMoving = true;
                    StartCoroutine(CrtThrow(goBest));
                }
            }
        }

        ptTimer.Stop();

        lbAuto.enabled = false;
    }

    IEnumerator CrtTimer()
    {
        // The count drops before the check, so a remaining time of 1 ends immediately.
        inAutoTime--;

        if ( inAutoTime > 0 )
        {
            int     minutes  = inAutoTime / 60;
            // The "0#" format pads seconds to two digits. 125 seconds shows as 2:05.
            float   seconds  = inAutoTime % 60;

            lbAuto.enabled      = true;
            lbAuto.text         = minutes + ":" + seconds.ToString( "0#" );
            lbAutoPanel.text    = minutes + ":" + seconds.ToString( "0#" );
        }

        else
        {
            lbAuto.enabled      = false;
            lbAutoPanel.text    = "00:00";
            blAuto              = false;

            yield break;
        }

        if ( inAutoTime < 480 )
        {
            Active_BtnAuto( true );
        }

        // The gauge is measured against 600, the longest time the auto panel shows.
        uiAutoGauge.fillAmount  = inAutoTime / 600f;

        Check_Auto_Stack();

        yield return new WaitForSeconds( 1f );

        // The timer restarts itself as a fresh coroutine each second rather than looping.
        StartCoroutine( CrtTimer() );
    }

    private void Check_Auto_Stack()
    {
        // The ad button is covered again once a further ad would pass the 241 cap.
        if ( inAutoTime >= 240 )
        {
            Active_BtnAuto_Panel( true, goBtnAdAuto );
        }

        if ( inAutoTime < 240 && blActivePanel == true )
        {
            Active_BtnAuto_Panel( false, goBtnAdAuto );
        }
    }

    IEnumerator CrtThrow(GameObject goSlot)
    {
        Vector3 v3Now           = goSlot.transform.position;
        // The landing area of stage one's field, as for the golden top: x -300..300, y -250..150.
        Vector3 v3Target        = new Vector3(Random.Range(-300f, 300f), Random.Range(-250f, 150f), 0);
        GameObject goAuto       = Instantiate( pfAuto, Cs_Cursor.instance.tfField );

        goAuto.GetComponent<UISprite>().spriteName  = goSlot.GetComponent<Cs_TopSlot>().tdSlot.stSpriteName;
        goAuto.transform.position                   = v3Now;

        goSlot.GetComponent<Cs_TopSlot>().PickUp();
        TweenPosition.Begin(goAuto, 0.2f, v3Target);

        // The wait is 0.19 s, just short of the 0.2 s tween, so the drop happens while the copy is
        // still moving.
        yield return new WaitForSeconds( 0.19f );

        goSlot.GetComponent<Cs_TopSlot>().blMoving = false;
        // This undoes the inFieldNow increment made when CrtAuto picked this slot; FieldDrop counts
        // the top again through the slot's Field.
        Cs_Main.instance.inFieldNow--;
        Cs_Main.instance.lbField.text = Cs_Main.instance.inFieldNow + "/" + Cs_Main.instance.inFieldMax;
        Cs_Cursor.instance.FieldDrop(goSlot, Vector3.zero, goSlot.GetComponent<Cs_TopSlot>().tdSlot, goAuto.transform);

        // The copy is destroyed only after FieldDrop has received its transform.
        Destroy( goAuto );
    }
}
