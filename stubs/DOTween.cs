// Stand-in for DOTween (DG.Tweening): linear tweens over game time, advanced by the engine stand-in's steps, that end
// exactly on their end value.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening;

public class Tweener
{
    float from;
    readonly float to, duration;
    readonly Action<float> set;
    int steps;

    internal Tweener(float from, float to, float duration, Action<float> set)
    {
        (this.from, this.to, this.duration, this.set) = (from, to, duration, set);
        Engine.tickers.Add(Tick);
    }

    bool Tick()
    {
        float p = ++steps * Time.deltaTime / duration;
        set(p > 0.999f ? to : from + (to - from) * p);
        return p <= 0.999f;
    }

    /// <summary>Starts the tween from this value at once.</summary>
    public Tweener From(float value)
    {
        from = value;
        set(value);
        return this;
    }
}

public static class ShortcutExtensions
{
    public static Tweener DOValue(this Slider s, float end, float duration) => new(s.value, end, duration, v => s.value = v);
    public static Tweener DOFade(this CanvasGroup g, float end, float duration) => new(g.alpha, end, duration, v => g.alpha = v);
    public static Tweener DOFillAmount(this Image i, float end, float duration) => new(i.fillAmount, end, duration, v => i.fillAmount = v);

    public static Tweener DOLocalMove(this Transform t, Vector3 end, float duration)
    {
        var start = t.localPosition;
        return new(0, 1, duration, p => t.localPosition = p == 1 ? end : Vector3.Lerp(start, end, p));
    }
}
