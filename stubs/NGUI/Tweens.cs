// Stand-in for NGUI (outside code that can't be had): the tweens. They draw nothing; they move a
// value (scale, position, alpha, colour, fill) from 'from' to 'to' over 'duration' seconds of game
// time. Behaviour.enabled means "playing": a tween in a scene plays when its object starts unless
// it is disabled, and its value is applied only while it plays, on ResetToBeginning and on Begin.
using System;
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
    public enum Style { Once, Loop, PingPong }

    public Style style = Style.Once;
    public float duration = 1f;
    public float delay;

    float factor;           // 0 at 'from', 1 at 'to'
    bool reversed;          // playing toward 'from'
    bool delayStarted;
    float playAt;

    /// <summary>Sets the value for a factor between 0 (from) and 1 (to).</summary>
    protected abstract void Apply(float t);

    void Update()
    {
        if (!delayStarted) { delayStarted = true; playAt = Time.time + delay; }
        if (Time.time < playAt - 0.001f) return;
        factor += (reversed ? -1f : 1f) * (duration > 0f ? Time.deltaTime / duration : 1f);
        if (style == Style.Loop && (factor > 1f || factor < 0f)) factor -= (float)Math.Floor(factor);
        else if (style == Style.PingPong && factor > 1f) { factor = 2f - factor; reversed = true; }
        else if (style == Style.PingPong && factor < 0f) { factor = -factor; reversed = false; }
        else if (style == Style.Once && (reversed ? factor <= 0f : factor >= 1f))
        {
            factor = reversed ? 0f : 1f;
            enabled = false;
        }
        Apply(Mathf.Clamp01(factor));
    }

    public void PlayForward() { reversed = false; enabled = true; }

    /// <summary>Plays back toward 'from' from wherever the tween is.</summary>
    public void PlayReverse() { reversed = true; enabled = true; }

    /// <summary>Back to the start of the current direction ('from' forward, 'to' in reverse), at once;
    /// the delay counts again.</summary>
    public void ResetToBeginning()
    {
        delayStarted = false;
        factor = reversed ? 1f : 0f;
        Apply(factor);
    }

    protected static T Get<T>(GameObject go) where T : UITweener, new()
    {
        var tw = go.GetComponent<T>();
        return tw != null ? tw : go.AddComponent<T>();
    }

    /// <summary>What Begin does once from and to are set: plays forward from the start; a duration
    /// of 0 or less sets the end value at once.</summary>
    protected void Restart(float seconds)
    {
        duration = seconds;
        reversed = false;
        ResetToBeginning();
        enabled = seconds > 0f;
        if (seconds <= 0f) { factor = 1f; Apply(1f); }
    }
}

public class TweenScale : UITweener
{
    public Vector3 from = Vector3.one, to = Vector3.one;
    protected override void Apply(float t) { transform.localScale = Vector3.Lerp(from, to, t); }
}

public class TweenPosition : UITweener
{
    public Vector3 from, to;
    protected override void Apply(float t) { transform.localPosition = Vector3.Lerp(from, to, t); }

    public static TweenPosition Begin(GameObject go, float duration, Vector3 pos)
    {
        var tw = Get<TweenPosition>(go);
        tw.from = go.transform.localPosition;
        tw.to = pos;
        tw.Restart(duration);
        return tw;
    }
}

public class TweenAlpha : UITweener
{
    public float from = 1f, to = 1f;
    protected override void Apply(float t)
    {
        var w = GetComponent<UIWidget>();
        if (w != null) w.alpha = from + (to - from) * t;
    }
}

public class TweenColor : UITweener
{
    public Color from = Color.white, to = Color.white;
    protected override void Apply(float t)
    {
        var w = GetComponent<UIWidget>();
        if (w != null) w.color = Color.Lerp(from, to, t);
    }
}

public class TweenFill : UITweener
{
    public float from = 1f, to = 1f;
    protected override void Apply(float t)
    {
        var s = GetComponent<UISprite>();
        if (s != null) s.fillAmount = from + (to - from) * t;
    }

    public static TweenFill Begin(GameObject go, float duration, float fill)
    {
        var tw = Get<TweenFill>(go);
        var s = go.GetComponent<UISprite>();
        tw.from = s != null ? s.fillAmount : 1f;
        tw.to = fill;
        tw.Restart(duration);
        return tw;
    }
}
