/*
 * Formats chip counts as text by calling methods on a Java plugin object that the static
 * constructor fetches once, along with the current activity used by SetLocale. The string
 * overloads parse a whole number first and fall back to the input: "1500" is formatted, while
 * "1.5" or "" come back unchanged.
 */
using System;
using System.Globalization;
using UnityEngine;
using NordaVel.Utils;

namespace NordaVel.Helpers
{
    public class NumberFormatter
    {
        static readonly CultureInfo NUMBER_FORMAT;

        #region Native Navite implementation using class NumberFormat

        static readonly AndroidJavaObject formatterClassObj;
        static readonly AndroidJavaObject currentActivity;

        /// <summary>
        /// Runs on first use of the class, so the plugin and activity objects must be obtainable by
        /// then; an exception here leaves the type unusable for the rest of the run.
        /// </summary>
        static NumberFormatter()
        {
            formatterClassObj   = Util.GetPluginInterfaceObject();
            currentActivity     = Util.GetCurrentActivityObject();
        }

        internal static string FormatNumber(long chips)
        {
            return formatterClassObj.Call<String>("formatNumber", chips);
        }

        internal static string FormatNumber(string chips)
        {
            long number = -1;
            if (Int64.TryParse(chips, out number))
            {
                return FormatNumber(number);
            }
            return chips;
        }

        internal static string FormatNumberWithoutCurrency(long chips)
        {
            return formatterClassObj.Call<String>("formatNumberWithoutCurrency", chips);
        }

        internal static string FormatNumberWithoutCurrencyInFloat(float chips)
        {
            return formatterClassObj.Call<String>("formatNumberWithoutCurrencyInFloat", chips);
        }

        internal static string FormatNumberWithoutCurrency(string chips)
        {
            long number = -1;
            if (Int64.TryParse(chips, out number))
            {
                return FormatNumberWithoutCurrency(number);
            }
            return chips;
        }

        internal static void SetLocale()
        {
            formatterClassObj.Call("setLocale", currentActivity);
        }

        #endregion
    }
}
