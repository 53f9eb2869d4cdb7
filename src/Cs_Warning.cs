/*
 * Singleton popup that shows a short message chosen by index. Warning sets the label, plays the
 * alpha and scale tweens forward, holds for 0.4 seconds, then plays them in reverse. blWarning is
 * true only during that hold.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Cs_Warning : MonoBehaviour
{
    public static Cs_Warning instance;

    public UILabel lbMessage;

    public bool blWarning;

    private void Awake()
    {
        // Each Awake overwrites the static field, so the last instance to wake is the one callers
        // reach.
        instance = this;
    }

    public IEnumerator Warning(int i)
    {
        lbMessage.text = Set_Warning(i);
        blWarning = true;

        gameObject.GetComponent<TweenAlpha>().ResetToBeginning();
        gameObject.GetComponent<TweenScale>().ResetToBeginning();
        gameObject.GetComponent<TweenAlpha>().PlayForward();
        gameObject.GetComponent<TweenScale>().PlayForward();
        yield return new WaitForSeconds(0.4f);
        gameObject.GetComponent<TweenAlpha>().PlayReverse();
        gameObject.GetComponent<TweenScale>().PlayReverse();
        blWarning = false;
    }

    private string Set_Warning(int type)
    {
        // Indices 0 to 5 each map to a fixed message; any other index gives an empty label.
        if(type == 0)
        {
            return "No more space!";
        }
        else if(type == 1)
        {
            return "No more top!";
        }
        else if (type == 2)
        {
            return "Not enough Golden bell!";
        }
        else if (type == 3)
        {
            return "Not enough ticket!";
        }
        else if(type == 4)
        {
            return "Already using skill!";
        }
        else if (type == 5)
        {
            return "Not enough Gold!";
        }
        else
        {
            return string.Empty;
        }
    }
}
