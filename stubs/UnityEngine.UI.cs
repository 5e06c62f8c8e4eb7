// Stand-in for Unity's UI package (UnityEngine.UI), not Unity itself: the slider and image values the game's UI sets.
using System;

namespace UnityEngine.UI;

public class Slider : Behaviour
{
    public float minValue, maxValue = 1;
    [SerializeField] float current;

    public float value
    {
        get => current;
        set => current = Math.Clamp(value, minValue, maxValue);
    }
}

public class Image : Behaviour
{
    [SerializeField] float fill = 1;

    public float fillAmount
    {
        get => fill;
        set => fill = Math.Clamp(value, 0, 1);
    }
}
