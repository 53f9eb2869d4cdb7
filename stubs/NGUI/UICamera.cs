// Stand-in for NGUI (outside code that can't be had): UICamera, the touch events NGUI's camera
// sends. It draws nothing. Put it on the UI camera's object; each frame it reads Input and
// raycasts (Physics.Raycast along the camera's ScreenPointToRay) onto the BoxColliders.
using UnityEngine;

/// <summary>A press sends OnPress(true) to the object hit; the release sends OnPress(false) to that
/// object and OnClick if the release is over it too and no tooltip was sent; a press held over the
/// same object for tooltipDelay seconds sends OnTooltip(true) once, in the last frame of that second.</summary>
public class UICamera : MonoBehaviour
{
    public float tooltipDelay = 1f;
    GameObject pressedObject;
    float pressTime;
    bool tooltipSent;

    void Update()
    {
        var cam = GetComponent<Camera>();
        if (cam == null || !cam.enabled) return;
        if (Input.GetMouseButtonDown(0))
        {
            pressedObject = Hit(cam);
            pressTime = Time.time;
            tooltipSent = false;
            if (pressedObject != null) pressedObject.SendMessage("OnPress", true);
        }
        else if (Input.GetMouseButton(0))
        {
            if (pressedObject != null && !tooltipSent && HeldFor() >= tooltipDelay - 0.001f && Hit(cam) == pressedObject)
            {
                tooltipSent = true;
                pressedObject.SendMessage("OnTooltip", true);
            }
        }
        else if (Input.GetMouseButtonUp(0) && pressedObject != null)
        {
            var go = pressedObject;
            pressedObject = null;
            go.SendMessage("OnPress", false);
            if (go != null && !tooltipSent && Hit(cam) == go) go.SendMessage("OnClick");
        }
    }

    /// <summary>Frames held times the frame time, the press frame included: 30 frames make 1 s.</summary>
    float HeldFor() { return Time.time - pressTime + Time.deltaTime; }

    static GameObject Hit(Camera cam)
    {
        RaycastHit hit;
        return Physics.Raycast(cam.ScreenPointToRay(Input.mousePosition), out hit, Mathf.Infinity) ? hit.collider.gameObject : null;
    }
}
