// The scene files' part: small builders for the objects the scenes are made of. Positions are
// NGUI pixels under the UI root; the art is a blank placeholder (sprites only carry their names).
using UnityEngine;

static class Kit
{
    public const int UILayer = 5;

    public static GameObject Go(string name, Transform parent, float x = 0, float y = 0, bool active = true)
    {
        var go = new GameObject(name) { layer = UILayer };
        if (parent != null) go.transform.SetParent(parent, false);
        go.transform.localPosition = new Vector3(x, y, 0);
        if (!active) go.SetActive(false);
        return go;
    }

    public static T Add<T>(GameObject go) where T : Component, new() { return go.AddComponent<T>(); }

    public static UILabel Label(string name, Transform parent, float x = 0, float y = 0, string text = "")
    {
        var l = Add<UILabel>(Go(name, parent, x, y));
        l.text = text;
        return l;
    }

    public static UISprite Sprite(string name, Transform parent, float x = 0, float y = 0, string sprite = "", bool enabled = true)
    {
        var s = Add<UISprite>(Go(name, parent, x, y));
        s.spriteName = sprite;
        s.enabled = enabled;
        return s;
    }

    /// <summary>A touchable box (NGUI's collider), in pixels.</summary>
    public static BoxCollider Box(GameObject go, float w, float h, string tag = null)
    {
        var b = Add<BoxCollider>(go);
        b.size = new Vector3(w, h, 0);
        if (tag != null) go.tag = tag;
        return b;
    }

    /// <summary>A button: sprite, NGUI button and collider.</summary>
    public static GameObject Button(string name, Transform parent, float x, float y, float w = 160, float h = 80)
    {
        var go = Go(name, parent, x, y);
        Add<UISprite>(go).spriteName = name;
        Add<UIButton>(go);
        Box(go, w, h);
        return go;
    }

    /// <summary>A popup that opens with TweenScale.PlayForward from scale 0 and closes with PlayReverse.</summary>
    public static GameObject TweenPanel(string name, Transform parent)
    {
        var go = Go(name, parent);
        go.transform.localScale = Vector3.zero;
        var t = Add<TweenScale>(go);
        t.from = Vector3.zero;
        t.to = Vector3.one;
        t.duration = 0.2f;
        t.enabled = false;
        return go;
    }

    /// <summary>A popup that SetActive opens and closes.</summary>
    public static GameObject Popup(string name, Transform parent) { return Go(name, parent, 0, 0, false); }

    /// <summary>The dark backdrop behind popups: TweenAlpha from 0 to 0.7.</summary>
    public static GameObject Black(string name, Transform parent)
    {
        var go = Go(name, parent);
        var s = Add<UISprite>(go);
        s.spriteName = "black";
        s.color = new Color(0, 0, 0, 0);
        var t = Add<TweenAlpha>(go);
        t.from = 0f;
        t.to = 0.7f;
        t.duration = 0.2f;
        t.enabled = false;
        return go;
    }

    /// <summary>A short pulse a script replays (ResetToBeginning, PlayForward).</summary>
    public static T Pulse<T>(T c) where T : Component
    {
        var t = Add<TweenScale>(c.gameObject);
        t.from = Vector3.one * 1.2f;
        t.to = Vector3.one;
        t.duration = 0.2f;
        t.enabled = false;
        return c;
    }

    /// <summary>Fade in and rise: the payout label over a returning top and the damage numbers.</summary>
    public static UILabel RiseLabel(string name, Transform parent, bool active)
    {
        var l = Label(name, parent);
        var a = Add<TweenAlpha>(l.gameObject);
        a.from = 1f;
        a.to = 0f;
        a.duration = 0.8f;
        a.enabled = false;
        var p = Add<TweenPosition>(l.gameObject);
        p.from = new Vector3(0, 60, 0);
        p.to = new Vector3(0, 120, 0);
        p.duration = 0.8f;
        p.enabled = false;
        if (!active) l.gameObject.SetActive(false);
        return l;
    }

    public static ParticleSystem Particles(string name, Transform parent) { return Add<ParticleSystem>(Go(name, parent)); }

    /// <summary>An asset kept out of the scene; Instantiate copies it in.</summary>
    public static GameObject Prefab(string name) { return Engine.MakePrefab(Go(name, null)); }
}
