/*
 * Drives one cell of a daily-bonus strip: it fills in the day label and the formatted amount, then
 * plays a staggered scale-in animation that depends on the day's state. setDayAndAmount sets the
 * texts. Each Set* method turns on one state child (previous, today, next or seventh day) and
 * restarts this object's TweenScale with a delay of (day - 1) * 0.1 seconds, so the cells appear
 * one after another. SetPreviousDay also animates its own child and a check mark.
 */
using NordaVel.Helpers;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class DailyBonusItem : MonoBehaviour
{
    public Text dayText;
    public Text ammountText;

    public GameObject goPreviousDay;
    public GameObject goToday;
    public GameObject goNextDay;
    public GameObject goSeventhDay;

    public GameObject Check;

    float bgAnimDuration = 0.3f;

	// Use this for initialization
	void Start ()
    {

	}
	
	// Update is called once per frame
	void Update ()
    {
	
	}

    /// <summary>
    /// Only the current day's texts are turned black; the other cells keep whatever colors the
    /// prefab gives them.
    /// </summary>
    public void setDayAndAmount(int day, long amt, int today)
    {
        if (day == today)
        {
            dayText.color = Color.black;
            ammountText.color = Color.black;
        }

        dayText.text = "DAY " +day;

        ammountText.text = NumberFormatter.FormatNumber(amt);
    }

    public void SetPreviousDay(int day)
    {
        // For example, day 3 starts after 0.2s and its check mark after 0.4s, so the check pops in
        // just after the cell.
        float delay = (day - 1) * 0.1f;
        goNextDay.SetActive(true);
        // The next-day visual is turned on but kept fully transparent, so only the previous-day
        // look shows while still having the next-day layout present.
        goNextDay.GetComponent<CanvasGroup>().alpha = 0;

        var tweenScale = gameObject.GetComponent<TweenScale>();
        tweenScale.ResetToBeginning();
        tweenScale.delay = delay;
		tweenScale.duration = bgAnimDuration;
        tweenScale.PlayForward();

        goPreviousDay.SetActive(true);
        var previousTweenScale = goPreviousDay.GetComponent<TweenScale>();
        previousTweenScale.ResetToBeginning();
        previousTweenScale.delay = delay;
        previousTweenScale.duration = bgAnimDuration;
        previousTweenScale.PlayForward();
        goPreviousDay.GetComponent<CanvasGroup>().alpha = 1;

        var checkScale = Check.GetComponent<TweenScale>();
        checkScale.ResetToBeginning();
        checkScale.delay = delay + 0.2f;
        checkScale.duration = bgAnimDuration;
        checkScale.PlayForward();
    }

    public void SetNextDay(int day)
    {
        goNextDay.SetActive(true);

        var tweenScale = gameObject.GetComponent<TweenScale>();
        tweenScale.ResetToBeginning();
        tweenScale.delay = (day - 1) * 0.1f;
        tweenScale.duration = bgAnimDuration;
        tweenScale.PlayForward();

    }

    public void SetToday(int day)
    {
        goToday.SetActive(true);
        var tweenScale = gameObject.GetComponent<TweenScale>();
        tweenScale.ResetToBeginning();
        tweenScale.delay = (day - 1) * 0.1f;
        tweenScale.duration = bgAnimDuration;
        tweenScale.PlayForward();

        // This is the same stagger delay as the cell tween, so the Bg coroutine runs in step with
        // it.
        float delay = (day - 1) * 0.1f;

        var todayBg = goToday.transform.Find("Bg");
        StartCoroutine(todayScaleItem(todayBg, delay));

    }

    /// <summary>
    /// isToday picks the "Today" child, with its Bg coroutine, or the "Pot" child. Either way the
    /// whole cell scales in with the day's stagger delay.
    /// </summary>
    public void SetSeventhDay(int day, bool isToday)
    {
        float delay = (day - 1) * 0.1f;
        goSeventhDay.SetActive(true);
        if (isToday)
        {
            goSeventhDay.transform.Find("Today").gameObject.SetActive(true);
            StartCoroutine(todayScaleItem(goSeventhDay.transform.Find("Today").Find("Bg"), delay));
        }
        else
        {
            goSeventhDay.transform.Find("Pot").gameObject.SetActive(true);
        }

        var tweenScale = gameObject.GetComponent<TweenScale>();
        tweenScale.ResetToBeginning();
        tweenScale.delay = delay;
		tweenScale.duration = bgAnimDuration;
        tweenScale.PlayForward();

    }


    /// <summary>
    /// Waits for the given delay and then ends; SetToday and SetSeventhDay start it with the cell's
    /// stagger delay.
    /// </summary>
    IEnumerator todayScaleItem(Transform transBg, float delay)
    {
        yield return new WaitForSeconds(delay);
    }
}
