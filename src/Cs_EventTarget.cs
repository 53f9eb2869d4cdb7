/*
 * Sets the speed at which event sprites travel their path and how long each event lasts before it
 * times out. The choice is based on the current level. A single scene-wide instance is exposed
 * through a static field. Cs_Event calls Set_Event again on spawn, so the values match the level
 * at that moment.
 */
using UnityEngine;

public class Cs_EventTarget : MonoBehaviour {
    public static Cs_EventTarget instance;

    public float eventTime;
    public float eventSpeed;


    void Awake()
    {
        // The last Awake wins, and other scripts read eventSpeed and eventTime through this field.
        instance = this;
    }

	// Use this for initialization
	void Start () {
        Set_Event();
        
	}



    /// <summary>
    /// The level comes from Cs_Stage2 in the drop stage and from Cs_Main otherwise. Both branches
    /// use the same table. Each band is 15 levels wide, and each band raises speed by 0.2 and cuts
    /// time by 1 second. Example: level 35 is below 46, which gives speed 1.4 and 13 seconds. Level
    /// 76 and above gives 2 and 10.
    /// </summary>
    public void Set_Event()
    {
        if(!Cs_Stage2.instance.blInDropStage)
        {
            if (Cs_Main.instance.inLv < 16)
            {
                eventSpeed = 1;
                eventTime = 15;
            }
            else if (Cs_Main.instance.inLv < 31)
            {
                eventSpeed = 1.2f;
                eventTime = 14;
            }
            else if (Cs_Main.instance.inLv < 46)
            {
                eventSpeed = 1.4f;
                eventTime = 13;
            }
            else if (Cs_Main.instance.inLv < 61)
            {
                eventSpeed = 1.6f;
                eventTime = 12;
            }
            else if (Cs_Main.instance.inLv < 76)
            {
                eventSpeed = 1.8f;
                eventTime = 11;
            }
            else
            {
                eventSpeed = 2f;
                eventTime = 10;
            }
        }
        else
        {
            if (Cs_Stage2.instance.inLv < 16)
            {
                eventSpeed = 1;
                eventTime = 15;
            }
            else if (Cs_Stage2.instance.inLv < 31)
            {
                eventSpeed = 1.2f;
                eventTime = 14;
            }
            else if (Cs_Stage2.instance.inLv < 46)
            {
                eventSpeed = 1.4f;
                eventTime = 13;
            }
            else if (Cs_Stage2.instance.inLv < 61)
            {
                eventSpeed = 1.6f;
                eventTime = 12;
            }
            else if (Cs_Stage2.instance.inLv < 76)
            {
                eventSpeed = 1.8f;
                eventTime = 11;
            }
            else
            {
                eventSpeed = 2f;
                eventTime = 10;
            }
        }
        
    }
}
