/*
 * Counts the number shown in a Text component from one value to another. Each update interpolates
 * linearly in double precision and writes the result as a whole number. Reads parse the Text back,
 * so a tween starts from whatever number is currently displayed.
 */
using UnityEngine;
using UnityEngine.UI;


[RequireComponent(typeof(Text))]
public class TweenValue : UITweener
{

    public double from;
    public double to;
    double cachedValue;

    private Text targetText = null;

    public Text TargetText
    {
        get {
            if (targetText == null)
            {
                targetText = this.GetComponent<Text>();
                targetText = this.GetComponent<Text>();
                if (targetText == null)
                {
                    this.enabled = false;
                }
            }
            return targetText;
        } 
    }

    /// <summary>
    /// Text that does not parse as a double reads as 0, and so does a missing Text.
    /// </summary>
    public double value
    {
        get {
            double val = 0;
            if (TargetText != null)
            {
                double.TryParse(TargetText.text, out val);
            }
            return val;
        }
        set
        {
            // The cast to long truncates toward zero: 12.9 shows as 12 and -3.7 as -3.
            TargetText.text = ((long)value).ToString();
            cachedValue = value;
        }
    }

    protected override void OnUpdate(float factor, bool isFinished)
    {
        // From 100 to 250 at factor 0.5 gives 175.
        value = (from * (1f - factor)) + (to * factor);
    }

    /// <summary>
    /// The start is the number currently displayed, so a Text showing "40" tweened to 100 shows 70
    /// halfway through.
    /// </summary>
    static public TweenValue Begin(GameObject go, float duration, float targetVolume)
    {
        TweenValue comp = UITweener.Begin<TweenValue>(go, duration);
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
