using UnityEngine;

/// <summary>
/// The option menu. It knows whether Google Play sign-in went through, and the back key closes it.
/// </summary>
public class Cs_Menu : MonoBehaviour
{
    public static Cs_Menu instance;

    public GameObject goPnMenu;
    public bool blGPGSLogin;

    void Awake()
    {
        instance = this;
    }

    public void Btn_Panel_Menu_Close()
    {
        goPnMenu.SetActive(false);
    }
}
