/*
 * Extends the countdown timer with a gem price that shrinks in proportion to the time left,
 * refreshed each frame before the countdown step.
 */
using NordaVel.Helpers;
using UnityEngine;
using UnityEngine.UI;

public class DisplayGemsTimer : DisplayTimer
{
	public Text m_gemsLabel;
	public long m_gemsValue;
	public long m_totalDurationInSec;

	public void StartTimer(long time, long totalDiamondCost, long totalDuration, System.Action TimeUpFunction = null)
	{
		m_gemsValue = totalDiamondCost;
		m_totalDurationInSec = totalDuration;
		StartTimer(time, TimeUpFunction);
	}

	void Update()
	{
		// A zero total also skips the countdown itself, so the timer does not advance.
		if (m_totalDurationInSec == 0)
		{
			return;
		}
		// Rounded up: 100 gems with 30 of 120 seconds left costs 25, and with 31 left costs 26.
		long gemsValue = (long)Mathf.Ceil(m_gemsValue * (((float) m_timeInSec)/m_totalDurationInSec));
		m_gemsLabel.text = NumberFormatter.FormatNumberWithoutCurrency(gemsValue);
		myUpdate(Time.deltaTime);
	}

}
