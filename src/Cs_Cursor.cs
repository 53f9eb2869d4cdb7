/*
 * Drives a drag-and-drop cursor for inventory slots, where pressing on a filled slot picks up its
 * top and releasing decides the outcome by what lies under the pointer. Update runs three phases
 * each frame: press (grab and open the sell icon), hold (follow the pointer and record recent
 * positions), and release (move, swap, merge, sell, cancel or shoot onto the field). It then
 * places the cursor sprite from v3Pos. The picked data (tdHand), the source slot (goSlot0) and the
 * UI camera are static, and Set and Clear act on the sprite of the static instance.
 */
using UnityEngine;

public class Cs_Cursor : MonoBehaviour
{
	public static Cs_Cursor instance = null;
    private static Camera uiCamera;

    void Awake() { instance = this; }
    void OnDestroy() { instance = null; }
    void Start() {
        tfTrans = transform;
        uiSprite = GetComponent<UISprite>();

        // The camera is static, so the first instance to start finds it and later instances reuse
        // it.
        if (uiCamera == null) uiCamera = NGUITools.FindCameraForLayer(gameObject.layer);
    }

    public GameObject pfTop;
	public static GameObject goSlot0;
    private static GameObject goSlot1;
    public Transform tfField;

	public Transform tfTrans;
	private UISprite uiSprite;
	private Vector3 v3Pos = new Vector3(-500, -500, 0);
    private Vector3 v3PrevPos = new Vector3();

    Vector3 v1f = new Vector3();
    Vector3 v2f = new Vector3();

    private static UIAtlas mAtlas;

    public static TopData tdHand;
	public bool blGrab;
    
    void Update()
    {
        if (Input.GetMouseButtonDown(0))	//Grab
        {
            Ray ray = uiCamera.ScreenPointToRay(Input.mousePosition);
            RaycastHit hit;

            if (Physics.Raycast(ray, out hit, Mathf.Infinity) == true)
            {
                // Both halves require the Inventory tag, so a slot can be grabbed when tutorial
                // step 0 is on or no popup is open.
                if (((hit.collider.tag == "Inventory") && (Cs_Main.instance.blTuto0 == true))
                    || (hit.collider.tag == "Inventory" && Cs_Main.instance.blPopup == false))
                {
                    goSlot0 = hit.collider.gameObject;

                    // Pressing on an empty slot only hides the cursor sprite; no grab starts.
                    if (goSlot0.GetComponent<Cs_TopSlot>().tdSlot != null)
                    {
                        if ((goSlot0.GetComponent<Cs_TopSlot>().blRunning == false)
                            && (goSlot0.GetComponent<Cs_TopSlot>().blWrapping == false))
                        {
                            tdHand = goSlot0.GetComponent<Cs_TopSlot>().tdSlot;
                            goSlot0.GetComponent<Cs_TopSlot>().PickUp();

                            v3PrevPos = Input.mousePosition;
                            // The history starts at the press point, in the units v3Pos is kept in,
                            // not at the last drag's positions.
                            v2f = v1f = v3Pos = uiCamera != null ? new Vector3(Mathf.Clamp01(v3PrevPos.x / Screen.width), Mathf.Clamp01(v3PrevPos.y / Screen.height), 0f) : v3PrevPos;
                            blGrab = true;

                            Cs_Main.instance.uiSell.spriteName = "icon_sale_open";

                            var tweenScale = Cs_Main.instance.uiSell.GetComponent<TweenScale>();
                            tweenScale.enabled = true;
                            tweenScale.PlayForward();

                            Cs_Main.instance.uiSell.GetComponent<TweenAlpha>().enabled = true;
                            Cs_Main.instance.uiSell.GetComponent<TweenAlpha>().PlayForward();
                        }
                    }
                    else Clear();
                }
            }
        }

		if (Input.GetMouseButton(0))		//Move
		{
			// GetMouseButton is also true on the press frame, so this block runs right after a
			// grab too. If the source slot starts running mid-drag, blGrab drops, and the release
			// phase then skips all slot handling.
			if (blGrab == true && goSlot0.GetComponent<Cs_TopSlot>().blRunning == false)
			{
                // Each drag frame shifts the history by one, so v3PrevPos holds the position from
                // three frames before v3Pos, or the press point on a shorter drag.
                v3PrevPos = v2f;
                v2f = v1f;
                v1f = v3Pos;
                // This value is in pixels, but the cursor-move step at the end of Update turns it
                // into clamped viewport units in place. So the history values shifted above are
                // all viewport units.
                v3Pos = Input.mousePosition;

				Set(tdHand);
			}
			else
			{
				blGrab = false;
				Set();
			}
		}

		if (Input.GetMouseButtonUp(0))		//Release
		{
			// GetMouseButton is false on the release frame, so v3Pos still holds the previous
			// frame's viewport position here.
			if (blGrab == true && tdHand != null)
			{
				Ray ray = uiCamera.ScreenPointToRay(Input.mousePosition);
				RaycastHit hit;

				if (Physics.Raycast(ray, out hit, Mathf.Infinity))
				{
					if (hit.collider.tag == "Inventory")	//Merge
					{
						goSlot1 = hit.collider.gameObject;

						if (goSlot1.GetComponent<Cs_TopSlot>().tdSlot == null)	//Move
						{
							goSlot0.GetComponent<Cs_TopSlot>().Set();
							goSlot1.GetComponent<Cs_TopSlot>().Set(tdHand);
						}
						else if (goSlot0.GetComponent<Cs_TopSlot>().tdSlot.inTopLv == goSlot1.GetComponent<Cs_TopSlot>().tdSlot.inTopLv)
						{
                            // On another gift slot of the same level, the contents swap and the
                            // gift marker follows to the source slot.
                            if (goSlot1.GetComponent<Cs_TopSlot>().blGift == true && goSlot0.name != goSlot1.name)
                            {
                                TopData tdTemp = goSlot0.GetComponent<Cs_TopSlot>().tdSlot;
                                goSlot0.GetComponent<Cs_TopSlot>().Set(goSlot1.GetComponent<Cs_TopSlot>().tdSlot);
                                goSlot1.GetComponent<Cs_TopSlot>().Set(tdTemp);
                                goSlot0.GetComponent<Cs_TopSlot>().Special_Gift(true);
                                goSlot1.GetComponent<Cs_TopSlot>().Special_Gift(false);
                            }
                            else if (goSlot0.name == goSlot1.name)
							{
								goSlot0.GetComponent<Cs_TopSlot>().Cancel();
							}
							else if (goSlot0.GetComponent<Cs_TopSlot>().tdSlot.inTopLv < 30
								&& goSlot1.GetComponent<Cs_TopSlot>().blMoving == false)	//Change
							{
                                // A running target has a live top on the field, found by the "go_"
                                // name that FieldDrop gives it.
                                if(goSlot1.GetComponent<Cs_TopSlot>().blRunning == true)
                                {
                                    GameObject.Find("go_" +goSlot1.GetComponent<Cs_TopSlot>().name).GetComponent<Cs_Top>().Down(1);
                                    goSlot1.GetComponent<Cs_TopSlot>().uiPower.enabled = false;
                                }
								goSlot0.GetComponent<Cs_TopSlot>().Set();

                                // High levels always merge directly. For example, with inNewTop
                                // 10, level 8 passes 8 >= 8. Lower levels get a 1-in-5 chance
                                // panel, because the integer Random.Range(0, 5) yields 0 to 4.
                                if (goSlot1.GetComponent<Cs_TopSlot>().tdSlot.inTopLv >= Cs_Main.instance.inNewTop - 2 || goSlot1.GetComponent<Cs_TopSlot>().tdSlot.inTopLv >= 24)
                                {
                                    goSlot1.GetComponent<Cs_TopSlot>().StartCoroutine(goSlot1.GetComponent<Cs_TopSlot>().Merge_Effect(1));
                                }
                                else if(Random.Range(0, 5) == 0 )
                                {
                                    Cs_Main.instance.Panel_Chance(goSlot1);
                                    Firebase.Analytics.FirebaseAnalytics.LogEvent("pop_chance");
                                }
                                else goSlot1.GetComponent<Cs_TopSlot>().StartCoroutine(goSlot1.GetComponent<Cs_TopSlot>().Merge_Effect(1));
                                

                                Firebase.Analytics.FirebaseAnalytics.LogEvent("act_merge");
                            }
							else
							{
								goSlot0.GetComponent<Cs_TopSlot>().Cancel();
							}
						}
						else if (goSlot1.GetComponent<Cs_TopSlot>().blRunning == true)
						{
							goSlot0.GetComponent<Cs_TopSlot>().Cancel();
						}
						else if (goSlot1.GetComponent<Cs_TopSlot>().blGift == true)
						{
                            TopData tdTemp = goSlot0.GetComponent<Cs_TopSlot>().tdSlot;
							goSlot0.GetComponent<Cs_TopSlot>().Set(goSlot1.GetComponent<Cs_TopSlot>().tdSlot);
                            goSlot1.GetComponent<Cs_TopSlot>().Set(tdTemp);

                            goSlot0.GetComponent<Cs_TopSlot>().Special_Gift(true);
							goSlot1.GetComponent<Cs_TopSlot>().Special_Gift(false);
						}
						else
						{
                            TopData tdTemp = goSlot0.GetComponent<Cs_TopSlot>().tdSlot;
							goSlot0.GetComponent<Cs_TopSlot>().Set(goSlot1.GetComponent<Cs_TopSlot>().tdSlot);
                            goSlot1.GetComponent<Cs_TopSlot>().Set(tdTemp);
						}
					}
                    else if (hit.collider.name == "Btn_Sell")
                    {
                        // The top goes back to its slot; selling is blocked during either tutorial step.
                        goSlot0.GetComponent<Cs_TopSlot>().Cancel();
                        if ((Cs_Main.instance.blTuto0 == false) && (Cs_Main.instance.blTuto1 == false))
                        {
                            Cs_Shop.instance.BtnPanel_Sell(goSlot0);
                        }
                    }
                    else if (hit.collider.tag == "Wall")
                    {
                        goSlot0.GetComponent<Cs_TopSlot>().Cancel();
                    }
                    else if (hit.collider.tag == "Field")	//샷
					{
						// The shot needs free field capacity and no active tutorial step 1;
						// otherwise the top returns to its slot.
						if (Cs_Main.instance.inFieldNow < Cs_Main.instance.inFieldMax && Cs_Main.instance.blTuto1 == false)
						{
                            // The speed is the viewport delta across the stored history. For
                            // example, y rising from 0.40 to 0.60 gives 0.20, which becomes 1.4
                            // after the factor 7.
                            Vector3 v3Speed = Vector3.zero;
                            v3Speed.x = v3Pos.x - v3PrevPos.x;
                            v3Speed.y = v3Pos.y - v3PrevPos.y;

                            FieldDrop(goSlot0, v3Speed * 7f, tdHand, tfTrans);

                            Firebase.Analytics.FirebaseAnalytics.LogEvent("act_shoot");
                            Cs_Main.instance.shootCount += 1;
                            // An interstitial shows after AdCount shots, and the integer
                            // Random.Range then picks the next gap from 30 to 49.
                            if(Cs_Main.instance.shootCount == Cs_Main.instance.AdCount)
                            {
                                Cs_Main.instance.shootCount = 0;
                                Cs_Main.instance.AdCount = UnityEngine.Random.Range(30, 50);
                                Firebase.Analytics.FirebaseAnalytics.LogEvent("act_shoot_ads");

                                Cs_Ad.instance.interstitialAdshow();
                            }
						}
						else
						{
							goSlot0.GetComponent<Cs_TopSlot>().Cancel();
						}

						// The first drop on the field during tutorial step 0 ends that step and
						// opens step 1, whether or not the shot was made.
						if ((Cs_Main.instance.blTuto0 == true) && (Cs_Main.instance.blTuto1 == false))
						{
							Cs_Main.instance.goPnTuto0.SetActive(false);
							Cs_Main.instance.blTuto0 = false;
							Cs_Main.instance.goPnTuto1.SetActive(true);
							Cs_Main.instance.blTuto1 = true;
						}
					}
					else
					{
						goSlot0.GetComponent<Cs_TopSlot>().Cancel();
                    }
				}
				else
				{
					goSlot0.GetComponent<Cs_TopSlot>().Cancel();
				}
			}

            // 판매 아이콘 원복
            Cs_Main.instance.uiSell.spriteName = "icon_sale_64";

            // This reset runs on every release, grab or not, and it ends the tweens started at
            // grab time.
            Cs_Main.instance.uiSell.GetComponent<TweenScale>().enabled = false;
            Cs_Main.instance.uiSell.GetComponent<TweenAlpha>().enabled = false;

            Cs_Main.instance.uiSell.transform.localScale = new Vector2(1f, 1f);
            Cs_Main.instance.uiSell.color = new Color(1f, 1f, 1f, 0.5f);

            tdHand = null;
			Set();
			// The cursor is reset to the viewport origin until the next grab.
			v3Pos = Vector3.zero;
			blGrab = false;
		}

		if (uiCamera != null)	//Cursor Move
		{
            // This runs every frame, so the division is applied again to a value already in 0..1.
            // Outside a drag the cursor therefore stays near the origin.
            v3Pos.x = Mathf.Clamp01(v3Pos.x / Screen.width);
            v3Pos.y = Mathf.Clamp01(v3Pos.y / Screen.height);
            tfTrans.position = uiCamera.ViewportToWorldPoint(v3Pos);

            // With an orthographic camera, the local position is rounded to whole units.
            if (uiCamera.orthographic == true)
            {
                Vector3 v3LocalPos = tfTrans.localPosition;
                v3LocalPos.x = Mathf.Round(v3LocalPos.x);
                v3LocalPos.y = Mathf.Round(v3LocalPos.y);

                tfTrans.localPosition = v3LocalPos;
            }
        }
		else
		{
            Debug.Log("uiCamera == null");

            // Without a camera, v3Pos is shifted so that the screen centre becomes the origin, and
            // it is then used directly as a local position.
            v3Pos.x -= Screen.width * 0.5f;
            v3Pos.y -= Screen.height * 0.5f;

            v3Pos.x = Mathf.Round(v3Pos.x);
            v3Pos.y = Mathf.Round(v3Pos.y);

            tfTrans.localPosition = v3Pos;
		}
    }

	/// <summary>
	/// Selling here only empties the slot through its parameterless Set.
	/// </summary>
	public void Sell(GameObject goSlot0)
	{
		goSlot0.GetComponent<Cs_TopSlot>().Set();
	}

	/// <summary>
	/// The new top is first created under tfPosition, the cursor transform, so it starts where the
	/// cursor is. It is then reparented to the field.
	/// </summary>
	public void FieldDrop(GameObject goSlot, Vector3 v3Speed, TopData tdHand, Transform tfPosition)
	{
		// Field marks the source slot as having its top on the field.
		goSlot.GetComponent<Cs_TopSlot>().Field();

		GameObject goInstance = Instantiate(pfTop, tfPosition);
		// The "go_" plus slot name is the key that the merge branch uses with GameObject.Find to
		// reach this top.
		goInstance.name = "go_" + goSlot.name;
		goInstance.GetComponent<Cs_Top>().Set(goSlot.name, tdHand);
		goInstance.transform.SetParent(tfField);

        // Auto mode multiplies the force by 5. For example, a speed of 1.4 becomes a force of 7.
        goInstance.GetComponent<Rigidbody2D>().AddForce(v3Speed * (Cs_Auto.instance.blAuto ? 5 : 1));
	}

	/// <summary>
	/// It only hides the sprite, and only when an instance exists, because Set goes through the
	/// static instance.
	/// </summary>
	public void Clear()	//Clear
	{
		if (instance != null)
		{
			Set();
		}
	}

    /// <summary>
    /// The parameter shadows the static tdHand. A non-null value shows its sprite at pixel-perfect
    /// size, but only if the instance has a UISprite. Null hides the sprite.
    /// </summary>
    public void Set(TopData tdHand = null)
    {
        if (tdHand != null)
        {
            if (instance.uiSprite != null)
            {
                instance.uiSprite.enabled = true;
                instance.uiSprite.spriteName = tdHand.stSpriteName;
                instance.uiSprite.MakePixelPerfect();
            }
        }
        else instance.uiSprite.enabled = false;
    }
}
