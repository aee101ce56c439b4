/*
 * Tweens the Slider on the same object between from and to, setting value = from × (1 − factor) +
 * to × factor on each update. Reads go to the live slider value, so Begin and
 * SetStartToCurrentValue start from wherever the slider currently sits.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Slider))]
public class TweenSlider : UITweener
{
    public float from = 0;

    //Value to Change
    public float to = 1;

    //cachedValue
    private float cachedValue = 0;

    private Slider targetSlider = null;

    /// <summary>
    /// Found lazily and cached. If no Slider is found, the tween disables itself and returns null.
    /// </summary>
    public Slider TargetSlider
    {
        get
        {
            if (targetSlider == null)
            {
                targetSlider = this.GetComponent<Slider>();
                if (targetSlider == null)
                {
                    this.enabled = false;
                }
            }
            return targetSlider;
        }
    }

    /// <summary>
    /// Reads 0 when there is no slider. Writes go straight to the slider, which applies its own
    /// min, max and whole-number rules.
    /// </summary>
    public float value
    {
        get
        {
            float val = 0f;
            if (TargetSlider != null)
            {
                val = TargetSlider.value;
            }
            return val;
        }
        set
        {
            TargetSlider.value = value;
            cachedValue = value;
        }
    }

    protected override void OnUpdate(float factor, bool isFinished)
    {
        this.value = from * (1f - factor) + to * factor;
    }

    /// <summary>
    /// Starts from the slider's current value and ends at targetVolume; a slider at 0.2 tweened to
    /// 1 reaches 0.6 halfway through.
    /// </summary>
    static public TweenSlider Begin(GameObject go, float duration, float targetVolume)
    {
        TweenSlider comp = UITweener.Begin<TweenSlider>(go, duration);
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
