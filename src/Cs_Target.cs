/*
 * Moves this object along an ellipse each frame, its angle advancing by eventSpeed per second. The
 * ellipse has a horizontal radius of 0.55 and is centred at y 0.19 with a vertical radius of 0.35,
 * or at y -0.45 with 0.37 during a drop stage.
 */
using UnityEngine;

public class Cs_Target : MonoBehaviour
{
    private float TargetPos;

    void Start()
    {
        TargetPos = 1.5f;
    }

    void Update()
    {
        TargetPos += Time.deltaTime * Cs_EventTarget.instance.eventSpeed;

        float x = Mathf.Cos(TargetPos - 1.0f) * -0.55f;
        float y;
        if (Cs_Stage2.instance.blInDropStage == false)
        {
            y = Mathf.Sin(TargetPos - 1.0f) * 0.35f + 0.19f;
        }
        else
        {
            y = Mathf.Sin(TargetPos - 1.0f) * 0.37f + -0.45f;
        }
        float z = 0.0f;

        transform.position = new Vector3(x, y, z);
    }
}
