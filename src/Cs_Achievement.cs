/*
 * Runs an achievement panel with five tracks. Each track has a claim target saved in PlayerPrefs
 * that rises by a fixed step on every claim and pays one diamond. BtnAchievement opens the panel
 * and draws each track's count, target and bar from PlayerPrefs and Cs_Main, and the BtnAchiv
 * handlers pay out, raise one target and redraw only that track. Achiv0 to Achiv4 take counts from
 * callers and report tiered platform achievements, and Btn_LeaderboardUI posts the total built by
 * Score. complete_check lights a new mark whenever a track can be claimed; it runs at Start and
 * when the panel closes.
 */
using Firebase.Analytics;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.SocialPlatforms.GameCenter;

public class Cs_Achievement : MonoBehaviour {

    /// <summary>
    /// Set in Start, so it is null for any caller that runs before this component's Start.
    /// </summary>
    public static Cs_Achievement instance;

    /// <summary>
    /// The digit in each name below ties a button, level label, count label, bar and bell to one
    /// track, 0 to 4 in the order BtnAchiv0 to BtnAchiv4 use them.
    /// </summary>
    public GameObject goPnAchievement;
    public GameObject goBtnAchiv0, goBtnAchiv1, goBtnAchiv2, goBtnAchiv3, goBtnAchiv4;
    public UILabel lbAchiv0Lv, lbAchiv1Lv, lbAchiv2Lv, lbAchiv3Lv, lbAchiv4Lv;
    public UILabel lbAchiv0, lbAchiv1, lbAchiv2, lbAchiv3, lbAchiv4;
    public UISprite uiAchiv0, uiAchiv1, uiAchiv2, uiAchiv3, uiAchiv4;
    public UISprite uiAchiv_Bell0,uiAchiv_Bell1,uiAchiv_Bell2,uiAchiv_Bell3,uiAchiv_Bell4;
    public GameObject uinewMark;
    public UILabel Achv_lbDia;

    /// <summary>
    /// One flag per tier in Achiv0 to Achiv4, so each report and banner hide happens once per run.
    /// They are not saved, so after a restart the first call reports every tier already reached
    /// again.
    /// </summary>
    bool blA0_0, blA0_1, blA0_2, blA0_3;
    bool blA1_0, blA1_1, blA1_2, blA1_3;
    bool blA2_0, blA2_1, blA2_2, blA2_3;
    bool blA3_0, blA3_1, blA3_2, blA3_3;
    bool blA4_0, blA4_1, blA4_2, blA4_3;

    private static System.Action<bool> se;

    /// <summary>
    /// complete_check reads Cs_Main.instance, so Cs_Main must have set its instance before this
    /// Start runs.
    /// </summary>
    private void Start() {
        instance = this;
        complete_check();
    }

    public void BtnAchievement() {
        // blPopup is shared with other popups. Opening is skipped while another popup holds it,
        // and Achv_Close clears it again.
        if (!Cs_Main.instance.blPopup) {
			goPnAchievement.SetActive (true);
			Cs_Main.instance.blPopup = true;
			Achv_lbDia.text = Cs_Main.instance.inDia.ToString ("n0");

			float buyProgress;
			// The purchase count is saved "by" plus Total_buyCount. A zero total gives 0.001
			// rather than 0. Otherwise progress counts from the previous target, aby - 20, so at
			// the default aby of 20 the progress is the whole count.
			if (PlayerPrefs.GetInt ("by", 0) + Cs_Main.instance.Total_buyCount () == 0) {
				buyProgress = 0.001f;
			} else {
				buyProgress = PlayerPrefs.GetInt ("by", 0) + Cs_Main.instance.Total_buyCount () - (PlayerPrefs.GetInt ("aby", 20) - 20);
			}

			float openProgress;
			// Same scheme for "ot" against "aot", in steps of 20.
			if (PlayerPrefs.GetInt ("ot", 0) == 0) {
				openProgress = 0.001f;
			} else {
				openProgress = PlayerPrefs.GetInt ("ot", 0) - (PlayerPrefs.GetInt ("aot", 20) - 20);
			}

			float goldenProgress;
			// Same scheme for "gdt" against "agdt", but in steps of 10.
			if (PlayerPrefs.GetInt ("gdt", 0) == 0) {
				goldenProgress = 0.001f;
			} else {
				goldenProgress = PlayerPrefs.GetInt ("gdt", 0) - (PlayerPrefs.GetInt ("agdt", 10) - 10);
			}

			// Every button starts disabled with an inactive bell; only tracks whose bar reaches 1
			// further down are turned back on.
			goBtnAchiv0.GetComponent<UIButton> ().isEnabled = false;
			goBtnAchiv1.GetComponent<UIButton> ().isEnabled = false;
			goBtnAchiv2.GetComponent<UIButton> ().isEnabled = false;
			goBtnAchiv3.GetComponent<UIButton> ().isEnabled = false;
			goBtnAchiv4.GetComponent<UIButton> ().isEnabled = false;

			uiAchiv_Bell0.spriteName = "inactive_bell";
			uiAchiv_Bell1.spriteName = "inactive_bell";
			uiAchiv_Bell2.spriteName = "inactive_bell";
			uiAchiv_Bell3.spriteName = "inactive_bell";
			uiAchiv_Bell4.spriteName = "inactive_bell";

			//limits
			lbAchiv0Lv.text = (PlayerPrefs.GetInt ("alv", 1) - 1).ToString ();
			// The level labels show the number of claims made. The first two targets start at 1
			// and rise by 1, and the others start at their step and rise by it, so an aby of 60
			// shows 2.
			lbAchiv1Lv.text = (PlayerPrefs.GetInt ("ant", 1) - 1).ToString ();
			lbAchiv2Lv.text = (PlayerPrefs.GetInt ("aby", 20) / 20 - 1).ToString ();
			lbAchiv3Lv.text = (PlayerPrefs.GetInt ("aot", 20) / 20 - 1).ToString ();
			lbAchiv4Lv.text = (PlayerPrefs.GetInt ("agdt", 10) / 10 - 1).ToString ();

			//descripts
			lbAchiv0.text = PlayerPrefs.GetInt ("lv", 1) + " / " + PlayerPrefs.GetInt ("alv", 1);
			lbAchiv1.text = PlayerPrefs.GetInt ("nt", 1) + " / " + PlayerPrefs.GetInt ("ant", 1);
			lbAchiv2.text = (PlayerPrefs.GetInt ("by", 0) + Cs_Main.instance.Total_buyCount ()) + " / " + PlayerPrefs.GetInt ("aby", 20);
			lbAchiv3.text = PlayerPrefs.GetInt ("ot", 0) + " / " + PlayerPrefs.GetInt ("aot", 20);
			lbAchiv4.text = PlayerPrefs.GetInt ("gdt", 0) + " / " + PlayerPrefs.GetInt ("agdt", 10);

			//fillAmount
			uiAchiv0.fillAmount = (PlayerPrefs.GetInt ("lv", 1) + 1) - PlayerPrefs.GetInt ("alv", 1);
			// These two values are level or top plus one minus the target, not a fraction. At
			// level 3 with target 1 the value is 3, so the bar stays full and the claim stays open
			// on every step until the target passes the level.
			uiAchiv1.fillAmount = (PlayerPrefs.GetInt ("nt", 1) + 1) - PlayerPrefs.GetInt ("ant", 1);
			// The divisor always reduces to 20, so the bar is progress within the current
			// 20-purchase step: with "aby" at 40 and 45 purchases, buyProgress is 45 - 20 = 25 and the fill
			// is 25 / 20, which enables the claim.
			uiAchiv2.fillAmount = buyProgress / (PlayerPrefs.GetInt ("aby", 20) - (PlayerPrefs.GetInt ("aby", 20) - 20));
			uiAchiv3.fillAmount = openProgress / (PlayerPrefs.GetInt ("aot", 20) - (PlayerPrefs.GetInt ("aot", 20) - 20));
			uiAchiv4.fillAmount = goldenProgress / (PlayerPrefs.GetInt ("agdt", 10) - (PlayerPrefs.GetInt ("agdt", 10) - 10));

			//활성화
			if (uiAchiv0.fillAmount >= 1) {
				goBtnAchiv0.GetComponent<UIButton> ().isEnabled = true;
				uiAchiv_Bell0.spriteName = "dia_64";
			}
			if (uiAchiv1.fillAmount >= 1) {
				goBtnAchiv1.GetComponent<UIButton> ().isEnabled = true;
				uiAchiv_Bell1.spriteName = "dia_64";
			}
			if (uiAchiv2.fillAmount >= 1) {
				goBtnAchiv2.GetComponent<UIButton> ().isEnabled = true;
				uiAchiv_Bell2.spriteName = "dia_64";
			}
			if (uiAchiv3.fillAmount >= 1) {
				goBtnAchiv3.GetComponent<UIButton> ().isEnabled = true;
				uiAchiv_Bell3.spriteName = "dia_64";
			}
			if (uiAchiv4.fillAmount >= 1) {
				goBtnAchiv4.GetComponent<UIButton> ().isEnabled = true;
				uiAchiv_Bell4.spriteName = "dia_64";
			}

            FirebaseAnalytics.LogEvent("btn_main_achievement");
        }
	}
	/// <summary>
	/// Takes the panel object from the caller, frees the shared popup flag, and rechecks the new
	/// mark against any targets raised by claims.
	/// </summary>
	public void Achv_Close(GameObject go){
		go.SetActive (false);
		Cs_Main.instance.blPopup = false;
        instance.complete_check();
    }

	//버튼
	public void BtnAchiv0(){
		// Pays one diamond, saves it under "di" and raises "alv" by one before redrawing. The
		// button stays on while lv + 1 - alv is still at least 1: at lv 3, claims are allowed at
		// alv 1, 2 and 3, and after the third, alv is 4 and the fill is 0.
		Cs_Main.instance.inDia++;
		Achv_lbDia.text = Cs_Main.instance.inDia.ToString ("n0");
		PlayerPrefs.SetInt ("di", Cs_Main.instance.inDia);
		PlayerPrefs.SetInt ("alv", PlayerPrefs.GetInt ("alv", 1) + 1);
		PlayerPrefs.Save ();

		goBtnAchiv0.GetComponent<UIButton> ().isEnabled = false;
		uiAchiv_Bell0.spriteName = "inactive_bell";
		Cs_Main.instance.lbDia.text = Cs_Main.instance.inDia.ToString ("n0");
		lbAchiv0Lv.text = (PlayerPrefs.GetInt ("alv", 1)-1).ToString ();
		lbAchiv0.text = PlayerPrefs.GetInt ("lv", 1) + " / " + PlayerPrefs.GetInt ("alv");
		uiAchiv0.fillAmount = (PlayerPrefs.GetInt ("lv", 1) + 1) - PlayerPrefs.GetInt ("alv");
		if (uiAchiv0.fillAmount >= 1) {
			goBtnAchiv0.GetComponent<UIButton> ().isEnabled = true;
			uiAchiv_Bell0.spriteName = "dia_64";
		}

        FirebaseAnalytics.LogEvent("btn_achievement_level");
    }
	public void BtnAchiv1(){
		// Same payout and redraw as BtnAchiv0, for "nt" against "ant".
		Cs_Main.instance.inDia++;
		Achv_lbDia.text = Cs_Main.instance.inDia.ToString ("n0");
		PlayerPrefs.SetInt ("di", Cs_Main.instance.inDia);
		PlayerPrefs.SetInt ("ant", PlayerPrefs.GetInt ("ant", 1) + 1);
		PlayerPrefs.Save ();

		goBtnAchiv1.GetComponent<UIButton> ().isEnabled = false;
		uiAchiv_Bell1.spriteName = "inactive_bell";
		Cs_Main.instance.lbDia.text = Cs_Main.instance.inDia.ToString ("n0");
		lbAchiv1Lv.text = (PlayerPrefs.GetInt ("ant", 1)-1).ToString ();
		lbAchiv1.text = PlayerPrefs.GetInt ("nt", 1) + " / " + PlayerPrefs.GetInt ("ant", 1);
		uiAchiv1.fillAmount = (PlayerPrefs.GetInt ("nt", 1) + 1) - PlayerPrefs.GetInt ("ant", 1);
		if (uiAchiv1.fillAmount >= 1) {
			goBtnAchiv1.GetComponent<UIButton> ().isEnabled = true;
			uiAchiv_Bell1.spriteName = "dia_64";
		}

        FirebaseAnalytics.LogEvent("btn_achievement_discover");
    }
	public void BtnAchiv2(){
		Cs_Main.instance.inDia++;
		Achv_lbDia.text = Cs_Main.instance.inDia.ToString ("n0");
		PlayerPrefs.SetInt ("di", Cs_Main.instance.inDia);
		// The target rises by 20, so the bar restarts from the new lower bound. With 45 purchases,
		// a claim at aby 20 gives aby 40 and (45 - 20) / 20 = 1.25, which allows a second claim;
		// at aby 60 the fill is 5 / 20 = 0.25.
		PlayerPrefs.SetInt ("aby", PlayerPrefs.GetInt ("aby", 20) + 20);
		PlayerPrefs.Save ();

		goBtnAchiv2.GetComponent<UIButton> ().isEnabled = false;
		uiAchiv_Bell2.spriteName = "inactive_bell";
		Cs_Main.instance.lbDia.text = Cs_Main.instance.inDia.ToString ("n0");
		lbAchiv2Lv.text = (PlayerPrefs.GetInt ("aby", 20) / 20 - 1).ToString ();
		lbAchiv2.text = (PlayerPrefs.GetInt ("by", 0) + Cs_Main.instance.Total_buyCount ()) + " / " + PlayerPrefs.GetInt ("aby", 20);
		// The float cast keeps the bar partial; integer division would show only empty or full.
		// Unlike the panel's opening, a zero count here gives 0, not 0.001.
		uiAchiv2.fillAmount = (float)(PlayerPrefs.GetInt ("by", 0) + Cs_Main.instance.Total_buyCount () - (PlayerPrefs.GetInt ("aby", 20) - 20)) / (PlayerPrefs.GetInt ("aby", 20) - (PlayerPrefs.GetInt ("aby", 20) - 20));
		if (uiAchiv2.fillAmount >= 1) {
			goBtnAchiv2.GetComponent<UIButton> ().isEnabled = true;
			uiAchiv_Bell2.spriteName = "dia_64";
		}

        FirebaseAnalytics.LogEvent("btn_achievement_purchase");
    }
	public void BtnAchiv3(){
		Cs_Main.instance.inDia++;
		Achv_lbDia.text = Cs_Main.instance.inDia.ToString ("n0");
		PlayerPrefs.SetInt ("di", Cs_Main.instance.inDia);
		// Same as BtnAchiv2, for "ot" against "aot" in steps of 20.
		PlayerPrefs.SetInt ("aot", PlayerPrefs.GetInt ("aot", 20) + 20);
		PlayerPrefs.Save ();

		goBtnAchiv3.GetComponent<UIButton> ().isEnabled = false;
		uiAchiv_Bell3.spriteName = "inactive_bell";
		Cs_Main.instance.lbDia.text = Cs_Main.instance.inDia.ToString ("n0");
		lbAchiv3Lv.text = (PlayerPrefs.GetInt ("aot", 20) / 20 - 1).ToString ();
		lbAchiv3.text = PlayerPrefs.GetInt ("ot", 0) + " / " + PlayerPrefs.GetInt ("aot", 20);
		uiAchiv3.fillAmount = (float)(PlayerPrefs.GetInt ("ot", 0) - (PlayerPrefs.GetInt ("aot", 20) - 20)) / (PlayerPrefs.GetInt ("aot", 20) - (PlayerPrefs.GetInt ("aot", 20) - 20));
		if (uiAchiv3.fillAmount >= 1) {
			goBtnAchiv3.GetComponent<UIButton> ().isEnabled = true;
			uiAchiv_Bell3.spriteName = "dia_64";
		}

        FirebaseAnalytics.LogEvent("btn_achievement_gift");
    }
	public void BtnAchiv4(){
		Cs_Main.instance.inDia++;
		Achv_lbDia.text = Cs_Main.instance.inDia.ToString ("n0");
		PlayerPrefs.SetInt ("di", Cs_Main.instance.inDia);
		// Steps of 10. With gdt at 25, a claim at agdt 10 gives (25 - 10) / 10 = 1.5, which allows
		// another claim; at agdt 30 the fill is 0.5.
		PlayerPrefs.SetInt ("agdt", PlayerPrefs.GetInt ("agdt", 10) + 10);
		PlayerPrefs.Save ();

		goBtnAchiv4.GetComponent<UIButton> ().isEnabled = false;
		uiAchiv_Bell4.spriteName = "inactive_bell";
		Cs_Main.instance.lbDia.text = Cs_Main.instance.inDia.ToString ("n0");
		lbAchiv4Lv.text = (PlayerPrefs.GetInt ("agdt", 10) / 10 - 1).ToString ();
		lbAchiv4.text = PlayerPrefs.GetInt ("gdt", 0) + " / " + PlayerPrefs.GetInt ("agdt", 10);
		uiAchiv4.fillAmount = (float)(PlayerPrefs.GetInt ("gdt", 0) - (PlayerPrefs.GetInt ("agdt", 10) - 10)) / (PlayerPrefs.GetInt ("agdt", 10) - (PlayerPrefs.GetInt ("agdt", 10) - 10));
		if (uiAchiv4.fillAmount >= 1) {
			goBtnAchiv4.GetComponent<UIButton> ().isEnabled = true;
			uiAchiv_Bell4.spriteName = "dia_64";
		}

        FirebaseAnalytics.LogEvent("btn_achievement_golden");
    }
    //각 업적별 달성확인 문.
    public void Achiv0(int inLv){
		//최고레벨 달성
		if (inLv >= 5) {
			// The tiers are nested, so a call with 120 reports 5, 10, 50 and 100 in that order,
			// each only if its flag is unset, and a value under 5 does nothing. Every report
			// passes the static callback se.
			if (!blA0_0) {
				Social.ReportProgress ("ACHIEVEMENT_ID_LEVEL_5", 100.0f, se);
				Cs_Ad.instance.HideBanner();
				blA0_0 = true;
			}
			if (inLv >= 10) {
				if (!blA0_1) {
					Social.ReportProgress ("ACHIEVEMENT_ID_LEVEL_10", 100.0f, se);
					Cs_Ad.instance.HideBanner();
					blA0_1 = true;
				}
				if (inLv >= 50) {
					if (!blA0_2) {
						Social.ReportProgress ("ACHIEVEMENT_ID_LEVEL_50", 100.0f, se);
						Cs_Ad.instance.HideBanner();
						blA0_2 = true;
					}
					if (inLv >= 100) {
						if (!blA0_3) {
							Social.ReportProgress ("ACHIEVEMENT_ID_LEVEL_100", 100.0f, se);
							Cs_Ad.instance.HideBanner();
							blA0_3 = true;
						}
					}
				}
			}
		}
	}
	/// <summary>
	/// Same nested pattern with tiers at 5, 10, 20 and 30.
	/// </summary>
	public void Achiv1(int toplv){
		//최고층 달성
		if (toplv >= 5) {
			if (!blA1_0) {
				Social.ReportProgress ("ACHIEVEMENT_ID_NEW_TOP_5", 100.0f, se);
				Cs_Ad.instance.HideBanner();
				blA1_0 = true;
			}
			if (toplv >= 10) {
				if (!blA1_1) {
					Social.ReportProgress ("ACHIEVEMENT_ID_NEW_TOP_10", 100.0f, se);
					Cs_Ad.instance.HideBanner();
					blA1_1 = true;
				}
				if (toplv >= 20) {
					if (!blA1_2) {
						Social.ReportProgress ("ACHIEVEMENT_ID_NEW_TOP_20", 100.0f, se);
						Cs_Ad.instance.HideBanner();
						blA1_2 = true;
					}
					if (toplv >= 30) {
						if (!blA1_3) {
							Social.ReportProgress ("ACHIEVEMENT_ID_NEW_TOP_30", 100.0f, se);
							Cs_Ad.instance.HideBanner();
							blA1_3 = true;
						}
					}
				}
			}
		}
	}
	/// <summary>
	/// Same nested pattern with tiers at 50, 100, 500 and 1000.
	/// </summary>
	public void Achiv2(int inBuy){
		//상품 횟수구매 달성
		if (inBuy >= 50) {
			if (!blA2_0) {
				Social.ReportProgress ("ACHIEVEMENT_ID_BUY_50", 100.0f, se);
				Cs_Ad.instance.HideBanner();
				blA2_0 = true;
			}
			if (inBuy >= 100) {
				if (!blA2_1) {
					Social.ReportProgress ("ACHIEVEMENT_ID_BUY_100", 100.0f, se);
					Cs_Ad.instance.HideBanner();
					blA2_1 = true;
				}
				if (inBuy >= 500) {
					if (!blA2_2) {
						Social.ReportProgress ("ACHIEVEMENT_ID_BUY_500", 100.0f, se);
						Cs_Ad.instance.HideBanner();
						blA2_2 = true;
					}
					if (inBuy >= 1000) {
						if (!blA2_3) {
							Social.ReportProgress ("ACHIEVEMENT_ID_BUY_1000", 100.0f, se);
							Cs_Ad.instance.HideBanner();
							blA2_3 = true;
						}
					}
				}
			}
		}
	}
	/// <summary>
	/// Same nested pattern with tiers at 50, 100, 500 and 1000.
	/// </summary>
	public void Achiv3(int gift){
		//상품 선물상자보상 획득
		if (gift >= 50) {
			if (!blA3_0) {
				Social.ReportProgress ("ACHIEVEMENT_ID_OPEN_TOP_50", 100.0f, se);
				Cs_Ad.instance.HideBanner();
				blA3_0 = true;
			}
			if (gift >= 100) {
				if (!blA3_1) {
					Social.ReportProgress ("ACHIEVEMENT_ID_OPEN_TOP_100", 100.0f, se);
					Cs_Ad.instance.HideBanner();
					blA3_1 = true;
				}
				if (gift >= 500) {
					if (!blA3_2) {
						Social.ReportProgress ("ACHIEVEMENT_ID_OPEN_TOP_500", 100.0f, se);
						Cs_Ad.instance.HideBanner();
						blA3_2 = true;
					}
					if (gift >= 1000) {
						if (!blA3_3) {
							Social.ReportProgress ("ACHIEVEMENT_ID_OPEN_TOP_1000", 100.0f, se);
							Cs_Ad.instance.HideBanner();
							blA3_3 = true;
						}
					}
				}
			}
		}
	}
	/// <summary>
	/// Same nested pattern with tiers at 10, 50, 100 and 500.
	/// </summary>
	public void Achiv4(int golden){
		//광고별 골드상품 획득
		if (golden >= 10) {
			if (!blA4_0) {
				Social.ReportProgress ("ACHIEVEMENT_ID_GOLDEN_TOP_10", 100.0f, se);
				Cs_Ad.instance.HideBanner();
				blA4_0 = true;
			}
			if (golden >= 50) {
				if (!blA4_1) {
					Social.ReportProgress ("ACHIEVEMENT_ID_GOLDEN_TOP_50", 100.0f, se);
					Cs_Ad.instance.HideBanner();
					blA4_1 = true;
				}
				if (golden >= 100) {
					if (!blA4_2) {
						Social.ReportProgress ("ACHIEVEMENT_ID_GOLDEN_TOP_100", 100.0f, se);
						Cs_Ad.instance.HideBanner();
						blA4_2 = true;
					}
					if (golden >= 500) {
						if (!blA4_3) {
							Social.ReportProgress ("ACHIEVEMENT_ID_GOLDEN_TOP_500", 100.0f, se);
							Cs_Ad.instance.HideBanner();
							blA4_3 = true;
						}
					}
				}
			}
		}
	}
	public void Btn_LeaderboardUI(){
		// The score is reported before the user check, so it is sent even when the player is not
		// yet signed in; a sign-in from here reports it again.
		Social.ReportScore (Score (), "LEADERBOARD_ID_SCORE", se);
		// If sign-in succeeds the leaderboard is shown from the callback; a signed-in player sees
		// it at once.
		if (!Social.localUser.authenticated) {
			// A failed sign-in shows and logs nothing. The analytics event is logged only on this
			// path, not when the player was already signed in.
			Social.localUser.Authenticate ((bool success) => {
				if (success) {
					Social.ReportScore (Score (), "LEADERBOARD_ID_SCORE", se);
					Social.ShowLeaderboardUI();
                    FirebaseAnalytics.LogEvent("btn_leaderboard");
                }
			});

		} else {
			Social.ShowLeaderboardUI ();
		}
	}
	/// <summary>
	/// Sums the values stored under inven0 to inven29 that are above zero, then adds whole millions
	/// of gold. Inventory values of 12 and 5 with 3,500,000 gold give 20.
	/// </summary>
	long Score(){
		long longScore = 0;
		for (int i = 0; i < 30; i++) {
			if (PlayerPrefs.GetInt ("inven" + i) > 0) {
				longScore = longScore + PlayerPrefs.GetInt ("inven" + i, 0);
			}
		}
		longScore = longScore + (Cs_Main.instance.inGold / 1000000);
		return longScore;
	}

    /// <summary>
    /// Shows the new mark when any track could be claimed. The level and top tests use the same
    /// rule as the panel's bars, but they read Cs_Main fields rather than the saved "lv", "nt",
    /// "ot" and "gdt" keys the panel draws from. The purchase test repeats the panel's sum.
    /// </summary>
    public void complete_check()
    {
        if (Cs_Main.instance.inLv >= PlayerPrefs.GetInt("alv", 1) || Cs_Main.instance.inNewTop >= PlayerPrefs.GetInt("ant", 1) || PlayerPrefs.GetInt("by", 0) + Cs_Main.instance.Total_buyCount() >= PlayerPrefs.GetInt("aby", 20) || Cs_Main.instance.inOpenTop >= PlayerPrefs.GetInt("aot", 20) || Cs_Main.instance.inGoldenTop >= PlayerPrefs.GetInt("agdt", 10))
        {
            uinewMark.SetActive(true);
        }

        else if (uinewMark.activeSelf) {
            uinewMark.SetActive(false);
        }
    }
}
