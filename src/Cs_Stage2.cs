/*
 * Drives the second stage's economy and screen flow: gold, experience and level, the buy price of
 * tops, inventory and field capacity, and timed gifts and golden-top events, with nearly every
 * value saved to PlayerPrefs under "s2" and "S2inv" keys. Initialize loads that state and must run
 * before the buy, price and exp methods, since Calc_Exp and Set_Price read the loaded level and
 * purchasable top. Buying goes BtnBuyTop, Increase_buyCount, then Change_InGet, which may move to
 * the next top. Level-up and new-top popups queue in goPnlist, and LoadingScene swaps between the
 * drag and drop stages and starts the event loop on its first run.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
public class Cs_Stage2 : MonoBehaviour {
	/// <summary>
	/// Singleton assigned in Awake, so other scripts can reach it before any Start runs.
	/// </summary>
	public static Cs_Stage2 instance;
	
	public UILabel lbGold, lbDia, lbField, lbLv, lbExp, lbPrice, lbAutoTime, lbLvupGold, lbNewLv, lbComebackGold, lbComebackGift, lbChance1, lbChance2, lbGift0, lbGift2;
	public UISprite uiLvupSlot, uiLvupLimit, uiLvupShop, uiNewTop, uiChance1, uiChance2,uiGift0, uiGift2, uiSell, uiTimer, uiGetTop, uiGetTop_BG, uiLoadingPage, uiEvent, uiComebackGift;

	public GameObject goExp, goPnInventory, goPnAchievement, goPnLvUp, goPnLvUpGrid, goPnNew, goPnChance, goPnGift, goPnAuto, goPnQuit, goPnSell, goPnShop, goPnComeback, goPnBlack, goPnLoading, goDragStage, goDropStage, goDragCursor, goDropCursor, goTuto;
	/// <summary>
	/// Popup queue: a panel is shown at once only when it is the first entry, and Update clears the
	/// whole list on Escape.
	/// </summary>
	public List<GameObject> goPnlist = new List<GameObject>();
	public GameObject pfGolden, pfEvent, pfAuto;
	public GameObject pfTop;

	public Transform tfField, tfEvent, tfGold;
	
	public string stVersionCode;
	
	public int inLv, inInven, inGet; //inInven: 인벤토리에 슬롯 갯수, inGet: 살수있는 탑 번호
	public long inGold;
	public int inBuy, buyCount;
	public long inPrice;
	public int inBuyTop, inSellTop, inNewTop, inGoldenTop, inOpenTop;
	public int inFieldMax, inFieldNow, inExpMax, inExpNow;
	public int gift;

	public bool blPopup, blGiftOverlap, blwarning, blStartEventCor, SendGift, blInDropStage, blnotEnoughDia;
	public int blTuto;

	int inEventTime, inEventType, inGiftTime;
	public GameObject MainCamera;

	/// <summary>
	/// Set after the first stage switch so the comeback popup and event loop start only once.
	/// </summary>
	private bool blOnce;
	/// <summary>
	/// Time of the last Escape handled, used by Update to ignore presses within one second.
	/// </summary>
	private float currentTime;

	/// <summary>
	/// Counts gifts actually placed by Gift; Comeback resets it so the popup shows how many fit.
	/// </summary>
	public int inGift;
	public long comeback_Point;
	void Awake() {
		instance = this;
	}

	IEnumerator Start () {
		// The one-second wait lets other singletons finish their own setup before Initialize uses
		// them.
		yield return new WaitForSeconds (1f);
		// The repeating gift timer starts only after the stage tutorial has been completed.
		if (PlayerPrefs.GetInt ("s2tuto", 0) == 1) {
			StartCoroutine (CrtGift ());
		}
		Initialize ();
		Cs_Inventory.instance.LoadSlotData (inInven, 1);
		Cs_Inventory.instance.LoadTopData (1);
		goPnInventory.GetComponent<UIGrid>().Reposition();
	}

	public void Start_Setting(){
		Cs_Inventory.instance.LoadSlotData (inInven, 1);
		Cs_Inventory.instance.LoadTopData (1);
		goPnInventory.GetComponent<UIGrid>().Reposition();
	}

	public IEnumerator CrtEvent () {
		// The flag blocks a second overlapping event timer; it is cleared only after the event has
		// fired.
		if (!blStartEventCor) {
			blStartEventCor = true;
			// The int overload of Random.Range excludes the upper bound, so the wait is 20 to 29
			// seconds and the type is 0 to 3.
			inEventTime = Random.Range (20, 30);
			inEventType = Random.Range (0, 4);

			yield return new WaitForSeconds (inEventTime);

			// Type 0 spawns the event prefab while the drop stage is shown, otherwise a golden
			// top; types 1 to 3 always give a golden top.
			if (inEventType == 0) {
				if (blInDropStage) {
					CreateEvent ();
				} else {
					StartCoroutine (CrtGoldenTop ());
				}
			} else if (inEventType <= 3) {
				StartCoroutine (CrtGoldenTop ());
			}
			blStartEventCor = false;
		}
	}

	public IEnumerator CrtGift () {
		// The gift fires every 50 to 59 seconds, and the coroutine restarts itself by name to loop
		// indefinitely.
		inGiftTime = Random.Range (50, 60);
		yield return new WaitForSeconds(inGiftTime);
		Gift();
		StartCoroutine ("CrtGift"); 
	}

	void CreateEvent(){
		GameObject go = Instantiate (pfEvent, tfEvent);
		go.transform.localScale = Vector3.one;
	}

	public void Gift(){
		TopData TD = new TopData(-1, "s2top_-1",1 ,0);
		// Uses the first slot whose saved value is 0; with no empty slot nothing is placed and
		// inGift stays unchanged.
		for (int i = 0; i < inInven; i++) {
			if (PlayerPrefs.GetInt ("S2inv" + i) == 0) {
				GameObject go = GameObject.Find ("S2inv" + i);
				go.GetComponent<DS_TopSlot> ().Set (TD);
				inGift++;
				break;
			}
		}
	}

	public IEnumerator CrtGoldenTop() {
		Vector3 v3Now = new Vector3 (0f, 1f, 0f);
		Vector3 v3Target = new Vector3 (Random.Range (-300f, 300f), Random.Range (-250f, 150f), 0f);
		// A spawn effect tweens from near the origin to a random field point over 0.2 s before the
		// golden top appears there.
		GameObject goAuto = Instantiate (pfAuto, DS_Cursor.instance.tfField);
		goAuto.transform.position = v3Now;
		TweenPosition.Begin (goAuto, 0.2f, v3Target);
		yield return new WaitForSeconds (0.19f);
		// Destroy takes effect at the end of the frame, so goAuto.transform can still serve as the
		// spawn position on the next line.
		Destroy (goAuto);

		GameObject goTop = Instantiate (pfGolden, goAuto.transform);
		goTop.transform.SetParent (tfField);

		StartCoroutine (CrtGoldenTimer ());
	}

	IEnumerator CrtGoldenTimer(){
		float time = 0f;
		while (time < 20f) {
			time += Time.deltaTime;
			// Fill runs from 1 to 0 over 20 seconds; for example, at 5 s it is 1 - 0.05 * 5 =
			// 0.75.
			uiTimer.fillAmount = 1- ((1f/20f)*time);
			yield return null;
		}
	}

	public void Initialize(){

		inLv = PlayerPrefs.GetInt ("s2lv", 1);
		// Calc_Exp needs inLv, so the level must be loaded first.
		Calc_Exp ();
		inExpNow = PlayerPrefs.GetInt ("s2xp", 0);
		inInven = PlayerPrefs.GetInt ("s2iv", 2);
		inFieldMax = PlayerPrefs.GetInt ("s2fd", 3);
		inGet = PlayerPrefs.GetInt ("s2gt", 1);
		inNewTop = PlayerPrefs.GetInt ("s2nt", 1);
		inGoldenTop = PlayerPrefs.GetInt ("s2gdt", 0);
		inOpenTop = PlayerPrefs.GetInt ("s2ot", 0);
		inGold = long.Parse(PlayerPrefs.GetString ("s2gold", "4000"));

		// 슬롯 초기화
		if (!PlayerPrefs.HasKey ("S2inv0")) {
			for (int i = 1; i < 15; i++) {
				PlayerPrefs.SetInt ("S2inv" + i, 0);
				PlayerPrefs.SetInt ("S2inv" + i + "lock", 0);
			}
			PlayerPrefs.SetInt ("S2inv0", 1);
			PlayerPrefs.SetInt ("S2inv0lock", 0);
		}
		PlayerPrefs.Save ();

		// With no purchases yet, this can return 0, which the label below shows as "GET TOP!".
		inPrice = Set_Price (inGet);

		TweenFill.Begin (goExp, 0f, (float)inExpNow / (float)inExpMax);
		lbLv.text = inLv.ToString ();
		lbGold.text = Gold (inGold);

		float textLength = lbGold.text.Length;
		// Shifts the gold icon left by 18 per character; "4,000" has 5 characters, giving x =
		// -120.
		tfGold.localPosition = new Vector2(-18f * textLength - 30f, 0f);

		if (inPrice == 0) {
			lbPrice.text = "GET TOP!";
		} else {
			lbPrice.text = Gold (inPrice);
		}
		lbDia.text = Cs_Main.instance.inDia.ToString("n0");
		lbField.text = inFieldNow + "/" + inFieldMax;
		lbExp.text = inExpNow + " / " + inExpMax;
		goExp.GetComponent<UISprite>().fillAmount = (float)inExpNow / (float)inExpMax;
		uiGetTop.spriteName = "s2top_" + inGet;
		uiGetTop_BG.spriteName = "s2top_" + inGet;
	}

	public void Btn_Move_Drop_Stage(){
		// Checks the first stage's popup flag, since this button is pressed while that stage is
		// active.
		if (!Cs_Main.instance.blPopup) {
			Initialize ();
			Cs_Inventory.instance.LoadSlotData (inInven, 1);
			Cs_Inventory.instance.LoadTopData (1);
			goPnInventory.GetComponent<UIGrid> ().Reposition ();
			// Gift slots are shown wrapped and locked again when this stage's inventory is
			// reloaded.
			for (int i = 0; i < inInven; i++) {
				if (Cs_Inventory.instance.lstInven_Stage2 [i].GetComponent<DS_TopSlot> ().blGift) {
					Cs_Inventory.instance.lstInven_Stage2 [i].GetComponent<DS_TopSlot> ().blWrapping = true;
					Cs_Inventory.instance.lstInven_Stage2 [i].GetComponent<DS_TopSlot> ().uiLock.enabled = true;
				}
			}
			StartCoroutine (LoadingScene (goDragStage, goDropStage, goDragCursor, goDropCursor));
		}
	}

	public void Btn_Move_Drag_Stage(){
		if (!blPopup) {
			StartCoroutine (LoadingScene (goDropStage, goDragStage, goDropCursor, goDragCursor));
			Cs_Main.instance.Initialize ();
			Cs_Main.instance.Start_Setting ();

			// Same re-wrapping for the first stage's inventory, which uses Cs_TopSlot.
			for (int i = 0; i < Cs_Main.instance.inInven; i++) {
				if (Cs_Inventory.instance.lstInven [i].GetComponent<Cs_TopSlot> ().blGift) {
					Cs_Inventory.instance.lstInven [i].GetComponent<Cs_TopSlot> ().blWrapping = true;
					Cs_Inventory.instance.lstInven [i].GetComponent<Cs_TopSlot> ().uiLock.enabled = true;
				}
			}
		}
	}

	public IEnumerator LoadingScene(GameObject goStage1, GameObject goStage2, GameObject goCursor1, GameObject goCursor2){
		// Chooses the image of the destination, since blInDropStage still describes the current
		// stage here.
		if (!blInDropStage) {
			uiLoadingPage.spriteName = "Img_Drop_Stage";
		} else {
			uiLoadingPage.spriteName = "Img_Drag_Stage";
		}

		// The camera moves to x = 1200 to show the loading page for two seconds while the leaving
		// stage goes to x = 2600 and the arriving stage to the origin.
		MainCamera.transform.localPosition = new Vector3 (1200f, 0f, -10f);
		goStage1.transform.localPosition = new Vector2 (2600f, 0f);
		goStage2.transform.localPosition = new Vector2 (0f, 0f);
		goCursor1.SetActive (false);
		yield return new WaitForSeconds (2f);
		MainCamera.transform.localPosition = new Vector3 (0f, 0f, -10f);
		// The flag flips only after the wait, so Update and CrtEvent see the old stage during
		// loading.
		blInDropStage = !blInDropStage;
		goCursor2.SetActive (true);

		if (!blOnce) {
			if (comeback_Point != 0) {
				Comeback ();
			}
			StartCoroutine (CrtEvent ());
			blOnce = true;
		}
		if (blInDropStage && PlayerPrefs.GetInt ("s2tuto",0)== 0) {
			goTuto.SetActive (true);
		}
	}
	public void Comeback(){
		inGift = 0;
		uiComebackGift.spriteName = "top_-1";
		// Calls Gift once per pending gift; slots that are full simply absorb fewer, which inGift
		// then reports.
		for (int i = 0; i < gift; i++) {
			Gift ();
		}
		goPnComeback.SetActive(true);
		lbComebackGold.text = Gold (comeback_Point);
		lbComebackGift.text = inGift.ToString ();
		blPopup = true;
		Firebase.Analytics.FirebaseAnalytics.LogEvent("act_comeback_stage2");
	}

	void Update() {
		// Only on Android, only in the drop stage, and at most once per second, because GetKey
		// stays true while the key is held.
		if (blInDropStage && Application.platform == RuntimePlatform.Android && Input.GetKey (KeyCode.Escape) && Time.time - currentTime >= 1f) {
			// With a popup open, Escape closes every panel; otherwise it opens the quit panel.
			if (blPopup) {
				goPnLvUp.SetActive (false);
				goPnlist.Clear ();
				goPnNew.SetActive (false);
				goPnChance.SetActive (false);
				goPnGift.SetActive (false);
				DS_Auto.instance.BtnPanel_Auto_Close ();
				DS_Shop.instance.PnShop_Close ();
				Cs_Menu.instance.Btn_Panel_Menu_Close ();
				goPnSell.SetActive (false);
				goPnQuit.SetActive (false);
				goPnComeback.SetActive (false);
				goPnAchievement.SetActive (false);
				blPopup = false;
			} else {
				goPnQuit.SetActive (true);
				blPopup = true;
			}
			currentTime = Time.time;
		}
	}

	public void GoldGain(long gain, int type = 0){ //0 = 판매 보상 / 1 = 오프라인 보상
		switch (type){
		case 0:
			inGold += gain;
			lbGold.GetComponent<TweenScale> ().ResetToBeginning ();
			lbGold.GetComponent<TweenScale> ().PlayForward ();
			break;
		case 1:
			inGold += gain;
			break;
		}

		// Gold is capped at 10^18 before it is shown and saved.
		if (inGold >= 1000000000000000000) {
			inGold = 1000000000000000000;
		}
		lbGold.text = Gold (inGold);
		Cs_Shop.instance.lbShopGold.text = Gold (inGold);

		float textLength = lbGold.text.Length;
		tfGold.localPosition = new Vector2(-18f * textLength - 30f, 0f);
		PlayerPrefs.SetString ("s2gold", inGold.ToString ());
		PlayerPrefs.Save ();
	}

	public string Gold(long gold){
		// Thresholds are strict, so exactly 1,000,000 still takes the comma branch and shows
		// "1,000,000", while 2,500,000 gives "2.5 M".
		if (gold > 1000000000000000) {
			return string.Format ("{0:#.##} aa", gold / 1000000000000000f);
		} else if (gold > 1000000000000) {
			return string.Format ("{0:#.##} T", gold / 1000000000000f);
		} else if (gold > 1000000000) {
			return string.Format ("{0:#.##} B", gold / 1000000000f);
		} else if (gold > 1000000) {
			return string.Format ("{0:#.##} M", gold / 1000000f);
		} else if (gold > 0) {
			return string.Format ("{0:#,###}", gold);
		} else {
			return "0";
		}
	}

	public void New(int lv){ // 새로운 탑 획득 시 실행 (새로운 탑 레벨: 6~30)
		// The shop button five below the previous newest top switches from ad purchase to gold
		// purchase.
		if (inNewTop >= 6 && DS_Shop.instance.Btn_Buy_Top [inNewTop - 5].BtnType == DS_ShopBtn.btn_type.purch_ad) {
			DS_ShopBtn Btn = DS_Shop.instance.Btn_Buy_Top [inNewTop - 5];
			Btn.BtnType = DS_ShopBtn.btn_type.purch_gold;
			DS_Shop.instance.goFree.SetActive (false);
			Btn.GetComponent<DS_ShopBtn> ().BtnSetting(0);
			StartCoroutine (DS_Shop.instance.BtnEvent ());
		}
		inNewTop = lv;
		DS_Achievement.instance.complete_check();
		// Reaching top 6 for the first time also starts the shop button animation.
		if (inNewTop == 6) {
			StartCoroutine (DS_Shop.instance.BtnEvent ());
		}
		PlayerPrefs.SetInt ("s2nt", lv);
		PlayerPrefs.Save ();
		Cs_Main.instance.uiNewTop.enabled = false;
		Cs_Main.instance.uiNewTop_S2.enabled = true;
		Cs_Main.instance.uiNewTop_S2.spriteName = "s2top_" + lv;
		lbNewLv.text = "LV. " + lv;
		TopData TD = new TopData (-1, "s2top_-1", 1, 0);
		// The reward gift goes into the cursor's slot 0 and overwrites whatever it held.
		DS_Cursor.goSlot0.GetComponent<DS_TopSlot>().Set (TD);
		goPnlist.Add (goPnNew);
		if (goPnNew == goPnlist [0]) {
			goPnNew.SetActive (true);
		}
		blPopup = true;

		// Raising inNewTop can allow Change_InGet to move to the next purchasable top.
		inPrice = Change_InGet (inPrice, inGet);
		lbPrice.text = Gold (inPrice);
	}

	public void Exp(int getXp, int type = 0){ // 0 획득 = 탑 과금 버튼, 1 획득 = 발전판
		// Type 0 doubles the gain, so 10 xp from a top purchase adds 20.
		if(type == 0){inExpNow += getXp * 2;}
		else{inExpNow += getXp;}

		// At most one level is gained per call; any surplus carries over as inExpNow.
		if (inExpNow >= inExpMax && inLv < 100) {
			Cs_Audio.instance.AudioPopup ();
			uiLvupLimit.gameObject.SetActive (false);
			uiLvupShop.gameObject.SetActive (false);
			uiLvupSlot.gameObject.SetActive (false);
			inExpNow -= inExpMax;
			inLv++;
			DS_Achievement.instance.complete_check();
			Calc_Exp ();
			// After the increment, reaching level 2 reads index 0, so the table is indexed by new
			// level minus 2.
			lbLvupGold.text = Gold (Cs_DB.instance.lvUpGold [inLv-2]);
			GoldGain (Cs_DB.instance.lvUpGold [inLv-2]);
			//최대 들어갈수 있는 탑 갯수 증가
			if (inLv == 5 && inFieldMax < 8) {
				inFieldMax++;
				uiLvupLimit.gameObject.SetActive (true);
				lbField.text = inFieldNow + "/" + inFieldMax;
				PlayerPrefs.SetInt ("s2fd", inFieldMax);
			}

			if (inLv % 15 == 0 && inFieldMax < 8) {
				inFieldMax++;
				uiLvupLimit.gameObject.SetActive (true);
				lbField.text = inFieldNow + "/" + inFieldMax;
				PlayerPrefs.SetInt ("s2fd", inFieldMax);
			}


			//인벤토리 갯수 증가
			if (inInven < 15) {
				// Level 2 adds three slots, each other even level up to 20 adds one, levels 30, 40
				// and 50 add one, and then levels 65, 80 and 95 add one.
				if (inLv < 21) {
					//21단계까지 2레벨 마다
					if (inLv % 2 == 0) {
						if (inLv == 2) {
							AddInven (2);
						}
						AddInven (1);
					}
				} else if (inLv < 51) {
					//51단계까지 10레벨 마다
					if ((inLv - 20) % 10 == 0) {
						AddInven (1);
					}
				} else {
					// 15 레벨 마다
					if ((inLv - 50) % 15 == 0) {
						AddInven (1);
					}
				}
			}
			lbLv.text = inLv.ToString ();
			PlayerPrefs.SetInt ("s2lv", inLv);
			goPnlist.Add (goPnLvUp);
			if (goPnLvUp == goPnlist [0]) {
				goPnLvUp.SetActive (true);
			}
			blPopup = true;
			goPnLvUpGrid.GetComponent<UIGrid> ().Reposition ();
			goPnInventory.GetComponent<UIGrid> ().Reposition ();

			///-----------level up event code----------
			Firebase.Analytics.FirebaseAnalytics.LogEvent("pop_levelup_stage2");
			///-----------------------------------


		}
		lbExp.text = inExpNow + " / " + inExpMax;
		// At level 100 experience is pinned at zero and no further level-up happens.
		if (inLv >= 100) {
			inExpNow = 0;
			lbExp.text = "0 / 0";
		}
		TweenFill.Begin (goExp, 0.1f, (float)inExpNow / (float)inExpMax);

		PlayerPrefs.SetInt ("s2xp", inExpNow);
		PlayerPrefs.Save ();
	}

	void AddInven(int count){
		// Each new slot number is passed to the inventory for unlocking before the count is saved.
		for (int i = 0; i < count; i++) {
			inInven++;
			Cs_Inventory.instance.UnlockSlot (inInven, 1);
		}
		uiLvupSlot.gameObject.SetActive (true);
		PlayerPrefs.SetInt ("s2iv", inInven);
	}

	/// <summary>
	/// Levels 1-20 need lv², e.g. 10 gives 100; level 30 needs 30 * 37 = 1110; level 50 needs 50 *
	/// 59 = 2950; from level 81 on, lv * (lv + 13), e.g. 100 gives 11300.
	/// </summary>
	void Calc_Exp() {
		if (inLv < 21) {
			inExpMax = inLv * inLv;
		} else if (inLv < 41) {
			inExpMax = inLv * (inLv + 7);
		} else if (inLv < 61) {
			inExpMax = inLv * (inLv + 9);
		} else if (inLv < 81) {
			inExpMax = inLv * (inLv + 11);
		} else {
			inExpMax = inLv * (inLv + 13);
		}
	}

	public void BtnQuit () {
		Application.Quit ();
	}

	public void BtnBuyTop() {
		// Warnings only inform the player; the purchase check below is separate and also requires
		// that no popup is open.
		if (!check_Inven ()) {
			if (Cs_Warning.instance.blWarning == false) {
				Cs_Warning.instance.StartCoroutine(Cs_Warning.instance.Warning(0));
			}
		} else if (inGold < inPrice) {
			if (Cs_Warning.instance.blWarning == false) {
				Cs_Warning.instance.StartCoroutine(Cs_Warning.instance.Warning(5));
			}
		}
		if (inPrice <= inGold && !blPopup) {
			for (int i = 0; i < inInven; i++) {
				if (PlayerPrefs.GetInt ("S2inv" + i) == 0) {
					TopData TD = new TopData (inGet, "s2top_" + inGet, 0, 0);
					GameObject go = GameObject.Find ("S2inv" + i);
					go.GetComponent<DS_TopSlot> ().Set (TD);
					// Gold is subtracted directly, then GoldGain(0) refreshes the labels, applies
					// the cap and saves.
					inGold -= inPrice;
					GoldGain (0);
					// The first call raises the saved buy count and price; the second may advance
					// to the next top.
					inPrice = Increase_buyCount (inGet);
					inPrice = Change_InGet(inPrice, inGet);
					lbPrice.text = Gold (inPrice);
					Cs_Audio.instance.AudioBuy();
					DS_Achievement.instance.complete_check();
					Firebase.Analytics.FirebaseAnalytics.LogEvent("btn_main_buy_stage2");
					break;
				}
			}
		}
	}

	bool check_Inven(){
		for (int i = 0; i < instance.inInven; i++) {
			if (PlayerPrefs.GetInt ("S2inv" + i) == 0) {
				return true;
			}
		}
		return false;
	}

	public long Set_Price(int index) {
		long price = 0;
		buyCount = PlayerPrefs.GetInt ("s2buyCount" + index, 0);

		if (buyCount == 0 && index == 1) {
			// The very first top is free until inBuy becomes nonzero.
			if (inBuy == 0) {
				price = 0;
			} else {
				double price1 = Cs_DB.instance.s2costGoldArr [index - 1];
				for (int i = 0; i < buyCount; i++) {
					// Each earlier purchase raises the price by 10%; a base of 100 bought twice
					// costs 121.
					price1 *= 1.1;
				}
				price = (long)price1;
			}
		} else {
			double price1 = Cs_DB.instance.s2costGoldArr [index - 1];
			for (int i = 0; i < buyCount; i++) {
				price1 *= 1.1;
			}
			price = (long)price1;
		}

		if (price > 1000000000000000000) {
			price = 1000000000000000000;
		}
		return price;
	}

	public long Increase_buyCount(int index) {
		long price;
		buyCount = PlayerPrefs.GetInt ("s2buyCount" + index, 0);
		// Counting the current purchase, a base of 100 at a new count of 3 gives 100 * 1.331 =
		// 133.
		buyCount++;
		double price1 = Cs_DB.instance.s2costGoldArr [index - 1];
		for (int i = 0; i < buyCount; i++) {
			price1 *= 1.1;
		}
		price = (long)price1;


		// The price is also updated on the label when it belongs to the top currently on sale.
		if (index == inGet) {
			inPrice = price;
			lbPrice.text = Gold (inPrice);
		}
		PlayerPrefs.SetInt ("s2buyCount" + index, buyCount);
		PlayerPrefs.Save ();

		if (price > 1000000000000000000) {
			price = 1000000000000000000;
		}

		return price;
	}

	/// <summary>
	/// Advances the purchasable top by one when the price passes 60% of s2costGoldArr[index], but
	/// only below top 25 and only for indexes up to inNewTop - 5. The new top's price then comes
	/// from its own saved buy count.
	/// </summary>
	public long Change_InGet(long price, int index) {
		// For example, if the next top's base cost is 1000, the switch happens once this price
		// exceeds 600.
		if (inGet < 25 && index <= inNewTop - 5 && price > Cs_DB.instance.s2costGoldArr [index] * 0.6) {
			inGet++;
			price = Set_Price (inGet);
			uiGetTop.spriteName = "s2top_" + inGet;
			uiGetTop_BG.spriteName = "s2top_" + inGet;
			PlayerPrefs.SetInt ("s2gt", inGet);
		}
		return price;
	}

	public int Total_buyCount() {
		int TotalCount = 0;
		// Sums saved buy counts for keys 0 to 29.
		for (int i = 0; i < 30; i++) {
			TotalCount +=  PlayerPrefs.GetInt ("s2buyCount" + i, 0);
		}
		return TotalCount;
	}


	public void FieldDrop(GameObject goSlot, Vector3 v3Speed, TopData tdHand, Transform tfPosition){
		goSlot.GetComponent<DS_TopSlot>().Field ();
		// The top is spawned at the drop point, then reparented to the field; its name links it
		// back to its slot.
		GameObject go = Instantiate (pfTop, tfPosition);
		go.name = "go_" + goSlot.name;
		go.GetComponent<DS_Top> ().Set (goSlot.name, tdHand);
		go.transform.SetParent (tfField);
		// Auto mode throws with five times the force.
		go.GetComponent<Rigidbody2D> ().AddForce (v3Speed * (DS_Auto.instance.blAuto ? 5 : 1));
	}
}
