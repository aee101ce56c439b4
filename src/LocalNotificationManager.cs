/*
 * Schedules and cancels Android local notifications by calling a Java plugin through Unity's JNI
 * bridge, and passes the Unity player's current activity with each schedule or cancel call. Each
 * notification is keyed by the integer value of its ENotificationID. Scheduling one first cancels
 * any pending notification with that key, so repeated calls replace rather than add. The daily
 * reward reminder is scheduled during startup, and app pause and resume are reported to the plugin
 * as a background-mode flag.
 */
using UnityEngine;
using System;
using Analytics;
using UnityEngine.UI;

public class LocalNotificationManager : MonoSingleton<LocalNotificationManager> 
{	
	#region local variables
	
	AndroidJavaClass localNotificationClass;
	AndroidJavaObject localNotification;
	AndroidJavaClass jcActivity;
	AndroidJavaObject currentActivity;

	#endregion

	#region Unity functions

	void Awake ()
	{
		// Both plugin handles are created once here and must exist before any other method runs,
		// since every later call goes through localNotification and currentActivity.
		localNotificationClass = new AndroidJavaClass("com.melvizo.framework.LocalNotificationNotifier");
		localNotification = localNotificationClass.CallStatic<AndroidJavaObject>("getInstance");
		
		jcActivity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		// The current activity is passed to the plugin as the context for scheduling and
		// cancelling.
		currentActivity = jcActivity.GetStatic <AndroidJavaObject> ("currentActivity");
		
		#region Daily reward notification
		SetDailyRewardNotificationMessage();
		
		#endregion
	} 
	
	/// <summary>
	/// Start runs after Awake, so the daily reminder is scheduled again after CancelAll.
	/// </summary>
	void Start()
	{
		ClearAllNotifications();
		SetDailyRewardNotificationMessage();
	}
	
	public void ClearAllNotifications() 
	{
		localNotification.CallStatic("CancelAll");
	}
	
	public void SetLocalNotification(int delayInSeconds, string message, string title, ENotificationID _notificationID) 
	{		
		ClearNotifications(_notificationID);//Cancel notification before setting a new one with same ID
		int notificationForSchedulerID = (int)_notificationID;
		
		// The same integer ID is passed to cancelNotification by ClearNotifications, which ties
		// each schedule to its cancel.
		localNotification.CallStatic("setLocalNotification", currentActivity, notificationForSchedulerID, delayInSeconds, title, message);
	}

	public void SetLocalNotificationForIos(double delayInSeconds, string message, string title)
	{
		
	}

	public void ClearNotifications(ENotificationID _notificationID) 
	{
		int notificationForSchedulerID = (int)_notificationID;
		localNotification.CallStatic("cancelNotification", currentActivity, notificationForSchedulerID);
	}
	
	void OnApplicationPause(bool pauseStatus)
	{  
		try
		{ 
			// Both catch blocks swallow the error, so a failing plugin call cannot throw out of
			// Unity's pause callback.
			localNotification.CallStatic("setBackgroundMode", pauseStatus);
		}
		catch (AndroidJavaException ajexc) 
		{
		}
		catch (Exception e)
		{ 
			
		}
	}
	
	#endregion

	#region local functions

	public void SetDailyRewardNotificationMessage() 
	{	
		//Clear daily bonus notification in scheduling
		
		ClearNotifications(ENotificationID.eNotifIDDailyBonus);
		
		DateTime schedulingDate = DateTime.Now;
		
		#region Daily bonus notification scheduling

			//set notification for tomorrow
		
			schedulingDate = schedulingDate.AddDays(1);
			
			// This always targets tomorrow at 13:29:59 local time, even if that time has not yet
			// passed today; called at 15:00:00, the delay is 22h29m59s, or 80999 seconds.
			schedulingDate = new DateTime(schedulingDate.Year, schedulingDate.Month, schedulingDate.Day, 13, 29, 59);
						
			double delay_ = (schedulingDate.Subtract(DateTime.Now)).TotalSeconds;

			string _title = "Teen Patti Battle";
				// The int cast drops fractional seconds, so 80999.6 becomes 80999.
				SetLocalNotification((int)delay_, "Play Teen Patti Battle! and get rewarded Coins & Gems!", _title, ENotificationID.eNotifIDDailyBonus);
		#endregion		
	}

	#endregion
}
