/*
 * Shows a promotional banner scene. Outside Korean system language it hides the Korean image. It
 * enables its two buttons after 0.8 seconds. One button opens a store page and logs a Firebase
 * event, and the other moves on to scene 2.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using Firebase.Analytics;

public class Cs_Inhouse : MonoBehaviour
{

    //타이틀 배너 파싱용 스트링
    public const string title_banner_firebase = "btn_title_inhouse_banner_buzzstep";
    public const string title_banner_url_and = "https://play.google.com/store/apps/details?id=com.brivevik.buzzstep";
    public const string title_banner_url_ios = "";

    public GameObject img_ko;
    public UIButton btnLink;
    public UIButton btnClose;
    public bool bClosed = false;

    public GameObject obj_inhouse;

    public void onClick_inhouse()
    {
        // The Android store link opens on every platform. Logging is wrapped in a try block so
        // that an analytics error is only logged.
        Application.OpenURL(title_banner_url_and);
        try
        {
            FirebaseAnalytics.LogEvent(title_banner_firebase);
        }
        catch (System.Exception err)
        {
            Debug.Log(err.ToString());
        }
    }

    //인하우스 닫기
    public void onClick_close()
    {
        bClosed = true;
        // Loads the scene at build index 2.
        SceneManager.LoadScene(2);
    }

    IEnumerator Start()
    {

        if (Application.systemLanguage != SystemLanguage.Korean)
        { if (img_ko.activeSelf) { img_ko.SetActive(false); } }
        // The link and close buttons are enabled only after this wait.
        yield return new WaitForSeconds(0.8f);
        btnLink.enabled = true;
        btnClose.enabled = true;
    }

    void Update()
    {

    }

}
