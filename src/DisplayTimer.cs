/*
 * Counts a duration in seconds down while enabled, shows hours and minutes or minutes and seconds
 * in a Text label, and invokes a one-shot callback at zero. StartTimer enables the component so
 * Update drives myUpdate. Time spent in the background is subtracted in one step on resume. It
 * shows no day count, so 90061 seconds shows "1H 1M".
 */
using System;
using NordaVel.Helpers;
using UnityEngine;
using UnityEngine.UI;

public class DisplayTimer : MonoBehaviour {


	public Text timerLabel;
    private long m_timeWhenPause;


    public Action OnTimeUp;
    protected double m_timeInSec;
    private void OnApplicationPause(bool IsApplicationRunningInBackground)
    {
        if(IsApplicationRunningInBackground)
        {
            m_timeWhenPause = TimeParser.getCurrentTime();
        }
        else if (m_timeWhenPause != 0)
        {
            // Runs only on resume with a recorded pause timestamp; the millisecond difference is
            // applied as seconds, so 5000 becomes 5.
            long time = TimeParser.getCurrentTime();
            long timeInSec = time - m_timeWhenPause;
            myUpdate(timeInSec / 1000.0f);
            m_timeWhenPause = 0;

        }
    }
    // Use this for initialization
    public void StartTimer(double time, Action TimeUpFunction = null)
    {
        OnTimeUp = TimeUpFunction;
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
    public void StopTimer()
    {
		if (timerLabel == null)
	    {
		    return;
	    }
        timerLabel.text = string.Empty;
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
        if(m_timeInSec <= 0)
        {
            // The callback is copied before StopTimer clears OnTimeUp, so it can still be invoked
            // and may start a new timer.
            Action timeUp = OnTimeUp;
            StopTimer();
			if (timeUp != null)
			{
				timeUp();
			}
        }

        TimeSpan time = TimeSpan.FromSeconds(m_timeInSec);
        if(time.Hours > 0)
        {
            timerLabel.text = string.Format("{0}H {1}M", time.Hours, time.Minutes);
        }
        else
        {
            timerLabel.text = string.Format("{0}M {1}S", time.Minutes, time.Seconds);
        }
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
