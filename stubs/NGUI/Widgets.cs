// Stand-in for NGUI (outside code that can't be had): widgets, buttons, the grid and NGUITools.
// It draws nothing; widgets only hold what the scripts set (text, sprite name, colour, fill), and
// a widget whose Behaviour.enabled is false counts as not shown.
using UnityEngine;

/// <summary>Only held by the scripts; there are no sprites to look up.</summary>
public class UIAtlas : MonoBehaviour { }

public class UIWidget : MonoBehaviour
{
    public Color color = Color.white;
    public int width = 100;
    public int height = 100;

    public float alpha { get { return color.a; } set { color.a = value; } }
}

public class UILabel : UIWidget
{
    string mText = "";
    public int fontSize = 16;
    public string text { get { return mText; } set { mText = value ?? ""; } }
}

public class UISprite : UIWidget
{
    float mFill = 1f;
    public string spriteName;
    public bool applyGradient;
    public float fillAmount { get { return mFill; } set { mFill = Mathf.Clamp01(value); } }

    /// <summary>There is no art to measure, so the size stays as it is.</summary>
    public void MakePixelPerfect() { }
}

/// <summary>A disabled button (isEnabled false) has its BoxCollider off, so it takes no touches.
/// The colours are only held. onClick is what the scene wires to the button: it runs on a click
/// while the button is enabled.</summary>
public class UIButton : MonoBehaviour
{
    public Color defaultColor = Color.white;
    public Color hover = Color.white;
    public Color pressed = Color.gray;
    public Color disabledColor = Color.gray;
    public System.Action onClick;

    public bool isEnabled
    {
        get { var c = GetComponent<Collider>(); return enabled && (c == null || c.enabled); }
        set { var c = GetComponent<Collider>(); if (c != null) c.enabled = value; else enabled = value; }
    }

    void OnClick() { if (isEnabled && onClick != null) onClick(); }
}

/// <summary>Lays the active children out in child order: the first at local (0,0), x growing right
/// by cellWidth, rows growing down by cellHeight, maxPerLine to a row (0: one row). Done at Start
/// and on Reposition.</summary>
public class UIGrid : MonoBehaviour
{
    public float cellWidth = 150f;
    public float cellHeight = 150f;
    public int maxPerLine;

    void Start() { Reposition(); }

    public void Reposition()
    {
        int i = 0;
        for (int k = 0; k < transform.childCount; k++)
        {
            var t = transform.GetChild(k);
            if (!t.gameObject.activeSelf) continue;
            int col = maxPerLine > 0 ? i % maxPerLine : i, row = maxPerLine > 0 ? i / maxPerLine : 0;
            t.localPosition = new Vector3(col * cellWidth, -row * cellHeight, t.localPosition.z);
            i++;
        }
    }
}

public static class NGUITools
{
    /// <summary>The first enabled camera of an active object whose cullingMask includes the layer.</summary>
    public static Camera FindCameraForLayer(int layer)
    {
        foreach (var go in Engine.SceneObjects())
        {
            var cam = go.GetComponent<Camera>();
            if (cam != null && cam.enabled && (cam.cullingMask & (1 << layer)) != 0) return cam;
        }
        return null;
    }
}
