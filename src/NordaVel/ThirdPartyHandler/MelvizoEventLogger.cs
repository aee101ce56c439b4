/*
 * Routes named game events to analytics services according to a per-event mask of target
 * frameworks. Awake creates the event table; Init then starts sessions for the frameworks enabled
 * in its argument and registers every event with its mask, so Init must run after Awake and only
 * once. LogEvent looks an event up in that table and sends it, with its parameters, to Flurry when
 * the event's mask includes Flurry; LogEvent calls no other service. Unregistered events are not
 * sent, and any exception during logging is caught and written to the Unity log.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace NordaVel.ThirdPartyHandler
{	
	public class MelvizoEventLogger : Analytics.MonoSingleton<MelvizoEventLogger>
	{

		/// <summary>
		/// Maps each event to its EventData; keys are unique, and an event missing from it is never
		/// sent.
		/// </summary>
		private Dictionary<EEvent, EventData> m_mapEvenData;
		/// <summary>
		/// Frameworks passed to Init; only used there to choose which sessions to start, and
		/// LogEvent does not consult it.
		/// </summary>
		EEventFrameworks m_iEnabledFrameworks;
		/// <summary>
		/// Builds the table before any Init call; Init and the enabled checks assume it exists.
		/// </summary>
		void Awake()
		{
			m_mapEvenData = new Dictionary<EEvent, EventData>();
		}
		
		void Start()
		{
		}

		/// <summary>
		/// Calling Init a second time on the same instance would add guest_login again, and
		/// Dictionary.Add throws on a duplicate key.
		/// </summary>
		public void Init(EEventFrameworks enabledFrameworks)
		{
			m_iEnabledFrameworks = enabledFrameworks;

			// The test needs every bit of the Flurry value to be present in the mask, not just any
			// overlap.
			if((m_iEnabledFrameworks & EEventFrameworks.eEventFrameworkFlurry) == EEventFrameworks.eEventFrameworkFlurry)
			{
				Analytics.Flurry f = Analytics.MonoSingleton<Analytics.Flurry>.Instance;
				// Starts a session on the shared Flurry singleton with the two key strings.
				f.StartSession("FLURRY_API_KEY_1", "FLURRY_API_KEY_2");
			}
			if((m_iEnabledFrameworks & EEventFrameworks.eEventFrameworkAppslfyer) == EEventFrameworks.eEventFrameworkAppslfyer)
			{
				// Only runs when the Appsflyer bit is set in the enabled mask.
				setupAppsflyer();
			}

		

			// The login, launch and authentication events are registered for Flurry, Appsflyer and
			// Crashlytics alike; registration happens whatever frameworks were enabled above.
			AddEvent(new EventData(EEvent.guest_login,
			                       EEventFrameworks.eEventFrameworkFlurry| 
      		                     	EEventFrameworks.eEventFrameworkAppslfyer| 
			                       	EEventFrameworks.eEventFrameworkCrashlytics) );

			AddEvent(new EventData(EEvent.google_login,
				EEventFrameworks.eEventFrameworkFlurry| 
				EEventFrameworks.eEventFrameworkAppslfyer| 
				EEventFrameworks.eEventFrameworkCrashlytics) );
			
			AddEvent(new EventData(EEvent.app_first_launch,
				EEventFrameworks.eEventFrameworkFlurry| 
				EEventFrameworks.eEventFrameworkAppslfyer| 
				EEventFrameworks.eEventFrameworkCrashlytics));

			AddEvent(new EventData(EEvent.app_launch,
			                       EEventFrameworks.eEventFrameworkFlurry| 
				EEventFrameworks.eEventFrameworkAppslfyer| 
				EEventFrameworks.eEventFrameworkCrashlytics));

			AddEvent(new EventData(EEvent.check_network_before_login,
				EEventFrameworks.eEventFrameworkFlurry| 
				EEventFrameworks.eEventFrameworkAppslfyer| 
				EEventFrameworks.eEventFrameworkCrashlytics));

			AddEvent(new EventData(EEvent.network_available_before_login,
				EEventFrameworks.eEventFrameworkFlurry| 
				EEventFrameworks.eEventFrameworkAppslfyer| 
				EEventFrameworks.eEventFrameworkCrashlytics));

			AddEvent(new EventData(EEvent.check_function_before_login,
				EEventFrameworks.eEventFrameworkFlurry| 
				EEventFrameworks.eEventFrameworkAppslfyer| 
				EEventFrameworks.eEventFrameworkCrashlytics));

			AddEvent(new EventData(EEvent.function_available_before_login,
				EEventFrameworks.eEventFrameworkFlurry| 
				EEventFrameworks.eEventFrameworkAppslfyer| 
				EEventFrameworks.eEventFrameworkCrashlytics));

			AddEvent(new EventData(EEvent.google_auth_trigger,
				EEventFrameworks.eEventFrameworkFlurry| 
				EEventFrameworks.eEventFrameworkAppslfyer| 
				EEventFrameworks.eEventFrameworkCrashlytics));

			AddEvent(new EventData(EEvent.google_auth_trigger_manual,
				EEventFrameworks.eEventFrameworkFlurry| 
				EEventFrameworks.eEventFrameworkAppslfyer| 
				EEventFrameworks.eEventFrameworkCrashlytics));

			AddEvent(new EventData(EEvent.google_server_auth_failure,
				EEventFrameworks.eEventFrameworkFlurry| 
				EEventFrameworks.eEventFrameworkAppslfyer| 
				EEventFrameworks.eEventFrameworkCrashlytics));

			AddEvent(new EventData(EEvent.google_auth_success,
				EEventFrameworks.eEventFrameworkFlurry| 
				EEventFrameworks.eEventFrameworkAppslfyer| 
				EEventFrameworks.eEventFrameworkCrashlytics));

			AddEvent(new EventData(EEvent.google_auth_cancel,
				EEventFrameworks.eEventFrameworkFlurry| 
				EEventFrameworks.eEventFrameworkAppslfyer| 
				EEventFrameworks.eEventFrameworkCrashlytics));

			// From here on, gameplay, store, chest, tutorial and tournament events carry only the
			// Flurry bit, so isAppsflyerEnabled and isCrashlyticsEnabled return false for them.
			AddEvent(new EventData(EEvent.start_battle,EEventFrameworks.eEventFrameworkFlurry));
			AddEvent(new EventData(EEvent.start_challenge,EEventFrameworks.eEventFrameworkFlurry));
			AddEvent(new EventData(EEvent.cancel_challenge,EEventFrameworks.eEventFrameworkFlurry));
			AddEvent(new EventData(EEvent.whatsapp_challenge,EEventFrameworks.eEventFrameworkFlurry));
			AddEvent(new EventData(EEvent.fb_challenge,EEventFrameworks.eEventFrameworkFlurry));
			AddEvent(new EventData(EEvent.open_free_chest,EEventFrameworks.eEventFrameworkFlurry));
			AddEvent(new EventData(EEvent.open_crown_chest,EEventFrameworks.eEventFrameworkFlurry));
			AddEvent(new EventData(EEvent.start_chest_unlock,EEventFrameworks.eEventFrameworkFlurry));
			AddEvent(new EventData(EEvent.open_win_chest,EEventFrameworks.eEventFrameworkFlurry));
			AddEvent(new EventData(EEvent.open_chest_with_diamond,EEventFrameworks.eEventFrameworkFlurry));
			AddEvent(new EventData(EEvent.open_other_chest_with_diamond,EEventFrameworks.eEventFrameworkFlurry));
			AddEvent(new EventData(EEvent.treasure_chest_clicked,EEventFrameworks.eEventFrameworkFlurry));
			AddEvent(new EventData(EEvent.treasure_chest_buy,EEventFrameworks.eEventFrameworkFlurry));
			AddEvent(new EventData(EEvent.coins_clicked,EEventFrameworks.eEventFrameworkFlurry));
			AddEvent(new EventData(EEvent.coin_conversion_started,EEventFrameworks.eEventFrameworkFlurry));
			AddEvent(new EventData(EEvent.coins_earned_success,EEventFrameworks.eEventFrameworkFlurry));
			AddEvent(new EventData(EEvent.coins_earned_fail,EEventFrameworks.eEventFrameworkFlurry));
			AddEvent(new EventData(EEvent.store_purchase_confirmed_by_server,EEventFrameworks.eEventFrameworkFlurry));
			AddEvent(new EventData(EEvent.store_purchase_failure,EEventFrameworks.eEventFrameworkFlurry));
			AddEvent(new EventData(EEvent.offer_clicked,EEventFrameworks.eEventFrameworkFlurry));
			AddEvent(new EventData(EEvent.offer_receieved,EEventFrameworks.eEventFrameworkFlurry));
			AddEvent(new EventData(EEvent.open_game_messages,EEventFrameworks.eEventFrameworkFlurry));
			AddEvent(new EventData(EEvent.open_battle_report,EEventFrameworks.eEventFrameworkFlurry));
			AddEvent(new EventData(EEvent.store_purchased_success,EEventFrameworks.eEventFrameworkFlurry));
			AddEvent(new EventData(EEvent.watch_video_clicked,EEventFrameworks.eEventFrameworkFlurry));
			AddEvent(new EventData(EEvent.watch_video_success,EEventFrameworks.eEventFrameworkFlurry));
			AddEvent(new EventData(EEvent.watch_tapjoy,EEventFrameworks.eEventFrameworkFlurry));
			AddEvent(new EventData(EEvent.tapjoy_purchase_success,EEventFrameworks.eEventFrameworkFlurry));
			AddEvent(new EventData(EEvent.character_upgrade_desired,EEventFrameworks.eEventFrameworkFlurry));
			AddEvent(new EventData(EEvent.character_upgrade_started,EEventFrameworks.eEventFrameworkFlurry));
			AddEvent(new EventData(EEvent.cards_not_selected,EEventFrameworks.eEventFrameworkFlurry));
			AddEvent(new EventData(EEvent.lane_not_touched,EEventFrameworks.eEventFrameworkFlurry));
			AddEvent(new EventData(EEvent.purchase_spell,EEventFrameworks.eEventFrameworkFlurry));
			AddEvent(new EventData(EEvent.winner_rematch_clicked,EEventFrameworks.eEventFrameworkFlurry));
			AddEvent(new EventData(EEvent.winner_mainmenu_clicked,EEventFrameworks.eEventFrameworkFlurry));
			AddEvent(new EventData(EEvent.add_character_in_slot,EEventFrameworks.eEventFrameworkFlurry));
			AddEvent(new EventData(EEvent.Tutorial_Launch,EEventFrameworks.eEventFrameworkFlurry));
			AddEvent(new EventData(EEvent.Tutorial_1st_Round_Start,EEventFrameworks.eEventFrameworkFlurry));
			AddEvent(new EventData(EEvent.Tutorial_2nd_Round_Start,EEventFrameworks.eEventFrameworkFlurry));
			AddEvent(new EventData(EEvent.Tutorial_3rd_Round_Start,EEventFrameworks.eEventFrameworkFlurry));
			AddEvent(new EventData(EEvent.Tutorial_4th_Round_Start,EEventFrameworks.eEventFrameworkFlurry));
			AddEvent(new EventData(EEvent.Tutorial_5th_Round_Start,EEventFrameworks.eEventFrameworkFlurry));
			AddEvent(new EventData(EEvent.Tutorial_6th_Round_Start,EEventFrameworks.eEventFrameworkFlurry));
			AddEvent(new EventData(EEvent.Tutorial_7th_Round_Start,EEventFrameworks.eEventFrameworkFlurry));
			AddEvent(new EventData(EEvent.Tutorial_8th_Round_Start,EEventFrameworks.eEventFrameworkFlurry));
			AddEvent(new EventData(EEvent.Tutorial_9th_Round_Start,EEventFrameworks.eEventFrameworkFlurry));
			AddEvent(new EventData(EEvent.Tutorial_Finish,EEventFrameworks.eEventFrameworkFlurry));
			AddEvent(new EventData(EEvent.Card_Deck_Screen_Opens,EEventFrameworks.eEventFrameworkFlurry));
			AddEvent(new EventData(EEvent.Card_Deck_Screen_Clicks,EEventFrameworks.eEventFrameworkFlurry));
			AddEvent(new EventData(EEvent.Card_Class_Detail_Popup_Opens,EEventFrameworks.eEventFrameworkFlurry));
			AddEvent(new EventData(EEvent.Card_Class_Detail_Popup_Clicks,EEventFrameworks.eEventFrameworkFlurry));
			AddEvent(new EventData(EEvent.On_Default_Card_change,EEventFrameworks.eEventFrameworkFlurry));
			AddEvent(new EventData(EEvent.Card_Prefered_As_Default,EEventFrameworks.eEventFrameworkFlurry));
			AddEvent(new EventData(EEvent.Tournament_Popup_Open,EEventFrameworks.eEventFrameworkFlurry));
			AddEvent(new EventData(EEvent.Tournament_Popup_Clicks,EEventFrameworks.eEventFrameworkFlurry));
			AddEvent(new EventData(EEvent.Tournament_Challenge_Popup_Open,EEventFrameworks.eEventFrameworkFlurry));
			AddEvent(new EventData(EEvent.Start_Challenge_Battle,EEventFrameworks.eEventFrameworkFlurry));
			AddEvent(new EventData(EEvent.Claimed_Challenge_Reward,EEventFrameworks.eEventFrameworkFlurry));

			// Deck tutorial events are also Flurry only; each EEvent value may appear once in this
			// list because AddEvent rejects duplicates.
			AddEvent(new EventData(EEvent.deck_Tutorial_Msz_Ok,
				EEventFrameworks.eEventFrameworkFlurry));
		
			AddEvent(new EventData(EEvent.deck_Tutorial_Msz_Continue_Playing,
				EEventFrameworks.eEventFrameworkFlurry));
		
			AddEvent(new EventData(EEvent.Tutorial_Deck_ClickDMIcon,
				EEventFrameworks.eEventFrameworkFlurry));
		
			AddEvent(new EventData(EEvent.Tutorial_Deck_Launch,
				EEventFrameworks.eEventFrameworkFlurry));
		
			AddEvent(new EventData(EEvent.Tutorial_Deck_ClickSeqButton,
				EEventFrameworks.eEventFrameworkFlurry));
		
			AddEvent(new EventData(EEvent.Tutorial_Deck_ClickChangeButton,
				EEventFrameworks.eEventFrameworkFlurry));
		
			AddEvent(new EventData(EEvent.Tutorial_Deck_SelectChar,
				EEventFrameworks.eEventFrameworkFlurry));
		
			AddEvent(new EventData(EEvent.Tutorial_Deck_Finish,
				EEventFrameworks.eEventFrameworkFlurry));
		}

		/// <summary>
		/// Keys the entry by its m_eEventID; a second entry with the same ID makes Dictionary.Add
		/// throw ArgumentException, which aborts the rest of Init.
		/// </summary>
		public void AddEvent(EventData data)
		{
			m_mapEvenData.Add(data.m_eEventID, data);
		}

		/// <summary>
		/// The event name sent is the enum member's name from ToString, e.g. EEvent.start_battle
		/// goes out as start_battle.
		/// </summary>
		public void LogEvent(EEvent data, Dictionary<string,string> parameters)
		{
			try
			{
				// A null dictionary is replaced by one holding the single pair param=default, so
				// every Flurry call carries at least one parameter.
				if(parameters == null)
				{
					parameters = new Dictionary<string, string>();
					parameters.Add("param","default");
				}

				// Events not in the table or without the Flurry bit are not sent.
				if(isFlurryEnabled(data) )
				{
					Analytics.Flurry f = Analytics.MonoSingleton<Analytics.Flurry>.Instance;
					f.LogEvent(data.ToString(), parameters);
				}
			}
			catch(Exception ee)
			{
				// Exceptions from the lookup or the Flurry call stop here, so a logging failure
				// does not reach the caller; they are reported through Debug.LogError.
				Debug.LogError("  Exception : LogEvent  "    + ee);
			}
		}

		/// <summary>
		/// Writes a line to the Unity error log on each call, then returns true only when the event
		/// is registered and its mask holds every bit of the Flurry value.
		/// </summary>
		bool isFlurryEnabled(EEvent data)
		{
			Debug.LogError("isFlurryEnabled    " + (m_mapEvenData == null) + " Event " + data.ToString());
			EventData eventData = null;
			if(!m_mapEvenData.TryGetValue(data, out eventData) )
			{
				return false;
			}

			if((eventData.m_iToUpdateFramworks & EEventFrameworks.eEventFrameworkFlurry) == EEventFrameworks.eEventFrameworkFlurry)
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Same lookup as isFlurryEnabled, tested against the Appsflyer bit and without writing to
		/// the log; unregistered events give false.
		/// </summary>
		bool isAppsflyerEnabled(EEvent data)
		{
			EventData eventData = null;
			if(!m_mapEvenData.TryGetValue(data, out eventData) )
			{
				return false;
			}
			
			if((eventData.m_iToUpdateFramworks & EEventFrameworks.eEventFrameworkAppslfyer) == EEventFrameworks.eEventFrameworkAppslfyer)
			{
				return true;
			}
			
			return false;
		}

		/// <summary>
		/// Same lookup tested against the Crashlytics bit; unregistered events give false.
		/// </summary>
		bool isCrashlyticsEnabled(EEvent data)
		{
			EventData eventData = null;
			if(!m_mapEvenData.TryGetValue(data, out eventData) )
			{
				return false;
			}
			
			if((eventData.m_iToUpdateFramworks & EEventFrameworks.eEventFrameworkCrashlytics) == EEventFrameworks.eEventFrameworkCrashlytics)
			{
				return true;
			}
			
			return false;
		}


		void setupAppsflyer()
		{
		}

		/// <summary>
		/// Copies each string pair into a string-to-object dictionary with the same keys; a null
		/// parameters argument makes the foreach throw.
		/// </summary>
		void LogCustom(string eventString, Dictionary<string,string> parameters)
		{
			Dictionary<string,object> customParameters = new Dictionary<string, object>();
			
			foreach( KeyValuePair<string, string> pair in parameters )
			{
				customParameters.Add(pair.Key, pair.Value);
			}
		}
	}
}
