/*
 * Sends a named Flurry event with a time value and a fixed player-level text, and does nothing
 * when no Flurry singleton instance exists.
 */
using System.Collections.Generic;
using Analytics;
using NordaVel.NetworkInterface;
using UnityEngine;

using NordaVel.Data;
using NordaVel.Helpers;
using NordaVel.Utils;
namespace NordaVel.Helpers
{
    public class FlurryLogger
    {
        public static void LogFlurryEvent(string timeValue, string eventName)
        {
            // Every event carries this same text as its Player_Level parameter.
            string playerLevel = "To be filled";

            Dictionary<string, string> logParameters = new Dictionary<string, string> { 
            		{"Time", timeValue}, 
                    {"Player_Level", playerLevel}
            	};

            if (MonoSingleton<Flurry>.Instance != null)
                MonoSingleton<Flurry>.Instance.LogEvent(eventName, logParameters);
        }

    }
}
