/*
 * Handles left-mouse drag and drop of tops between inventory slots. A press on an "Inventory"
 * collider picks up that slot's TopData into the static tdHand. Holding for at least 0.1 s shows
 * the cursor sprite following the mouse. On release, a quick tap throws the top onto the field;
 * otherwise the drop is resolved against another slot, the sell button, a wall or nothing. The
 * static instance, goSlot0, goSlot1 and tdHand are shared by Update, CrtThrow, FieldDrop and Set,
 * and the sell icon on Cs_Stage2 is opened on pickup and reset on every release.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DS_Cursor : MonoBehaviour
{
    // Design - Start

    private static Camera uiCamera;

    public GameObject pfTop;

    /// <summary>
    /// Slot under the last press that hit an "Inventory" collider; it is set even when that slot is
    /// empty, and the hold and release code reads its DS_TopSlot.
    /// </summary>
    public static GameObject goSlot0;
    /// <summary>
    /// Target slot found by the release raycast and compared with goSlot0 by level and by name.
    /// </summary>
    private static GameObject goSlot1;

    public Transform tfField;

    // Design - End
    public static DS_Cursor instance = null;
    public UISprite uiSprite;
    public Transform tfTrans;

    static UIAtlas mAtlas;

    /// <summary>
    /// Data of the top being dragged; set on pickup and reset to null on every release.
    /// </summary>
    public static TopData tdHand;

    /// <summary>
    /// True from a valid pickup until release; it gates the drag sprite and drop resolution.
    /// </summary>
    public bool blGrab;

    /// <summary>
    /// Time.time of the last press on a filled slot; the elapsed time separates a tap (at most 0.09
    /// s, throw) from a drag (at least 0.1 s, sprite shown).
    /// </summary>
    float currentTime;
    /// <summary>
    /// Set while a CrtThrow is in flight, so a second throw started meanwhile does nothing.
    /// </summary>
    bool blOnce;

    public GameObject pfAuto;
    /// <summary>
    /// Pixel position during a drag, refreshed from Input.mousePosition; at the end of each Update
    /// it is overwritten in place with clamped viewport fractions.
    /// </summary>
    Vector3 v3Pos = new Vector3(-500f, -500f, 0f);

    void Awake()
    {
        // Set and Clear go through this static reference, so they act on the live cursor object;
        // OnDestroy nulls it so Clear becomes a no-op.
        instance = this;
    }
    void OnDestroy()
    {
        instance = null;
    }
    // Use this for initialization
    void Start()
    {
        tfTrans = transform;
        uiSprite = GetComponent<UISprite>();

        if (uiCamera == null)
        {
            uiCamera = NGUITools.FindCameraForLayer(gameObject.layer);
        }
    }
    void Update()
    {
        // A press is ignored while Cs_Stage2 reports a popup, and only colliders tagged
        // "Inventory" count.
        if (Input.GetMouseButtonDown(0))
        {
            Ray ray = uiCamera.ScreenPointToRay(Input.mousePosition);
            RaycastHit hit;

            if (Physics.Raycast(ray, out hit, Mathf.Infinity) && hit.collider.tag == "Inventory" && !Cs_Stage2.instance.blPopup)
            {
                // GameObject 가 부딪히면 특정 작업 수행.
                goSlot0 = hit.collider.gameObject;
                // An empty slot only hides the cursor sprite; goSlot0 still points at it.
                if (goSlot0.GetComponent<DS_TopSlot>().tdSlot != null)
                {
                    currentTime = Time.time;

                    // Slots whose top is running or wrapping can't be picked up, yet the press
                    // time above is still recorded.
                    if (!goSlot0.GetComponent<DS_TopSlot>().blRunning && !goSlot0.GetComponent<DS_TopSlot>().blWrapping)
                    {
                        tdHand = goSlot0.GetComponent<DS_TopSlot>().tdSlot;
                        goSlot0.GetComponent<DS_TopSlot>().PickUp();
                        blGrab = true;

                        // The sell icon switches to its open sprite and plays its scale and alpha
                        // tweens forward while a top is held.
                        Cs_Stage2.instance.uiSell.spriteName = "icon_sale_open";

                        Cs_Stage2.instance.uiSell.GetComponent<TweenScale>().enabled = true;
                        Cs_Stage2.instance.uiSell.GetComponent<TweenScale>().PlayForward();
                        Cs_Stage2.instance.uiSell.GetComponent<TweenAlpha>().enabled = true;
                        Cs_Stage2.instance.uiSell.GetComponent<TweenAlpha>().PlayForward();
                    }
                }
                else Clear();
            }
        }

        if (Input.GetMouseButton(0))
        {
            // Example: press at 5.00 s; from 5.10 s onward the sprite shows tdHand's image at the
            // mouse each frame.
            if (blGrab && !goSlot0.GetComponent<DS_TopSlot>().blRunning && Time.time - currentTime >= 0.1f)
            {
                v3Pos = Input.mousePosition;
                Set(tdHand);
            }
            else if ((Time.time - currentTime > 0.1f && !blGrab) || Time.time - currentTime > 0.1f && goSlot0.GetComponent<DS_TopSlot>().blRunning)
            {
                // Past 0.1 s with no grab, or once the source slot starts running, the grab is
                // dropped and the sprite hidden.
                blGrab = false;
                Set();
            }
        }

        if (Input.GetMouseButtonUp(0))
        {
            // A quick release throws, but only while the field holds fewer than inFieldMax tops.
            // Example: press at 5.00 s and release at 5.05 s throws; release at 5.095 s neither
            // throws nor has shown the drag sprite.
            if (blGrab && !goSlot0.GetComponent<DS_TopSlot>().blRunning && Time.time - currentTime <= 0.09f && Cs_Stage2.instance.inFieldNow < Cs_Stage2.instance.inFieldMax)
            {
                StartCoroutine(CrtThrow(goSlot0));

                // Counts throws; when the count equals AdCount it resets to 0, AdCount becomes 30
                // to 49 (the integer Random.Range excludes 50), an event is logged and an
                // interstitial is shown.
                Cs_Main.instance.shootCount++;
                if (Cs_Main.instance.shootCount == Cs_Main.instance.AdCount)
                {
                    Cs_Main.instance.shootCount = 0;
                    Cs_Main.instance.AdCount = UnityEngine.Random.Range(30, 50);
                    Firebase.Analytics.FirebaseAnalytics.LogEvent("act_shoot_ads_stage2");
                    Cs_Ad.instance.interstitialAdshow();
                }
            }

            // Action - Item, Inventory Change
            if (blGrab && tdHand != null)
            {
                // The drop raycast uses Camera.main, not uiCamera.
                Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
                RaycastHit hit;

                if (Physics.Raycast(ray, out hit, Mathf.Infinity))
                {
                    if (hit.collider.tag == "Inventory")
                    {
                        goSlot1 = hit.collider.gameObject;
                        // Empty target: the source is emptied and the target receives tdHand, a
                        // plain move.
                        if (goSlot1.GetComponent<DS_TopSlot>().tdSlot == null)
                        {
                            goSlot0.GetComponent<DS_TopSlot>().Set();
                            goSlot1.GetComponent<DS_TopSlot>().Set(tdHand);
                        }
                        else if (goSlot0.GetComponent<DS_TopSlot>().tdSlot.inTopLv == goSlot1.GetComponent<DS_TopSlot>().tdSlot.inTopLv)
                        {
                            // Same-level drop on a different gift slot swaps the two TopData, then
                            // marks the source with Special_Gift(true) and the target with
                            // Special_Gift(false).
                            if (goSlot1.GetComponent<DS_TopSlot>().blGift && goSlot0.name != goSlot1.name)
                            {
                                TopData tdTemp = goSlot0.GetComponent<DS_TopSlot>().tdSlot;
                                goSlot0.GetComponent<DS_TopSlot>().Set(goSlot1.GetComponent<DS_TopSlot>().tdSlot);
                                goSlot1.GetComponent<DS_TopSlot>().Set(tdTemp);
                                goSlot0.GetComponent<DS_TopSlot>().Special_Gift(true);
                                goSlot1.GetComponent<DS_TopSlot>().Special_Gift(false);
                            }
                            else if (goSlot0.name == goSlot1.name)
                            {
                                // Same slot, matched by name: the pickup is undone.
                                goSlot0.GetComponent<DS_TopSlot>().Cancel();
                            }
                            else if (goSlot0.GetComponent<DS_TopSlot>().tdSlot.inTopLv < 15 && !goSlot1.GetComponent<DS_TopSlot>().blMoving)
                            {
                                // Merge path. If the target's top is on the field, its field
                                // object is found by the "go_" + slot name given in FieldDrop,
                                // Down(1) is called on it, and the power indicator is hidden.
                                if (goSlot1.GetComponent<DS_TopSlot>().blRunning)
                                {
                                    GameObject.Find("go_" + goSlot1.GetComponent<DS_TopSlot>().name).GetComponent<DS_Top>().Down(1);
                                    goSlot1.GetComponent<DS_TopSlot>().uiPower.enabled = false;
                                }

                                // The source is emptied before the target plays its merge effect.
                                goSlot0.GetComponent<DS_TopSlot>().Set();

                                // Levels within 2 of inNewTop, or level 24 and up, always merge
                                // directly. Example: with inNewTop 10, level 8 merges at once,
                                // while level 5 has a 1-in-5 chance of opening the chance panel
                                // instead.
                                if (goSlot1.GetComponent<DS_TopSlot>().tdSlot.inTopLv >= Cs_Stage2.instance.inNewTop - 2 || goSlot1.GetComponent<DS_TopSlot>().tdSlot.inTopLv >= 24)
                                {
                                    goSlot1.GetComponent<DS_TopSlot>().StartCoroutine(goSlot1.GetComponent<DS_TopSlot>().Merge_Effect(1));
                                }
                                else
                                {
                                    if (UnityEngine.Random.Range(0, 5) == 0)
                                    {
                                        Cs_Main.instance.Panel_Chance(goSlot1);
                                        Firebase.Analytics.FirebaseAnalytics.LogEvent("pop_chance");
                                    }
                                    else
                                    {
                                        goSlot1.GetComponent<DS_TopSlot>().StartCoroutine(goSlot1.GetComponent<DS_TopSlot>().Merge_Effect(1));
                                    }
                                }
                                Firebase.Analytics.FirebaseAnalytics.LogEvent("act_merge");
                            }
                            else
                            {
                                // Level 15 and up, or a moving target, cancels the merge.
                                goSlot0.GetComponent<DS_TopSlot>().Cancel();
                            }
                        }
                        else
                        {
                            // Different levels swap contents unless the target is running; gift
                            // targets also get their gift flags set.
                            if (!goSlot1.GetComponent<DS_TopSlot>().blRunning)
                            {
                                if (goSlot1.GetComponent<DS_TopSlot>().blGift)
                                {
                                    TopData tdTemp = goSlot0.GetComponent<DS_TopSlot>().tdSlot;
                                    goSlot0.GetComponent<DS_TopSlot>().Set(goSlot1.GetComponent<DS_TopSlot>().tdSlot);
                                    goSlot1.GetComponent<DS_TopSlot>().Set(tdTemp);
                                    goSlot0.GetComponent<DS_TopSlot>().Special_Gift(true);
                                    goSlot1.GetComponent<DS_TopSlot>().Special_Gift(false);
                                }
                                else
                                {
                                    TopData tdTemp = goSlot0.GetComponent<DS_TopSlot>().tdSlot;
                                    goSlot0.GetComponent<DS_TopSlot>().Set(goSlot1.GetComponent<DS_TopSlot>().tdSlot);
                                    goSlot1.GetComponent<DS_TopSlot>().Set(tdTemp);
                                }
                            }
                            else goSlot0.GetComponent<DS_TopSlot>().Cancel();
                        }
                    }
                    else if (hit.collider.name == "Btn_Sell")
                    {
                        // The top is returned to its slot before the sell panel opens for goSlot0.
                        goSlot0.GetComponent<DS_TopSlot>().Cancel();
                        Cs_Shop.instance.BtnPanel_Sell(goSlot0);
                    }
                    else if (hit.collider.tag == "Wall")
                    {
                        goSlot0.GetComponent<DS_TopSlot>().Cancel();
                    }
                    else
                    {
                        goSlot0.GetComponent<DS_TopSlot>().Cancel();
                    }
                }
                else
                {
                    goSlot0.GetComponent<DS_TopSlot>().Cancel();
                }
            }
            // Runs on every release, grabbed or not: the sell icon returns to its closed sprite at
            // scale 1 and half alpha, with its tweens disabled.
            Cs_Stage2.instance.uiSell.spriteName = "icon_sale_64";

            Cs_Stage2.instance.uiSell.GetComponent<TweenScale>().enabled = false;
            Cs_Stage2.instance.uiSell.GetComponent<TweenAlpha>().enabled = false;
            Cs_Stage2.instance.uiSell.transform.localScale = new Vector2(1f, 1f);
            Cs_Stage2.instance.uiSell.color = new Color(1f, 1f, 1f, 0.5f);

            // Empties the hand, hides the sprite and zeroes the drag position.
            tdHand = null;
            Set();
            v3Pos = Vector3.zero;
            blGrab = false;
        }
        if (uiCamera != null)
        {
            // Pixels become viewport fractions in 0..1; for example, x 960 on a 1920-wide screen
            // gives 0.5.
            v3Pos.x = Mathf.Clamp01(v3Pos.x / Screen.width);
            v3Pos.y = Mathf.Clamp01(v3Pos.y / Screen.height);
            tfTrans.position = uiCamera.ViewportToWorldPoint(v3Pos);

            // For an orthographic camera, the local position is rounded to whole units.
            if (uiCamera.orthographic)
            {
                Vector3 pos = tfTrans.localPosition;
                pos.x = Mathf.Round(pos.x);
                pos.y = Mathf.Round(pos.y);
                tfTrans.localPosition = pos;
            }
        }
        else
        {
            Debug.Log("uiCamera == null");

            // Fallback: the origin moves to the screen centre and the position is rounded, so x
            // 960 on a 1920-wide screen becomes 0.
            v3Pos.x -= Screen.width * 0.5f;
            v3Pos.y -= Screen.height * 0.5f;
            v3Pos.x = Mathf.Round(v3Pos.x);
            v3Pos.y = Mathf.Round(v3Pos.y);
            tfTrans.localPosition = v3Pos;
        }
    }

    /// <summary>
    /// The parameter hides the static goSlot0; only the given slot is emptied.
    /// </summary>
    public void Sell(GameObject goSlot0)
    {
        goSlot0.GetComponent<DS_TopSlot>().Set();
    }

    /// <summary>
    /// Marks the slot as on the field and spawns pfTop at tfPosition under tfField. The name "go_"
    /// + slot name lets the merge code find it. The force is multiplied by 5 when DS_Auto is on;
    /// CrtThrow passes Vector3.zero, so a throw adds no force.
    /// </summary>
    public void FieldDrop(GameObject goSlot, Vector3 v3Speed, TopData tdHand, Transform tfPosition)
    {
        goSlot.GetComponent<DS_TopSlot>().Field();
        GameObject goTop = Instantiate(pfTop, tfPosition);
        goTop.name = "go_" + goSlot.name;
        goTop.GetComponent<DS_Top>().Set(goSlot.name, tdHand);
        goTop.transform.SetParent(tfField);
        goTop.GetComponent<Rigidbody2D>().AddForce(v3Speed * (DS_Auto.instance.blAuto ? 5 : 1));
    }

    IEnumerator CrtThrow(GameObject goSlot)
    {
        if (!blOnce)
        {
            // The first throw ever hides the tutorial and starts the gift coroutine; the "s2tuto"
            // pref set to 1 keeps this from repeating.
            if (PlayerPrefs.GetInt("s2tuto", 0) == 0)
            {
                Cs_Stage2.instance.goTuto.SetActive(false);
                Cs_Stage2.instance.StartCoroutine(Cs_Stage2.instance.CrtGift());
                PlayerPrefs.SetInt("s2tuto", 1);
            }

            blOnce = true;

            Vector3 v3Now = goSlot.transform.position;
            // The flight target is 280 units left of the slot, at a random y from -140 to 190.
            Vector3 v3Target = new Vector3(goSlot.transform.localPosition.x - 280f, UnityEngine.Random.Range(-140f, 190f), 0f);

            GameObject goAuto;
            goAuto = Instantiate(pfAuto, instance.tfField);

            goAuto.GetComponent<UISprite>().spriteName = goSlot.GetComponent<DS_TopSlot>().tdSlot.stSpriteName;
            goAuto.transform.position = v3Now;
            goSlot.GetComponent<DS_TopSlot>().PickUp();
            // The 0.2 s tween is waited on for 0.19 s, so the field top spawns at the flying
            // sprite's position just before the tween ends.
            TweenPosition.Begin(goAuto, 0.2f, v3Target);
            yield return new WaitForSeconds(0.19f);

            goSlot.GetComponent<DS_TopSlot>().blMoving = false;
            // Field label reads inFieldNow/inFieldMax, for example "3/10".
            Cs_Stage2.instance.lbField.text = Cs_Stage2.instance.inFieldNow + "/" + Cs_Stage2.instance.inFieldMax;
            instance.FieldDrop(goSlot, Vector3.zero, goSlot.GetComponent<DS_TopSlot>().tdSlot, goAuto.transform);
            Destroy(goAuto);
            blOnce = false;
        }
    }

    public void Clear()
    {
        // Hides the sprite only while a cursor instance exists.
        if (instance != null) Set();
    }

    /// <summary>
    /// A non-null TopData shows its stSpriteName at native size, and null hides the sprite; it
    /// always acts on the static instance.
    /// </summary>
    public void Set(TopData tdHand = null)
    {
        if (tdHand != null)
        {
            if (instance.uiSprite)
            {
                instance.uiSprite.enabled = true;
                instance.uiSprite.spriteName = tdHand.stSpriteName;
                instance.uiSprite.MakePixelPerfect();
            }
        }
        else
            instance.uiSprite.enabled = false;
    }
}
