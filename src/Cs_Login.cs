/*
 * Signs the player in to Google Play Games, reports achievements from Cs_Main counters, and copies
 * game progress between PlayerPrefs and a Saved Games slot. SaveDataForCloud joins a fixed
 * sequence of PlayerPrefs keys into one colon-separated string, and LoadDataFromCloud writes the
 * fields back by position, so the two must keep the same order. Saving and loading are
 * asynchronous. SaveToCloud or LoadFromCloud opens a slot, SavedGameOpened uses mSaving to choose
 * between commit and read, and the result callbacks set save_state or load_state and
 * strSaveLoadInfo. Label coroutines poll those states every half second to animate progress and
 * close the dialog once a state leaves 1.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;
using UnityEngine.Purchasing.Security;
using Firebase.Analytics;

/// <summary>
/// One scene instance is expected; Instance falls back to a scene search when Start has not yet
/// registered one.
/// </summary>
public class Cs_Login : MonoBehaviour
{
	/// <summary>
	/// Set by Start, or lazily by the Instance getter when it is read before Start has run.
	/// </summary>
	private static Cs_Login _instance = null;
	/// <summary>
	/// Searches the scene only while nothing is registered; when no Cs_Login exists it logs an
	/// error and returns null.
	/// </summary>
	public static Cs_Login Instance
	{
		get
		{
			if(_instance == null)
			{
				_instance = FindObjectOfType(typeof(Cs_Login)) as Cs_Login;
				
				if(_instance == null)
				{
					Debug.LogError("_instance == null");
				}    
			}
			return _instance;
		}
	}
	
	/// <summary>
	/// save_state and load_state share one encoding: 1 while an operation runs, 0 after success, -1
	/// after failure; the label coroutines keep animating only while the value is 1.
	/// </summary>
	public int save_state = 0;
	public int load_state = 0;
	/// <summary>
	/// Set only after a sign-in that took the non-retry path, and cleared by SingOut; the cloud
	/// save and load entry points fail at once while it is false.
	/// </summary>
	public static bool isFineToWork = false;
	/// <summary>
	/// Becomes true when the configuration with saved games builds without throwing.
	/// </summary>
	public static bool isSavedGamesAvailable = false;
	/// <summary>
	/// Fields of the last cloud string, split by LoadDataFromCloud; SetIndex_Data reads from it, so
	/// that split must come first.
	/// </summary>
	private string[] strList;
	/// <summary>
	/// Version number found at the head of the last loaded cloud string, kept before it is capped
	/// to the running version.
	/// </summary>
	public int vcode_prev = 0;
	/// <summary>
	/// Tells SavedGameOpened and SavedGameSelected whether the opened slot is for a write or a
	/// read; SaveToCloud sets it and LoadFromCloud clears it, so overlapping operations share one
	/// flag value.
	/// </summary>
	private bool mSaving;
	private static System.Action<bool> sg;
	/// <summary>
	/// Carries the text to write from SaveToCloud to the later SavedGameOpened callback.
	/// </summary>
	public string strSaveData = string.Empty;
	/// <summary>
	/// The body is empty, so every message passed here is discarded; the calls only mark steps.
	/// </summary>
	public void setTextLog(string strLog){
	}
	
	/// <summary>
	/// Receives the decoded slot text from ProcessCloudData; each LoadFromCloud call replaces it.
	/// </summary>
	public System.Action<string> load_callback;
	/// <summary>
	/// Keeps the first instance; a later copy destroys its own object and does not sign in.
	/// </summary>
	public void Start()
	{
		if(_instance == null)
		{
			_instance = this;
		}
		else if(_instance != this)
		{
			Destroy(gameObject);
			return;
		}

		// Sign-in starts with bRetry true, so a failed saved-games configuration in LoginGPGS
		// leads to one sign-out and a second attempt.
		LoginGPGS(true);
	}

	/// <summary>
	/// Builds the client configuration, activates the platform and then signs in; the retry flag
	/// passed on depends on whether the saved-games configuration could be built.
	/// </summary>
	public void LoginGPGS(bool bRetry){
		PlayGamesClientConfiguration config;
		try
		{
			config = new PlayGamesClientConfiguration.Builder()
			// Enables saving game progress.
				.EnableSavedGames()
				.Build();
			// Clearing bRetry here means the sign-out-and-retry path in SignInToGooglePlay runs
			// only after the build above threw.
			bRetry = false;
			isSavedGamesAvailable = true;
		}
		catch(Exception e)
		{
			// Fallback configuration without saved games; isSavedGamesAvailable is left unchanged,
			// and bRetry keeps the caller's value.
			config = new PlayGamesClientConfiguration.Builder()
				.Build();
            
			Debug.Log(e.ToString());
		}

		// The configuration must be installed before Activate makes this platform the
		// Social.Active implementation that the Social calls below go through.
		PlayGamesPlatform.InitializeInstance(config);
		// Activates the Google Play Games platform
		PlayGamesPlatform.DebugLogEnabled = true;
		PlayGamesPlatform.Activate();

		//***최초 로그인 시도***
		SignInToGooglePlay(bRetry);
	}
  
	//*** GPGS Login ***
	public void SignInToGooglePlay(bool bRetry)
	{
		setTextLog ("logining");
		// When the user is already authenticated nothing happens, so isFineToWork and the menu
		// flag keep whatever values they had.
		if (!Social.localUser.authenticated)
		{
			// The lambda captures bRetry, so the value settled in LoginGPGS is the one tested when
			// authentication finishes.
			Social.localUser.Authenticate((bool success) =>
			{
				if (success)
				{
					setTextLog (
						"suc:" + Social.localUser.userName
						+ ", " + PlayGamesPlatform.Instance.GetUserEmail()
					);
					// Trace: Start calls LoginGPGS(true); if the saved-games build threw, bRetry
					// is still true here, so the session is signed out and LoginGPGS(false) runs a
					// second sign-in that reaches the else branch.
					if(bRetry == true){
						bRetry = false;
						StartCoroutine (_WaitForSignOutAndRetry ());
					}else{
						// Only this branch marks the menu as logged in, allows cloud save and load
						// through isFineToWork, and reports achievements.
						Cs_Menu.instance.blGPGSLogin = true;
						isFineToWork = true;
						
						LoadAchievement ();
					}
				}
				else
				{
					//*** 로그인 실패 ***
					setTextLog("Failed");
				}
			});
		}
	}

	/// <summary>
	/// Signs out, yields one frame at a time until IsAuthenticated turns false, then restarts the
	/// whole login without retry; if the platform instance is null the coroutine ends without
	/// signing in again.
	/// </summary>
	public IEnumerator _WaitForSignOutAndRetry() {
		if(PlayGamesPlatform.Instance != null){
		PlayGamesPlatform.Instance.SignOut();
		while (PlayGamesPlatform.Instance.IsAuthenticated()){
			yield return null;
		}
		LoginGPGS(false);
		}
    }

  //*** 로그 아웃 ***
	public void SingOut()
	{
		// The flags are cleared before SignOut, so cloud operations stop being allowed right away;
		// when not authenticated nothing changes.
		if (PlayGamesPlatform.Instance.IsAuthenticated()){
			Cs_Menu.instance.blGPGSLogin = false;
			isFineToWork = false;
			PlayGamesPlatform.Instance.SignOut();
			setTextLog("LogOut");
		}
  	}

	/// <summary>
	/// When not signed in, asks for sign-in and shows the list on success; otherwise shows it at
	/// once.
	/// </summary>
	public void BtnAchievement(){

		//*** success에는 결과(로그인 성공, 실패)가 들어옵니다 ***

		if (!Social.localUser.authenticated)
		{

			// A successful sign-in here only opens the list; isFineToWork and the menu flag are
			// not set, so cloud save and load stay blocked.
			Social.localUser.Authenticate((bool success) =>
				{

					if (success)
					{

						Social.ShowAchievementsUI();
					}
				});
		}
		else
		{
			//*** Google Play ***
			Social.ShowAchievementsUI();
		}
	}


	/// <summary>
	/// SaveToDisk and LoadFromDisk keep one string under the save_data key in PlayerPrefs;
	/// LoadFromDisk returns an empty string when the key is missing.
	/// </summary>
	public void SaveToDisk(string strData)
	{
		PlayerPrefs.SetString("save_data", strData);
	}
	
	public static String LoadFromDisk()
	{
		return PlayerPrefs.GetString("save_data", String.Empty);
	}
	
	/// <summary>
	/// Decodes with Encoding.Default, the same encoding used for the slot bytes in SavedGameOpened
	/// and ProcessCloudData.
	/// </summary>
	public static String FromBytes(byte[] b)
	{
		return System.Text.Encoding.Default.GetString(b);
	}

	/// <summary>
	/// Runs only while the save dialog is open. Without a finished sign-in the save fails at once
	/// and the label shows the failure.
	/// </summary>
	public void _Test_SaveToCloud(){
		if(blLoadInfo){
		// With no network the method returns before any state or label changes, so the dialog
		// stays open with no feedback.
		if(Application.internetReachability == NetworkReachability.NotReachable) return;
		// save_state must be 1 before the label coroutine starts; if it were 0, the first pass
		// would show the saved text from the previous result.
		save_state = 1;
		strSaveLoadInfo = "Saving";
		// The coroutine runs until save_state leaves 1 and then shows the outcome.
		StartCoroutine ("Update_saving_label");
		setTextLog ("_Test_SaveToCloud0");

		// The label coroutine is already running, so -1 here makes it blink the failure text and
		// hide the bar while the dialog stays open.
		if(isFineToWork == false)
		{
			save_state = -1;
			strSaveLoadInfo = "Failed to save!!";
			return;
		}

		setTextLog ("_Test_SaveToCloud1");

		// The progress string is built now, but the write happens later in SavedGameOpened.
		string _save_data = SaveDataForCloud ();
		setTextLog ("_Test_SaveToCloud2");
		// A fixed slot name is passed, so the slot picker branch of SaveToCloud is not used from
		// here.
		SaveToCloud("save_data", _save_data);
		setTextLog ("_Test_SaveToCloud3");

		// Logged as soon as the write is requested, whether or not it later succeeds.
		FirebaseAnalytics.LogEvent ("btn_cloud_save");
		}
	}

	/// <summary>
	/// Without a finished sign-in the load fails at once and the label shows the failure.
	/// </summary>
	public void _Test_LoadFromCloud(){
		// Unlike the save path, blLoadInfo is not checked, so this runs whether or not the dialog
		// is open.
		if(Application.internetReachability == NetworkReachability.NotReachable) return;
		// Started on Cs_Main's own instance, so its lifetime follows that object rather than this
		// one.
		Cs_Main.instance.StartCoroutine (Cs_Main.instance.Top_Donw ());
		load_state = 1;
		strSaveLoadInfo = "Loading";
		StartCoroutine ("Update_loading_label");
		setTextLog ("_Test_LoadFromCloud0");

		if(isFineToWork == false)
		{
			load_state = -1;
			strSaveLoadInfo = "Failed to load!!";
			return;
		}

		setTextLog ("_Test_LoadFromCloud1");

		// The callback runs only after a successful read of non-null bytes, through
		// SavedGameLoaded and ProcessCloudData; open and read failures set the failure state there
		// and never call it.
		LoadFromCloud(
			(string strResData)=>{
				setTextLog("res["+strResData+"]");
				// An empty slot decodes to an empty string and counts as a failure, so no
				// PlayerPrefs are touched.
				if (strResData == null || strResData == string.Empty)
				{
					setTextLog("fail[" + strResData + "]");
					load_state = -1;
					strSaveLoadInfo = "Failed to load!!";
				}else{
					setTextLog ("load ok : ");
					load_state = 0;
					strSaveLoadInfo = "Loaded!!";
					// load_state and the text are set to success before restoring, so if int.Parse
					// throws inside LoadDataFromCloud the state stays 0 and the Cs_Main and
					// Cs_Stage2 resets below do not run.
					LoadDataFromCloud(strResData);
					Cs_Main.instance.Initialize();
					Cs_Main.instance.Start_Setting();
					Cs_Stage2.instance.Initialize();
					Cs_Stage2.instance.Start_Setting();
				}
			}
		);
		// Logged right after the read is requested, before its result is known.
		FirebaseAnalytics.LogEvent ("btn_cloud_load");
	}

	/// <summary>
	/// Field positions are fixed: index 0 is the version, 1 to 85 the first stage, and 86 to 166
	/// the second, 167 fields in all. LoadDataFromCloud reads them by these same indexes, and
	/// missing keys are saved as the defaults shown.
	/// </summary>
	public string SaveDataForCloud()
	{
		int intVersion = 0;
		// Version text such as 1.99.01 becomes 19901; if the text is not numeric the value saved is
		// 0.
		int.TryParse(Application.version.Replace(".", string.Empty), out intVersion );

		// gold is read as a string, not an int, so its text is copied as is; a colon inside it
		// would shift every later field by one.
		string result = ""
		+ intVersion+":"
			+PlayerPrefs.GetInt("lv", 1)+":"
			+PlayerPrefs.GetString("gold", "2000")+":"
			+PlayerPrefs.GetInt("di", 0)+":"
			+PlayerPrefs.GetInt("xp", 0)+":"
			+PlayerPrefs.GetInt("fd", 3)+":"
			+PlayerPrefs.GetInt("gt", 1)+":"
			+PlayerPrefs.GetInt("nt", 1)+":"
			+PlayerPrefs.GetInt("iv", 2)+":"
			+PlayerPrefs.GetInt("review", 0)+":"
			
			+PlayerPrefs.GetInt("alv", 1)+":"
			+PlayerPrefs.GetInt("ant", 1)+":"
			+PlayerPrefs.GetInt("aby", 20)+":"
			+PlayerPrefs.GetInt("aot", 20)+":"
			+PlayerPrefs.GetInt("agdt", 10)+":"
			+PlayerPrefs.GetInt("ot", 0)+":"
			+PlayerPrefs.GetInt("gdt", 0)+":"
			
			+PlayerPrefs.GetInt("inven0", 0)+":"
			+PlayerPrefs.GetInt("inven1", 0)+":"
			+PlayerPrefs.GetInt("inven2", 0)+":"
			+PlayerPrefs.GetInt("inven3", 0)+":"
			+PlayerPrefs.GetInt("inven4", 0)+":"
			+PlayerPrefs.GetInt("inven5", 0)+":"
			+PlayerPrefs.GetInt("inven6", 0)+":"
			+PlayerPrefs.GetInt("inven7", 0)+":"
			+PlayerPrefs.GetInt("inven8", 0)+":"
			+PlayerPrefs.GetInt("inven9", 0)+":"
			+PlayerPrefs.GetInt("inven10", 0)+":"
			+PlayerPrefs.GetInt("inven11", 0)+":"
			+PlayerPrefs.GetInt("inven12", 0)+":"
			+PlayerPrefs.GetInt("inven13", 0)+":"
			+PlayerPrefs.GetInt("inven14", 0)+":"
			+PlayerPrefs.GetInt("inven15", 0)+":"
			+PlayerPrefs.GetInt("inven16", 0)+":"
			+PlayerPrefs.GetInt("inven17", 0)+":"
			+PlayerPrefs.GetInt("inven18", 0)+":"
			+PlayerPrefs.GetInt("inven19", 0)+":"
			
			+PlayerPrefs.GetInt("inven0lock", 0)+":"
			+PlayerPrefs.GetInt("inven1lock", 0)+":"
			+PlayerPrefs.GetInt("inven2lock", 0)+":"
			+PlayerPrefs.GetInt("inven3lock", 0)+":"
			+PlayerPrefs.GetInt("inven4lock", 0)+":"
			+PlayerPrefs.GetInt("inven5lock", 0)+":"
			+PlayerPrefs.GetInt("inven6lock", 0)+":"
			+PlayerPrefs.GetInt("inven7lock", 0)+":"
			+PlayerPrefs.GetInt("inven8lock", 0)+":"
			+PlayerPrefs.GetInt("inven9lock", 0)+":"
			+PlayerPrefs.GetInt("inven10lock", 0)+":"
			+PlayerPrefs.GetInt("inven11lock", 0)+":"
			+PlayerPrefs.GetInt("inven12lock", 0)+":"
			+PlayerPrefs.GetInt("inven13lock", 0)+":"
			+PlayerPrefs.GetInt("inven14lock", 0)+":"
			+PlayerPrefs.GetInt("inven15lock", 0)+":"
			+PlayerPrefs.GetInt("inven16lock", 0)+":"
			+PlayerPrefs.GetInt("inven17lock", 0)+":"
			+PlayerPrefs.GetInt("inven18lock", 0)+":"
			+PlayerPrefs.GetInt("inven19lock", 0)+":"
			
			+PlayerPrefs.GetInt("buyCount1", 0)+":"
			+PlayerPrefs.GetInt("buyCount2", 0)+":"
			+PlayerPrefs.GetInt("buyCount3", 0)+":"
			+PlayerPrefs.GetInt("buyCount4", 0)+":"
			+PlayerPrefs.GetInt("buyCount5", 0)+":"
			+PlayerPrefs.GetInt("buyCount6", 0)+":"
			+PlayerPrefs.GetInt("buyCount7", 0)+":"
			+PlayerPrefs.GetInt("buyCount8", 0)+":"
			+PlayerPrefs.GetInt("buyCount9", 0)+":"
			+PlayerPrefs.GetInt("buyCount10", 0)+":"
			+PlayerPrefs.GetInt("buyCount11", 0)+":"
			+PlayerPrefs.GetInt("buyCount12", 0)+":"
			+PlayerPrefs.GetInt("buyCount13", 0)+":"
			+PlayerPrefs.GetInt("buyCount14", 0)+":"
			+PlayerPrefs.GetInt("buyCount15", 0)+":"
			+PlayerPrefs.GetInt("buyCount16", 0)+":"
			+PlayerPrefs.GetInt("buyCount17", 0)+":"
			+PlayerPrefs.GetInt("buyCount18", 0)+":"
			+PlayerPrefs.GetInt("buyCount19", 0)+":"
			+PlayerPrefs.GetInt("buyCount20", 0)+":"
			+PlayerPrefs.GetInt("buyCount21", 0)+":"
			+PlayerPrefs.GetInt("buyCount22", 0)+":"
			+PlayerPrefs.GetInt("buyCount23", 0)+":"
			+PlayerPrefs.GetInt("buyCount24", 0)+":"
			+PlayerPrefs.GetInt("buyCount25", 0)+":"
			+PlayerPrefs.GetInt("buyCount26", 0)+":"

			+PlayerPrefs.GetInt("dungeon", 0)+":"
			+PlayerPrefs.GetInt("dgticket", 2)+":"
			
			+PlayerPrefs.GetInt("by", 0);

		// The second-stage block starts at index 86; its keys mix s2 and S2 prefixes, which
		// LoadDataFromCloud repeats exactly.
		result = result
			+":"+PlayerPrefs.GetInt("s2lv", 1)+":"
			+PlayerPrefs.GetString("s2gold", "4000")+":"
			+PlayerPrefs.GetInt("s2xp", 0)+":"
			+PlayerPrefs.GetInt("s2fd", 3)+":"
			+PlayerPrefs.GetInt("s2gt", 1)+":"
			+PlayerPrefs.GetInt("s2nt", 1)+":"
			+PlayerPrefs.GetInt("s2iv", 2)+":"
			
			+PlayerPrefs.GetInt("s2alv", 1)+":"
			+PlayerPrefs.GetInt("s2ant", 1)+":"
			+PlayerPrefs.GetInt("s2aby", 20)+":"
			+PlayerPrefs.GetInt("s2aot", 20)+":"
			+PlayerPrefs.GetInt("s2agdt", 10)+":"
			+PlayerPrefs.GetInt("s2ot", 0)+":"
			+PlayerPrefs.GetInt("s2gdt", 0)+":"
			
			+PlayerPrefs.GetInt("S2inv0", 0)+":"
			+PlayerPrefs.GetInt("S2inv1", 0)+":"
			+PlayerPrefs.GetInt("S2inv2", 0)+":"
			+PlayerPrefs.GetInt("S2inv3", 0)+":"
			+PlayerPrefs.GetInt("S2inv4", 0)+":"
			+PlayerPrefs.GetInt("S2inv5", 0)+":"
			+PlayerPrefs.GetInt("S2inv6", 0)+":"
			+PlayerPrefs.GetInt("S2inv7", 0)+":"
			+PlayerPrefs.GetInt("S2inv8", 0)+":"
			+PlayerPrefs.GetInt("S2inv9", 0)+":"
			+PlayerPrefs.GetInt("S2inv10", 0)+":"
			+PlayerPrefs.GetInt("S2inv11", 0)+":"
			+PlayerPrefs.GetInt("S2inv12", 0)+":"
			+PlayerPrefs.GetInt("S2inv13", 0)+":"
			+PlayerPrefs.GetInt("S2inv14", 0)+":"
			+PlayerPrefs.GetInt("S2inv15", 0)+":"
			+PlayerPrefs.GetInt("S2inv16", 0)+":"
			+PlayerPrefs.GetInt("S2inv17", 0)+":"
			+PlayerPrefs.GetInt("S2inv18", 0)+":"
			+PlayerPrefs.GetInt("S2inv19", 0)+":"
			
			+PlayerPrefs.GetInt("S2inv0lock", 0)+":"
			+PlayerPrefs.GetInt("S2inv1lock", 0)+":"
			+PlayerPrefs.GetInt("S2inv2lock", 0)+":"
			+PlayerPrefs.GetInt("S2inv3lock", 0)+":"
			+PlayerPrefs.GetInt("S2inv4lock", 0)+":"
			+PlayerPrefs.GetInt("S2inv5lock", 0)+":"
			+PlayerPrefs.GetInt("S2inv6lock", 0)+":"
			+PlayerPrefs.GetInt("S2inv7lock", 0)+":"
			+PlayerPrefs.GetInt("S2inv8lock", 0)+":"
			+PlayerPrefs.GetInt("S2inv9lock", 0)+":"
			+PlayerPrefs.GetInt("S2inv10lock", 0)+":"
			+PlayerPrefs.GetInt("S2inv11lock", 0)+":"
			+PlayerPrefs.GetInt("S2inv12lock", 0)+":"
			+PlayerPrefs.GetInt("S2inv13lock", 0)+":"
			+PlayerPrefs.GetInt("S2inv14lock", 0)+":"
			+PlayerPrefs.GetInt("S2inv15lock", 0)+":"
			+PlayerPrefs.GetInt("S2inv16lock", 0)+":"
			+PlayerPrefs.GetInt("S2inv17lock", 0)+":"
			+PlayerPrefs.GetInt("S2inv18lock", 0)+":"
			+PlayerPrefs.GetInt("S2inv19lock", 0)+":"
			
			+PlayerPrefs.GetInt("s2buyCount1", 0)+":"
			+PlayerPrefs.GetInt("s2buyCount2", 0)+":"
			+PlayerPrefs.GetInt("s2buyCount3", 0)+":"
			+PlayerPrefs.GetInt("s2buyCount4", 0)+":"
			+PlayerPrefs.GetInt("s2buyCount5", 0)+":"
			+PlayerPrefs.GetInt("s2buyCount6", 0)+":"
			+PlayerPrefs.GetInt("s2buyCount7", 0)+":"
			+PlayerPrefs.GetInt("s2buyCount8", 0)+":"
			+PlayerPrefs.GetInt("s2buyCount9", 0)+":"
			+PlayerPrefs.GetInt("s2buyCount10", 0)+":"
			+PlayerPrefs.GetInt("s2buyCount11", 0)+":"
			+PlayerPrefs.GetInt("s2buyCount12", 0)+":"
			+PlayerPrefs.GetInt("s2buyCount13", 0)+":"
			+PlayerPrefs.GetInt("s2buyCount14", 0)+":"
			+PlayerPrefs.GetInt("s2buyCount15", 0)+":"
			+PlayerPrefs.GetInt("s2buyCount16", 0)+":"
			+PlayerPrefs.GetInt("s2buyCount17", 0)+":"
			+PlayerPrefs.GetInt("s2buyCount18", 0)+":"
			+PlayerPrefs.GetInt("s2buyCount19", 0)+":"
			+PlayerPrefs.GetInt("s2buyCount20", 0)+":"
			+PlayerPrefs.GetInt("s2buyCount21", 0)+":"
			+PlayerPrefs.GetInt("s2buyCount22", 0)+":"
			+PlayerPrefs.GetInt("s2buyCount23", 0)+":"
			+PlayerPrefs.GetInt("s2buyCount24", 0)+":"
			+PlayerPrefs.GetInt("s2buyCount25", 0)+":"
			+PlayerPrefs.GetInt("s2buyCount26", 0)+":"
			
			+PlayerPrefs.GetInt("s2tuto", 0);
			
		// No colon follows s2tuto, so splitting the result gives exactly 167 parts.
		return result;
	}
	
	/// <summary>
	/// Joins 30 values read from the keys prefix plus index plus suffix, each followed by a colon,
	/// so the result ends with a colon. For example, prefix inven and suffix lock read inven0lock
	/// to inven29lock. The null start becomes a string on the first append, and a null suffix adds
	/// nothing.
	/// </summary>
	private string GetIndex_Data(string prefix, string suffix = null){
		string _data = null;
		for (int i = 0; i < 30; ++i)
		{
			_data += PlayerPrefs.GetInt (prefix + i + suffix, 0) + ":";
		}
		return _data;
	}

	/// <summary>
	/// Writes the fields of a SaveDataForCloud string back into PlayerPrefs by position. A
	/// non-numeric field makes int.Parse throw FormatException, and too few fields throw
	/// IndexOutOfRangeException; keys written before that point keep their new values.
	/// </summary>
	public void LoadDataFromCloud(string strResData)
	{
		// Split keeps empty fields, so an empty gold string still takes index 2 and the later
		// indexes stay aligned.
		strList = strResData.Split (':');//parameters
		int cloudVersion = 0;
		// The first field is the saver's app version with dots removed, as written by
		// SaveDataForCloud; a non-numeric field leaves cloudVersion at 0, which still passes the
		// check below, so stage one is restored.
		int.TryParse (strList [0], out cloudVersion);
		vcode_prev = cloudVersion;

		// TryParse overwrites the 999999 start value and sets 0 when the app version is not
		// numeric; in that case any positive cloudVersion is capped to 0 below, which skips the
		// second stage.
		int intVersion = 999999;
		int.TryParse(Application.version.Replace(".", string.Empty), out intVersion );
		
		// The cap reads a record from a newer build with the running build's layout; for example,
		// cloud 20005 on app 19950 becomes 19950, which still restores stage two because it is at
		// least 19901.
		if(cloudVersion > intVersion){
			cloudVersion = intVersion;
		}
		
		// Only a negative leading field, which TryParse accepts as written, skips the whole
		// restore.
		if(cloudVersion > -1){
			PlayerPrefs.SetInt ("lv", int.Parse (strList [1]));//parameters
			// Stored as text without parsing, matching how SaveDataForCloud reads gold.
			PlayerPrefs.SetString ("gold", strList [2]);//parameters
			PlayerPrefs.SetInt ("di", int.Parse (strList[3]));//parameters
			PlayerPrefs.SetInt ("xp", int.Parse (strList[4]));//parameters
			PlayerPrefs.SetInt ("fd", int.Parse (strList[5]));//parameters
			PlayerPrefs.SetInt ("gt", int.Parse (strList[6]));//parameters
			PlayerPrefs.SetInt ("nt", int.Parse (strList[7]));//parameters
			PlayerPrefs.SetInt ("iv", int.Parse (strList[8]));//parameters
			PlayerPrefs.SetInt ("review", int.Parse (strList[9]));//parameters
			
			PlayerPrefs.SetInt ("alv", int.Parse (strList[10]));//parameters
			PlayerPrefs.SetInt ("ant", int.Parse (strList[11]));//parameters
			PlayerPrefs.SetInt ("aby", int.Parse (strList[12]));//parameters
			PlayerPrefs.SetInt ("aot", int.Parse (strList[13]));//parameters
			PlayerPrefs.SetInt ("agdt", int.Parse (strList[14]));//parameters
			PlayerPrefs.SetInt ("ot", int.Parse (strList[15]));//parameters
			PlayerPrefs.SetInt ("gdt", int.Parse (strList[16]));//parameters
			
			// Indexes 17 to 36 are inven0 to inven19, 37 to 56 their lock flags, and 57 to 82
			// buyCount1 to buyCount26.
			PlayerPrefs.SetInt ("inven0", int.Parse (strList[17]));//parameters
			PlayerPrefs.SetInt ("inven1", int.Parse (strList[18]));//parameters
			PlayerPrefs.SetInt ("inven2", int.Parse (strList[19]));//parameters
			PlayerPrefs.SetInt ("inven3", int.Parse (strList[20]));//parameters
			PlayerPrefs.SetInt ("inven4", int.Parse (strList[21]));//parameters
			PlayerPrefs.SetInt ("inven5", int.Parse (strList[22]));//parameters
			PlayerPrefs.SetInt ("inven6", int.Parse (strList[23]));//parameters
			PlayerPrefs.SetInt ("inven7", int.Parse (strList[24]));//parameters
			PlayerPrefs.SetInt ("inven8", int.Parse (strList[25]));//parameters
			PlayerPrefs.SetInt ("inven9", int.Parse (strList[26]));//parameters
			PlayerPrefs.SetInt ("inven10", int.Parse (strList[27]));//parameters
			PlayerPrefs.SetInt ("inven11", int.Parse (strList[28]));//parameters
			PlayerPrefs.SetInt ("inven12", int.Parse (strList[29]));//parameters
			PlayerPrefs.SetInt ("inven13", int.Parse (strList[30]));//parameters
			PlayerPrefs.SetInt ("inven14", int.Parse (strList[31]));//parameters
			PlayerPrefs.SetInt ("inven15", int.Parse (strList[32]));//parameters
			PlayerPrefs.SetInt ("inven16", int.Parse (strList[33]));//parameters
			PlayerPrefs.SetInt ("inven17", int.Parse (strList[34]));//parameters
			PlayerPrefs.SetInt ("inven18", int.Parse (strList[35]));//parameters
			PlayerPrefs.SetInt ("inven19", int.Parse (strList[36]));//parameters
			
			PlayerPrefs.SetInt ("inven0lock", int.Parse (strList[37]));//parameters
			PlayerPrefs.SetInt ("inven1lock", int.Parse (strList[38]));//parameters
			PlayerPrefs.SetInt ("inven2lock", int.Parse (strList[39]));//parameters
			PlayerPrefs.SetInt ("inven3lock", int.Parse (strList[40]));//parameters
			PlayerPrefs.SetInt ("inven4lock", int.Parse (strList[41]));//parameters
			PlayerPrefs.SetInt ("inven5lock", int.Parse (strList[42]));//parameters
			PlayerPrefs.SetInt ("inven6lock", int.Parse (strList[43]));//parameters
			PlayerPrefs.SetInt ("inven7lock", int.Parse (strList[44]));//parameters
			PlayerPrefs.SetInt ("inven8lock", int.Parse (strList[45]));//parameters
			PlayerPrefs.SetInt ("inven9lock", int.Parse (strList[46]));//parameters
			PlayerPrefs.SetInt ("inven10lock", int.Parse (strList[47]));//parameters
			PlayerPrefs.SetInt ("inven11lock", int.Parse (strList[48]));//parameters
			PlayerPrefs.SetInt ("inven12lock", int.Parse (strList[49]));//parameters
			PlayerPrefs.SetInt ("inven13lock", int.Parse (strList[50]));//parameters
			PlayerPrefs.SetInt ("inven14lock", int.Parse (strList[51]));//parameters
			PlayerPrefs.SetInt ("inven15lock", int.Parse (strList[52]));//parameters
			PlayerPrefs.SetInt ("inven16lock", int.Parse (strList[53]));//parameters
			PlayerPrefs.SetInt ("inven17lock", int.Parse (strList[54]));//parameters
			PlayerPrefs.SetInt ("inven18lock", int.Parse (strList[55]));//parameters
			PlayerPrefs.SetInt ("inven19lock", int.Parse (strList[56]));//parameters
			
			PlayerPrefs.SetInt ("buyCount1", int.Parse (strList[57]));//parameters
			PlayerPrefs.SetInt ("buyCount2", int.Parse (strList[58]));//parameters
			PlayerPrefs.SetInt ("buyCount3", int.Parse (strList[59]));//parameters
			PlayerPrefs.SetInt ("buyCount4", int.Parse (strList[60]));//parameters
			PlayerPrefs.SetInt ("buyCount5", int.Parse (strList[61]));//parameters
			PlayerPrefs.SetInt ("buyCount6", int.Parse (strList[62]));//parameters
			PlayerPrefs.SetInt ("buyCount7", int.Parse (strList[63]));//parameters
			PlayerPrefs.SetInt ("buyCount8", int.Parse (strList[64]));//parameters
			PlayerPrefs.SetInt ("buyCount9", int.Parse (strList[65]));//parameters
			PlayerPrefs.SetInt ("buyCount10", int.Parse (strList[66]));//parameters
			PlayerPrefs.SetInt ("buyCount11", int.Parse (strList[67]));//parameters
			PlayerPrefs.SetInt ("buyCount12", int.Parse (strList[68]));//parameters
			PlayerPrefs.SetInt ("buyCount13", int.Parse (strList[69]));//parameters
			PlayerPrefs.SetInt ("buyCount14", int.Parse (strList[70]));//parameters
			PlayerPrefs.SetInt ("buyCount15", int.Parse (strList[71]));//parameters
			PlayerPrefs.SetInt ("buyCount16", int.Parse (strList[72]));//parameters
			PlayerPrefs.SetInt ("buyCount17", int.Parse (strList[73]));//parameters
			PlayerPrefs.SetInt ("buyCount18", int.Parse (strList[74]));//parameters
			PlayerPrefs.SetInt ("buyCount19", int.Parse (strList[75]));//parameters
			PlayerPrefs.SetInt ("buyCount20", int.Parse (strList[76]));//parameters
			PlayerPrefs.SetInt ("buyCount21", int.Parse (strList[77]));//parameters
			PlayerPrefs.SetInt ("buyCount22", int.Parse (strList[78]));//parameters
			PlayerPrefs.SetInt ("buyCount23", int.Parse (strList[79]));//parameters
			PlayerPrefs.SetInt ("buyCount24", int.Parse (strList[80]));//parameters
			PlayerPrefs.SetInt ("buyCount25", int.Parse (strList[81]));//parameters
			PlayerPrefs.SetInt ("buyCount26", int.Parse (strList[82]));//parameters

			PlayerPrefs.SetInt ("dungeon", int.Parse (strList[83]));//parameters
			PlayerPrefs.SetInt ("dgticket", int.Parse (strList[84]));//parameters
			
			PlayerPrefs.SetInt ("by", int.Parse (strList[85]));//parameters
			
			// The second stage, indexes 86 to 166, is read only when the version is at least
			// 19901; below that only indexes 0 to 85 are used, and the s2 and S2 keys keep their
			// local values.
			if(cloudVersion >= 19901)
			{
				PlayerPrefs.SetInt ("s2lv", int.Parse (strList[86]));//parameters
				PlayerPrefs.SetString ("s2gold", strList [87]);//parameters
				PlayerPrefs.SetInt ("s2xp", int.Parse (strList[88]));//parameters
				PlayerPrefs.SetInt ("s2fd", int.Parse (strList[89]));//parameters
				PlayerPrefs.SetInt ("s2gt", int.Parse (strList[90]));//parameters
				PlayerPrefs.SetInt ("s2nt", int.Parse (strList[91]));//parameters
				PlayerPrefs.SetInt ("s2iv", int.Parse (strList[92]));//parameters
				
				PlayerPrefs.SetInt ("s2alv", int.Parse (strList[93]));//parameters
				PlayerPrefs.SetInt ("s2ant", int.Parse (strList[94]));//parameters
				PlayerPrefs.SetInt ("s2aby", int.Parse (strList[95]));//parameters
				PlayerPrefs.SetInt ("s2aot", int.Parse (strList[96]));//parameters
				PlayerPrefs.SetInt ("s2agdt", int.Parse (strList[97]));//parameters
				PlayerPrefs.SetInt ("s2ot", int.Parse (strList[98]));//parameters
				PlayerPrefs.SetInt ("s2gdt", int.Parse (strList[99]));//parameters
				
				// Indexes 100 to 119 are S2inv0 to S2inv19, 120 to 139 their lock flags, 140 to
				// 165 s2buyCount1 to s2buyCount26, and 166 s2tuto.
				PlayerPrefs.SetInt ("S2inv0", int.Parse (strList[100]));//parameters
				PlayerPrefs.SetInt ("S2inv1", int.Parse (strList[101]));//parameters
				PlayerPrefs.SetInt ("S2inv2", int.Parse (strList[102]));//parameters
				PlayerPrefs.SetInt ("S2inv3", int.Parse (strList[103]));//parameters
				PlayerPrefs.SetInt ("S2inv4", int.Parse (strList[104]));//parameters
				PlayerPrefs.SetInt ("S2inv5", int.Parse (strList[105]));//parameters
				PlayerPrefs.SetInt ("S2inv6", int.Parse (strList[106]));//parameters
				PlayerPrefs.SetInt ("S2inv7", int.Parse (strList[107]));//parameters
				PlayerPrefs.SetInt ("S2inv8", int.Parse (strList[108]));//parameters
				PlayerPrefs.SetInt ("S2inv9", int.Parse (strList[109]));//parameters
				PlayerPrefs.SetInt ("S2inv10", int.Parse (strList[110]));//parameters
				PlayerPrefs.SetInt ("S2inv11", int.Parse (strList[111]));//parameters
				PlayerPrefs.SetInt ("S2inv12", int.Parse (strList[112]));//parameters
				PlayerPrefs.SetInt ("S2inv13", int.Parse (strList[113]));//parameters
				PlayerPrefs.SetInt ("S2inv14", int.Parse (strList[114]));//parameters
				PlayerPrefs.SetInt ("S2inv15", int.Parse (strList[115]));//parameters
				PlayerPrefs.SetInt ("S2inv16", int.Parse (strList[116]));//parameters
				PlayerPrefs.SetInt ("S2inv17", int.Parse (strList[117]));//parameters
				PlayerPrefs.SetInt ("S2inv18", int.Parse (strList[118]));//parameters
				PlayerPrefs.SetInt ("S2inv19", int.Parse (strList[119]));//parameters
				
				PlayerPrefs.SetInt ("S2inv0lock", int.Parse (strList[120]));//parameters
				PlayerPrefs.SetInt ("S2inv1lock", int.Parse (strList[121]));//parameters
				PlayerPrefs.SetInt ("S2inv2lock", int.Parse (strList[122]));//parameters
				PlayerPrefs.SetInt ("S2inv3lock", int.Parse (strList[123]));//parameters
				PlayerPrefs.SetInt ("S2inv4lock", int.Parse (strList[124]));//parameters
				PlayerPrefs.SetInt ("S2inv5lock", int.Parse (strList[125]));//parameters
				PlayerPrefs.SetInt ("S2inv6lock", int.Parse (strList[126]));//parameters
				PlayerPrefs.SetInt ("S2inv7lock", int.Parse (strList[127]));//parameters
				PlayerPrefs.SetInt ("S2inv8lock", int.Parse (strList[128]));//parameters
				PlayerPrefs.SetInt ("S2inv9lock", int.Parse (strList[129]));//parameters
				PlayerPrefs.SetInt ("S2inv10lock", int.Parse (strList[130]));//parameters
				PlayerPrefs.SetInt ("S2inv11lock", int.Parse (strList[131]));//parameters
				PlayerPrefs.SetInt ("S2inv12lock", int.Parse (strList[132]));//parameters
				PlayerPrefs.SetInt ("S2inv13lock", int.Parse (strList[133]));//parameters
				PlayerPrefs.SetInt ("S2inv14lock", int.Parse (strList[134]));//parameters
				PlayerPrefs.SetInt ("S2inv15lock", int.Parse (strList[135]));//parameters
				PlayerPrefs.SetInt ("S2inv16lock", int.Parse (strList[136]));//parameters
				PlayerPrefs.SetInt ("S2inv17lock", int.Parse (strList[137]));//parameters
				PlayerPrefs.SetInt ("S2inv18lock", int.Parse (strList[138]));//parameters
				PlayerPrefs.SetInt ("S2inv19lock", int.Parse (strList[139]));//parameters
				
				PlayerPrefs.SetInt ("s2buyCount1", int.Parse (strList[140]));//parameters
				PlayerPrefs.SetInt ("s2buyCount2", int.Parse (strList[141]));//parameters
				PlayerPrefs.SetInt ("s2buyCount3", int.Parse (strList[142]));//parameters
				PlayerPrefs.SetInt ("s2buyCount4", int.Parse (strList[143]));//parameters
				PlayerPrefs.SetInt ("s2buyCount5", int.Parse (strList[144]));//parameters
				PlayerPrefs.SetInt ("s2buyCount6", int.Parse (strList[145]));//parameters
				PlayerPrefs.SetInt ("s2buyCount7", int.Parse (strList[146]));//parameters
				PlayerPrefs.SetInt ("s2buyCount8", int.Parse (strList[147]));//parameters
				PlayerPrefs.SetInt ("s2buyCount9", int.Parse (strList[148]));//parameters
				PlayerPrefs.SetInt ("s2buyCount10", int.Parse (strList[149]));//parameters
				PlayerPrefs.SetInt ("s2buyCount11", int.Parse (strList[150]));//parameters
				PlayerPrefs.SetInt ("s2buyCount12", int.Parse (strList[151]));//parameters
				PlayerPrefs.SetInt ("s2buyCount13", int.Parse (strList[152]));//parameters
				PlayerPrefs.SetInt ("s2buyCount14", int.Parse (strList[153]));//parameters
				PlayerPrefs.SetInt ("s2buyCount15", int.Parse (strList[154]));//parameters
				PlayerPrefs.SetInt ("s2buyCount16", int.Parse (strList[155]));//parameters
				PlayerPrefs.SetInt ("s2buyCount17", int.Parse (strList[156]));//parameters
				PlayerPrefs.SetInt ("s2buyCount18", int.Parse (strList[157]));//parameters
				PlayerPrefs.SetInt ("s2buyCount19", int.Parse (strList[158]));//parameters
				PlayerPrefs.SetInt ("s2buyCount20", int.Parse (strList[159]));//parameters
				PlayerPrefs.SetInt ("s2buyCount21", int.Parse (strList[160]));//parameters
				PlayerPrefs.SetInt ("s2buyCount22", int.Parse (strList[161]));//parameters
				PlayerPrefs.SetInt ("s2buyCount23", int.Parse (strList[162]));//parameters
				PlayerPrefs.SetInt ("s2buyCount24", int.Parse (strList[163]));//parameters
				PlayerPrefs.SetInt ("s2buyCount25", int.Parse (strList[164]));//parameters
				PlayerPrefs.SetInt ("s2buyCount26", int.Parse (strList[165]));//parameters
				
				PlayerPrefs.SetInt ("s2tuto", int.Parse (strList[166]));//parameters
			}
		}
	}

	/// <summary>
	/// Writes 30 consecutive fields of strList, starting at index, to the keys prefix plus 0 to 29
	/// plus suffix. For example, index 17 with prefix inven writes strList[17] to strList[46] into
	/// inven0 to inven29. strList must hold at least index plus 30 fields, or the access throws.
	/// </summary>
	public void SetIndex_Data(int index, string prefix, string suffix = null){
		for (int i = 0; i < 30; ++i)
		{
			PlayerPrefs.SetInt (prefix + i + suffix, int.Parse (strList [index + i]));//parameters
		}
	}
	
	/// <summary>
	/// The data is stored in strSaveData before the slot is opened, because SavedGameOpened writes
	/// it later from that field. When the user is not signed in the save fails.
	/// </summary>
	public void SaveToCloud(string filename, string _data)
	{
		strSaveData = _data;
		setTextLog ("save_ 0");
		if (Social.Active.localUser.authenticated)
		{
			setTextLog ("save_ 1");
			Debug.Log("Saving progress to the cloud...");
			// Set before opening, since SavedGameOpened reads it only when the open completes.
			mSaving = true;

			// A null name shows a picker of up to 4 slots with create and delete allowed, and the
			// choice arrives in SavedGameSelected; otherwise the named slot opens directly, with
			// conflicts resolved by the longest playtime.
			if (filename == null)
			{
				((PlayGamesPlatform)Social.Active).SavedGame.ShowSelectSavedGameUI(
					"Save game progress",
					4,
					true,
					true,
					SavedGameSelected
				);
				setTextLog ("save_ 1 noname");
			}
			else
			{
				((PlayGamesPlatform)Social.Active).SavedGame.OpenWithAutomaticConflictResolution(
					filename,
					DataSource.ReadCacheOrNetwork,
					ConflictResolutionStrategy.UseLongestPlaytime,
					SavedGameOpened
				);
				setTextLog ("save_ 1 name");
			}
		}
		else
		{
			// save_state becomes -1 while mSaving keeps its previous value.
			save_state = -1;
			strSaveLoadInfo = "Failed to save!!";
		}
	}
	
	/// <summary>
	/// Always opens the fixed save_data slot and does not check sign-in itself; the result flows
	/// through SavedGameOpened, ReadBinaryData, SavedGameLoaded and ProcessCloudData to the stored
	/// callback.
	/// </summary>
	public void LoadFromCloud(System.Action<string> callback)
	{
		// Clearing mSaving makes SavedGameOpened read instead of write; the callback is stored
		// first because it is only called at the end of that chain.
		mSaving = false;
		load_callback = callback;
			((PlayGamesPlatform)Social.Active).SavedGame.OpenWithAutomaticConflictResolution(
				"save_data",
				DataSource.ReadCacheOrNetwork,
				ConflictResolutionStrategy.UseLongestPlaytime,
				SavedGameOpened
			);
	}
	
	/// <summary>
	/// Handles the picker result. For a save, a slot without a name gets one from the current time,
	/// save followed by the 64-bit value from DateTime.ToBinary; for a load, the name is used as it
	/// comes.
	/// </summary>
	public void SavedGameSelected(SelectUIStatus status, ISavedGameMetadata game)
	{
		if (status == SelectUIStatus.SavedGameSelected)
		{
			string filename = game.Filename;
			if (mSaving)
			{
				if (filename == null || filename.Length == 0)
					filename = "save" + DateTime.Now.ToBinary();
			}
			
			setTextLog ("save_ 6 1");
			((PlayGamesPlatform)Social.Active).SavedGame.OpenWithAutomaticConflictResolution(
				filename,
				DataSource.ReadCacheOrNetwork,
				ConflictResolutionStrategy.UseLongestPlaytime,
				SavedGameOpened
			);
			setTextLog ("save_ 6 2");
		}
		else
		{
			// Any status other than a selection, including backing out of the picker, marks both
			// states as failed.
			setTextLog ("save_ 6 err");
			Debug.LogWarning("Error selecting save game: "+status);
			load_state = -1;
			save_state = -1;
			
			strSaveLoadInfo = "Failed to save!!";
		}
	}
	
	/// <summary>
	/// Second step of both save and load, and mSaving picks the branch.
	/// </summary>
	public void SavedGameOpened(SavedGameRequestStatus status, ISavedGameMetadata game)
	{
		if (status == SavedGameRequestStatus.Success)
		{
			if (mSaving)
			{
				// Captures the full screen as the cover image; ReadPixels copies from the active
				// render target, and the texture is destroyed right after PNG encoding.
				Texture2D captureTexture = new Texture2D(Screen.width, Screen.height);
				captureTexture.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
				captureTexture.Apply();

				Debug.Log("Captured screen: "+captureTexture);
				byte[] image = captureTexture != null ? captureTexture.EncodeToPNG() : null;
				Destroy(captureTexture);
				
				Debug.Log("Saving to "+game);
				setTextLog ("save_ 7 1");
				// The bytes come from strSaveData as set by SaveToCloud, encoded with
				// Encoding.Default to match the decode in ProcessCloudData.
				byte[] myData = System.Text.Encoding.Default.GetBytes(strSaveData);
				
				TimeSpan playedTime = new TimeSpan(TimeSpan.MaxValue.Ticks);
				
				setTextLog ("save_ 7 2");
				SavedGameMetadataUpdate.Builder builder = new SavedGameMetadataUpdate.Builder()
					.WithUpdatedPlayedTime(playedTime)
						.WithUpdatedDescription("Saved Game at " + DateTime.Now);
				if (image != null)
				{
					Debug.Log("Save image of len "+image.Length);
					builder = builder.WithUpdatedPngCoverImage(image);
				}
				else
				{
					Debug.Log("No image avail");
				}
				
				// Slot, metadata and bytes go to CommitUpdate together, and SavedGameWritten
				// receives the outcome.
				SavedGameMetadataUpdate updatedMetadata = builder.Build();
				
				((PlayGamesPlatform)Social.Active).SavedGame.CommitUpdate(
					game, 
					updatedMetadata, 
					myData, 
					SavedGameWritten
				);
			}
			else
			{
				((PlayGamesPlatform)Social.Active).SavedGame.ReadBinaryData(game, SavedGameLoaded);
			}
		}
		else
		{
			// Open failures in either direction set both states to -1 and the save failure text;
			// during a load the loading coroutine shows its own failure string instead.
			Debug.LogWarning("Error opening game: "+status);
			setTextLog("fail: " + status);
			load_state = -1;
			save_state = -1;
			
			strSaveLoadInfo = "Failed to save!!";
		}
	}
	
	/// <summary>
	/// Final step of a save. A 0 makes Update_saving_label blink the saved text and close the
	/// dialog; a -1 makes it blink the failure text and only hide the bar.
	/// </summary>
	public void SavedGameWritten(SavedGameRequestStatus status, ISavedGameMetadata game)
	{
		if (status == SavedGameRequestStatus.Success)
		{
			Debug.Log("Game "+game.Description+" written");
			setTextLog ("save_ 9 success");
			save_state = 0;

			strSaveLoadInfo = "Saved!!";
		}
		else
		{
			Debug.LogWarning("Error saving game: "+status);
			setTextLog ("save_ 9 err");
			save_state = -1;
			
			strSaveLoadInfo = "Failed to save!!";
		}
	}
	
	/// <summary>
	/// Final read step: success passes the bytes on, and failure sets load_state to -1.
	/// </summary>
	public void SavedGameLoaded(SavedGameRequestStatus status, byte[] data)
	{
		if (status == SavedGameRequestStatus.Success)
		{
			Debug.Log("SaveGameLoaded, success=" + status);

			ProcessCloudData(data);
		}
		else
		{
			setTextLog ("load_ 9 fail");
			Debug.LogWarning("Error reading game: "+status);
			load_state = -1;
			strSaveLoadInfo = "Failed to load!!";
		}
	}
	
	/// <summary>
	/// Null bytes count as a failure. Otherwise the bytes are decoded and handed to load_callback
	/// if one is set, and that callback alone decides load_state.
	/// </summary>
	private void ProcessCloudData(byte[] cloudData)
	{
		if (cloudData == null) {
			Debug.Log ("No data saved to the cloud yet...");
			load_state = -1;
			strSaveLoadInfo = "Failed to load!!";
			return;
		}else{
			if (load_callback != null)
			{
				load_callback(System.Text.Encoding.Default.GetString(cloudData));
			}
		}
	}

	//저장
	public void Btn_Cloud_Save(){
		// Opens the dialog with scale and fade tweens; setting blLoadInfo is what allows
		// _Test_SaveToCloud to run.
		goSaveLoadInfo.GetComponent<TweenScale>().PlayForward();
		goBlack.GetComponent<TweenAlpha> ().PlayForward ();
		blLoadInfo = true;
	}

	public void Btn_Save_Cancel(){
		// Reverses both tweens and clears blLoadInfo; the success branches of the label coroutines
		// call this to close the dialog.
		goSaveLoadInfo.GetComponent<TweenScale>().PlayReverse();
		goBlack.GetComponent<TweenAlpha> ().PlayReverse ();
		blLoadInfo = false;
	}

	/// <summary>
	/// Current status text, read only by SaveLoadInfo; the two Update_ label coroutines use their
	/// own fixed strings.
	/// </summary>
	string strSaveLoadInfo;
	public GameObject goSaveLoadInfo;
	public GameObject goBlack;
	public bool blLoadInfo;
	public GameObject goSaveLoadBar;
	/// <summary>
	/// Animates dots while either state is 1, then blinks strSaveLoadInfo twice over two seconds
	/// and closes the dialog whatever the outcome; the loop also ends if goSaveLoadBar is
	/// deactivated elsewhere.
	/// </summary>
	IEnumerator SaveLoadInfo(){
		goSaveLoadBar.SetActive (true);
		UILabel lbSaveLoadInfo = goSaveLoadBar.GetComponentInChildren<UILabel> ();
		while (goSaveLoadBar.activeSelf) {
			if (save_state == 1 || load_state == 1) {
				lbSaveLoadInfo.text = strSaveLoadInfo + ".";
				yield return new WaitForSeconds (0.5f);
				lbSaveLoadInfo.text = strSaveLoadInfo + "..";
				yield return new WaitForSeconds (0.5f);
				lbSaveLoadInfo.text = strSaveLoadInfo + "...";
				yield return new WaitForSeconds (0.5f);
			} else {
				lbSaveLoadInfo.text = strSaveLoadInfo;
				yield return new WaitForSeconds (0.5f);
				lbSaveLoadInfo.text = "";
				yield return new WaitForSeconds (0.5f);
				lbSaveLoadInfo.text = strSaveLoadInfo;
				yield return new WaitForSeconds (0.5f);
				lbSaveLoadInfo.text = "";
				yield return new WaitForSeconds (0.5f);
				
				goSaveLoadBar.SetActive (false);
				Btn_Save_Cancel ();
					break;
			}
		}
	}

	/// <summary>
	/// Each dot cycle takes 1.5 seconds, so a state change can be noticed up to that late, and the
	/// result blink takes 2 seconds. Success closes the dialog through Btn_Save_Cancel, while
	/// failure only hides the bar and leaves blLoadInfo set.
	/// </summary>
	IEnumerator Update_saving_label(){
		string str_saving = "Saving";
		string str_saved = "Saved!!";
		string str_failed = "Failed to save!!";
		goSaveLoadBar.SetActive (true);
		UILabel lbSaveLoadInfo = goSaveLoadBar.GetComponentInChildren<UILabel> ();
		while (true) {
			if (save_state == 1) {
				lbSaveLoadInfo.text = str_saving + ".";
				yield return new WaitForSeconds (0.5f);
				lbSaveLoadInfo.text = str_saving + "..";
				yield return new WaitForSeconds (0.5f);
				lbSaveLoadInfo.text = str_saving + "...";
				yield return new WaitForSeconds (0.5f);
			} else {
				// Any value other than 1 and 0, not only -1, takes the failure branch.
				if (save_state == 0) {
					lbSaveLoadInfo.text = str_saved;
					yield return new WaitForSeconds (0.5f);
					lbSaveLoadInfo.text = "";
					yield return new WaitForSeconds (0.5f);
					lbSaveLoadInfo.text = str_saved;
					yield return new WaitForSeconds (0.5f);
					lbSaveLoadInfo.text = "";
					yield return new WaitForSeconds (0.5f);
					
					goSaveLoadBar.SetActive (false);
					Btn_Save_Cancel ();
					break;
				} else {
					lbSaveLoadInfo.text = str_failed;
					yield return new WaitForSeconds (0.5f);
					lbSaveLoadInfo.text = "";
					yield return new WaitForSeconds (0.5f);
					lbSaveLoadInfo.text = str_failed;
					yield return new WaitForSeconds (0.5f);
					lbSaveLoadInfo.text = "";
					yield return new WaitForSeconds (0.5f);
					
					goSaveLoadBar.SetActive (false);
					break;
				}
			}
		}
	}
	
	/// <summary>
	/// Same timing and branches as Update_saving_label, driven by load_state; only the success
	/// branch closes the dialog.
	/// </summary>
	IEnumerator Update_loading_label(){
		string str_loading = "Loading";
		string str_loaded = "Loaded!!";
		string str_failed = "Failed to load!!";
		goSaveLoadBar.SetActive (true);
		UILabel lbSaveLoadInfo = goSaveLoadBar.GetComponentInChildren<UILabel> ();
		while (true) {
			if (load_state == 1) {
				lbSaveLoadInfo.text = str_loading + ".";
				yield return new WaitForSeconds (0.5f);
				lbSaveLoadInfo.text = str_loading + "..";
				yield return new WaitForSeconds (0.5f);
				lbSaveLoadInfo.text = str_loading + "...";
				yield return new WaitForSeconds (0.5f);
			} else {
				if (load_state == 0) {
					lbSaveLoadInfo.text = str_loaded;
					yield return new WaitForSeconds (0.5f);
					lbSaveLoadInfo.text = "";
					yield return new WaitForSeconds (0.5f);
					lbSaveLoadInfo.text = str_loaded;
					yield return new WaitForSeconds (0.5f);
					lbSaveLoadInfo.text = "";
					yield return new WaitForSeconds (0.5f);
					
					goSaveLoadBar.SetActive (false);
					Btn_Save_Cancel ();
					break;
				} else {
					lbSaveLoadInfo.text = str_failed;
					yield return new WaitForSeconds (0.5f);
					lbSaveLoadInfo.text = "";
					yield return new WaitForSeconds (0.5f);
					lbSaveLoadInfo.text = str_failed;
					yield return new WaitForSeconds (0.5f);
					lbSaveLoadInfo.text = "";
					yield return new WaitForSeconds (0.5f);
					
					goSaveLoadBar.SetActive (false);
					break;
				}
			}
		}
	}

	/// <summary>
	/// Reports each achievement whose threshold the current Cs_Main counters reach, at 100 percent
	/// and with no callback. The checks are independent, so lower tiers are reported again on each
	/// call; level 60, for example, reports the 5, 10 and 50 tiers.
	/// </summary>
	void LoadAchievement(){
		if(Cs_Main.instance.inLv >= 5){
			Social.ReportProgress ("ACHIEVEMENT_ID_LEVEL_5", 100.0f, null);
		}
		if(Cs_Main.instance.inLv >= 10){
			Social.ReportProgress ("ACHIEVEMENT_ID_LEVEL_10", 100.0f, null);
		}
		if(Cs_Main.instance.inLv >= 50){
			Social.ReportProgress ("ACHIEVEMENT_ID_LEVEL_50", 100.0f, null);
		}
		if(Cs_Main.instance.inLv >= 100){
			Social.ReportProgress ("ACHIEVEMENT_ID_LEVEL_100", 100.0f, null);
		}
		// Same pattern for inNewTop, with thresholds 5, 10, 20 and 30.
		if(Cs_Main.instance.inNewTop >= 5){
			Social.ReportProgress ("ACHIEVEMENT_ID_NEW_TOP_5", 100.0f, null);
		}
		if(Cs_Main.instance.inNewTop >= 10){
			Social.ReportProgress ("ACHIEVEMENT_ID_NEW_TOP_10", 100.0f, null);
		}
		if(Cs_Main.instance.inNewTop >= 20){
			Social.ReportProgress ("ACHIEVEMENT_ID_NEW_TOP_20", 100.0f, null);
		}
		if(Cs_Main.instance.inNewTop >= 30){
			Social.ReportProgress ("ACHIEVEMENT_ID_NEW_TOP_30", 100.0f, null);
		}
		// Purchases count as inBuy plus Total_buyCount(); with 30 and 25, the sum of 55 reaches
		// only the 50 tier.
		if(Cs_Main.instance.inBuy + Cs_Main.instance.Total_buyCount()>= 50){
			Social.ReportProgress ("ACHIEVEMENT_ID_BUY_50", 100.0f, null);
		}
		if(Cs_Main.instance.inBuy + Cs_Main.instance.Total_buyCount()>= 100){
			Social.ReportProgress ("ACHIEVEMENT_ID_BUY_100", 100.0f, null);
		}
		if(Cs_Main.instance.inBuy + Cs_Main.instance.Total_buyCount()>= 500){
			Social.ReportProgress ("ACHIEVEMENT_ID_BUY_500", 100.0f, null);
		}
		if(Cs_Main.instance.inBuy + Cs_Main.instance.Total_buyCount()>= 1000){
			Social.ReportProgress ("ACHIEVEMENT_ID_BUY_1000", 100.0f, null);
		}
		// inOpenTop tiers are 50, 100, 500 and 1000, and inGoldenTop below uses 10, 50, 100 and
		// 500.
		if(Cs_Main.instance.inOpenTop >= 50){
			Social.ReportProgress ("ACHIEVEMENT_ID_OPEN_TOP_50", 100.0f, null);
		}
		if(Cs_Main.instance.inOpenTop >= 100){
			Social.ReportProgress ("ACHIEVEMENT_ID_OPEN_TOP_100", 100.0f, null);
		}
		if(Cs_Main.instance.inOpenTop >= 500){
			Social.ReportProgress ("ACHIEVEMENT_ID_OPEN_TOP_500", 100.0f, null);
		}
		if(Cs_Main.instance.inOpenTop >= 1000){
			Social.ReportProgress ("ACHIEVEMENT_ID_OPEN_TOP_1000", 100.0f, null);
		}
		if(Cs_Main.instance.inGoldenTop >= 10){
			Social.ReportProgress ("ACHIEVEMENT_ID_GOLDEN_TOP_10", 100.0f, null);
		}
		if(Cs_Main.instance.inGoldenTop >= 50){
			Social.ReportProgress ("ACHIEVEMENT_ID_GOLDEN_TOP_50", 100.0f, null);
		}
		if(Cs_Main.instance.inGoldenTop >= 100){
			Social.ReportProgress ("ACHIEVEMENT_ID_GOLDEN_TOP_100", 100.0f, null);
		}
		if(Cs_Main.instance.inGoldenTop >= 500){
			Social.ReportProgress ("ACHIEVEMENT_ID_GOLDEN_TOP_500", 100.0f, null);
		}
	}

}
