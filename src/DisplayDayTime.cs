/*
 * Counts a duration in seconds down to zero while the component is enabled, writes the remaining
 * time to a Text label each frame and invokes a callback once when it runs out. StartTimer sets
 * the duration and enables the component so Unity begins calling Update, which feeds frame time to
 * myUpdate. StopTimer disables it again. Time spent paused in the background is measured on resume
 * and subtracted in one step, so the count keeps pace with wall-clock time.
 */
using System;
using NordaVel.Helpers;
using UnityEngine;
using UnityEngine.UI;

public class DisplayDayTime : MonoBehaviour {


	public Text timerLabel;
    /// <summary>
    /// Zero means no pause is being tracked; OnApplicationPause sets it when the app goes to the
    /// background and resets it after resuming.
    /// </summary>
    private long m_timeWhenPause;


    public Action OnTimeUp;
    protected double m_timeInSec;
    private void OnApplicationPause(bool IsApplicationRunningInBackground)
    {
        if(IsApplicationRunningInBackground)
        {
            m_timeWhenPause = TimeParser.getCurrentTime();
        }
        else
        {
            long time = TimeParser.getCurrentTime();
            // The difference is treated as milliseconds, so 5000 becomes 5 seconds passed to
            // myUpdate. A resume with no recorded pause subtracts nothing.
            long timeInSec = m_timeWhenPause == 0 ? 0 : time - m_timeWhenPause;
            myUpdate(timeInSec / 1000.0f);
            m_timeWhenPause = 0;

        }
    }
    // Use this for initialization
    public void StartTimer(double time, Action TimeUpFunction = null)
    {
        OnTimeUp = TimeUpFunction;
        // A zero or negative duration fires the callback at once and leaves the enabled state and
        // the previous m_timeInSec unchanged.
        if (time <= 0)
        {
            if (OnTimeUp != null)
            {
                OnTimeUp.Invoke();
            }
            return;
        }
        m_timeInSec = time;
        enabled = true;
    }
    /// <summary>
    /// With a null label it skips clearing the text, but still disables the timer and clears the
    /// callback.
    /// </summary>
    public void StopTimer()
    {
		if (timerLabel != null)
	    {
		    timerLabel.text = string.Empty;
	    }
        enabled = false;
        OnTimeUp = null;
    }

    public double getTimerValue()
    {
        return m_timeInSec;
    }

    // Update is called once per frame
    void Update()
    {
        myUpdate(Time.deltaTime);
    }

    protected void myUpdate(float decTime)
    {
        m_timeInSec -= decTime;
        // StopTimer runs before the callback, so the callback may start a new timer that stays
        // enabled.
        if(m_timeInSec <= 0)
        {
			Action callback = OnTimeUp;
            StopTimer();
			if (callback != null)
			{
				callback();
			}
        }

        TimeSpan time = TimeSpan.FromSeconds(m_timeInSec);
        if (timerLabel == null)
        {
	        return;
        }
        // Formats by the largest nonzero unit: 90061 s shows "1d 1h 1m", 3725 s shows "1H 2M" and
        // 125 s shows "2M 5S".
        if (time.Days > 0)
        {
	        timerLabel.text = string.Format("{0}d {1}h {2}m", time.Days, time.Hours, time.Minutes);
        }
        else if (time.Hours > 0)
        {
            timerLabel.text = string.Format("{0}H {1}M", time.Hours, time.Minutes);
        }
        else
        {
            timerLabel.text = string.Format("{0}M {1}S", time.Minutes, time.Seconds);
        }
	     timerLabel.gameObject.SetActive(true);
    }

    public double getTime()
    {
        return m_timeInSec;
    }

    private void OnDestroy()
    {
        StopTimer();
    }

}
