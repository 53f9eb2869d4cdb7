/*
 * Turns taps on this object into gold payouts proportional to the player's current gold, with a
 * bigger payout from the fifth tap onward. Once five taps have landed and the attached Cs_Top is
 * neither running nor in its gold-down state, the collider is disabled and Cs_Top's CrtGolden
 * coroutine is started. A pool of five labels shows each payout.
 */
using System.Collections.Generic;
using UnityEngine;
using Firebase.Analytics;

public class Cs_GoldenTop : MonoBehaviour {
    int touch_Count;
    public ParticleSystem ptTouch;
    public GameObject efDamage;

    double PlusGold;
    List<GameObject> poolList;

    // Use this for initialization
    void Start () {
        touch_Count = 0;
        poolList = new List<GameObject>();
        SetPooling();
    }
	
	// Update is called once per frame
	void Update () {
		if(!Cs_Main.instance.blPopup && Input.GetMouseButtonDown(0))
        {
            // Hits are tested in Camera.main's world space.
            Vector2 wp = Camera.main.ScreenToWorldPoint(Input.mousePosition);

            
            if(GetComponent<PolygonCollider2D>().OverlapPoint(wp))
            {
                // Example: with inGold at 1000, taps 1 to 4 pay 20 each, and every later tap pays
                // 100.
                if(touch_Count < 4)
                {
                    PlusGold = Cs_Main.instance.inGold * 0.02;
                }
                else
                {
                    PlusGold = Cs_Main.instance.inGold * 0.1;
                }
                Cs_Main.instance.GoldGain((long)PlusGold, 0);
                DamageEffect();

                ptTouch.Play();

                touch_Count++;
                // If Cs_Top is busy, the collider stays enabled, and each further tap keeps paying
                // 10% and retries this check.
                if(touch_Count >= 5 && !GetComponent<Cs_Top>().blRunning && !GetComponent<Cs_Top>().blGoldDown)
                {
                    GetComponent<PolygonCollider2D>().enabled = false;
                    GetComponent<Cs_Top>().StartCoroutine(GetComponent<Cs_Top>().CrtGolden());
                    FirebaseAnalytics.LogEvent("touch_goldentop");
                }
            }


        }	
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
    /// Returns the first hidden label, or null once all five are active.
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
            // Shows the amount just paid. When no pooled label is free, the tap still pays but
            // shows nothing.
            efObj.GetComponent<UILabel>().text = Cs_Main.instance.Gold((long)PlusGold);
            efObj.SetActive(true);



        }
        else
        {
            return;
        }
    }


}
