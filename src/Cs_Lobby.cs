/*
 * Shows the version label and blinks "TAP TO START" on and off every half second. Any frame in
 * which the primary mouse button or a touch is held loads the Main scene.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;

public class Cs_Lobby : MonoBehaviour
{

    public UILabel lbStartText;
    public UILabel lbVersionCode;

    void Start()
    {
        lbVersionCode.text = "ver " + Application.version;

        StartCoroutine("StartMessage");
	}

    IEnumerator StartMessage()
    {
        // Runs until the scene is unloaded, 0.5 seconds on and 0.5 seconds off.
        while (true)
        {
            lbStartText.text = "TAP TO START";
            yield return new WaitForSeconds(0.5f);
            lbStartText.text = string.Empty;
            yield return new WaitForSeconds(0.5f);
        }
    }

    void Update()
    {
	    if(Input.GetMouseButton(0))
        {
            SceneManager.LoadScene("Main");
        }
	}
}
