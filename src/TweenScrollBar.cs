/*
 * Tweens the horizontal scrollbar of the ScrollRect on this object between from and to, setting
 * value = from × (1 − factor) + to × factor on each update. The scrollbar is looked up lazily, and
 * the component disables itself when the ScrollRect has none.
 */
using UnityEngine;
using UnityEngine.UI;

public class TweenScrollBar : UITweener
{
    public float from = 0;

    //Value to Change
    public float to = 1;

    //cachedValue
    private float cachedValue = 0;

    private Scrollbar scrollBar = null;

    /// <summary>
    /// Cached after the first lookup; this object needs a ScrollRect.
    /// </summary>
    public UnityEngine.UI.Scrollbar ScrollBar
    {
        get
        {
            if (scrollBar == null)
            {
                scrollBar = this.GetComponent<ScrollRect>().horizontalScrollbar;
                if (scrollBar == null)
                {
                    this.enabled = false;
                }
            }
            return scrollBar;
        }
    }

    /// <summary>
    /// The getter returns the last value written, which starts at 0, not the scrollbar's live
    /// position. Begin therefore starts from the last tweened value.
    /// </summary>
    public float value
    {
        get
        {
            return cachedValue;
        }
        set
        {
            ScrollBar.value = value;
            cachedValue = value;
        }
    }

    protected override void OnUpdate(float factor, bool isFinished)
    {
        // Linear mix: factor 0.25 with from 0 and to 1 gives 0.25.
        this.value = from * (1f - factor) + to * factor;
    }

    /// <summary>
    /// targetVolume is the end value of the tween.
    /// </summary>
    static public TweenScrollBar Begin(GameObject go, float duration, float targetVolume)
    {
        TweenScrollBar comp = UITweener.Begin<TweenScrollBar>(go, duration);
        comp.from = comp.value;
        comp.to = targetVolume;
        return comp;
    }

    public override void SetStartToCurrentValue()
    {
        from = value;
    }

    public override void SetEndToCurrentValue()
    {
        to = value;
    }
}
