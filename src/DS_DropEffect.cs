/*
 * Waits 1.5 s, then fades the sprite's alpha by 1.5 per second, about 0.67 s from 1 to below 0,
 * and destroys the object.
 */
using UnityEngine;
using System.Collections;

public class DS_DropEffect : MonoBehaviour
{
    bool OnVanish = false;
    float fAlpha = 1.0f;
    float fSpeed = 1.5f;

    // Use this for initialization
    IEnumerator Start()
    {
        yield return new WaitForSeconds(1.5f);
        OnVanish = true;
    }

    // Update is called once per frame
    void Update()
    {
        if (OnVanish)
        {
            GetComponent<UISprite>().color = new Color(1f, 1f, 1f, fAlpha);
            fAlpha -= Time.deltaTime * fSpeed;
            if (fAlpha < 0f)
            {
                Destroy(gameObject);
            }
        }
    }
}
