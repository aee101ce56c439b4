/*
 * Converts stored times to DateTime, renders them as short relative or calendar labels, and reads
 * the clock as milliseconds or seconds counted from DateTime's year-one origin in local time.
 * GetLastTimeFromSeconds expects seconds on that same origin, so values from getCurrentTimeInSec
 * round-trip to the local time truncated to the second, while Unix-epoch seconds would not.
 */
using System;

namespace NordaVel.Helpers
{
    public static class TimeParser
    {
        public static DateTime GetLastTimeFromSeconds(string seconds)
        {
            long time = 0l;
            if (string.IsNullOrEmpty(seconds) || !(long.TryParse(seconds, out time)))
            {
                // Null, empty or non-numeric input returns DateTime.MinValue.
                return DateTime.MinValue;
            }
            return GetLastTimeFromSeconds(time);
        }

        public static DateTime GetLastTimeFromSeconds(long seconds)
        {
             // Seconds × 1000 ms × 10000 ticks per ms gives ticks from DateTime's origin; for
             // example, 86400 s gives 864000000000 ticks, exactly one day after it.
             DateTime lastLogin = new DateTime(seconds * 1000l * 10000l);
            return lastLogin;
        }

        public static string GetTimeInFormat(DateTime lastTime)
        {
            DateTime currentTime = DateTime.Now;
            string resultStr = string.Empty;
            // The year is checked first: any time in another calendar year, even yesterday across
            // New Year, shows as a short date.
            if (lastTime.Year != currentTime.Year)
            {
                resultStr = lastTime.ToShortDateString();
                return resultStr;
            }
            if (lastTime.DayOfYear == currentTime.DayOfYear)
            {
                // A time 2h 10m earlier gives "2 hours ago", and 45 s earlier gives "45 sec ago";
                // t.Hours stays below 24 because both times fall on the same day.
                TimeSpan t = currentTime - lastTime;
                // Values of 1 or more take this branch, so any whole hour shows in hours
                // and any whole minute in minutes.
                if (t.Hours >= 1)
                {
                    resultStr = t.Hours.ToString() + " hours ago";
                }

                else if (t.Minutes >= 1)
                {
                    resultStr = t.Minutes.ToString() + " mins ago";
                }
                else if (currentTime >= lastTime)
                {
                    resultStr = t.Seconds.ToString() + " sec ago";
                }
                else
                {
                    // A later time on the same day makes every component zero or negative, so it
                    // lands here as "0 sec ago".
                    resultStr = "0 sec ago";
                }
            }

            else if ((currentTime.DayOfYear - lastTime.DayOfYear) < 7)
            {
                // A day-of-year gap under 7 gives the weekday's first three letters and the short
                // time, e.g. "Mon 3:15 PM" in an English culture; a later date in the same year
                // gives a negative gap and also lands here.
                resultStr = lastTime.DayOfWeek.ToString().Substring(0, 3) + " " + lastTime.ToShortTimeString();
            }
            else
            {
                // Older dates in the same year show the day, an English month abbreviation and the
                // short time, e.g. "5 Mar 10:02 AM".
                switch (lastTime.Month)
                {
                    case 1:
                        resultStr = lastTime.Day.ToString() + " Jan " + lastTime.ToShortTimeString();
                        break;
                    case 2:
                        resultStr = lastTime.Day.ToString() + " Feb " + lastTime.ToShortTimeString();
                        break;
                    case 3:
                        resultStr = lastTime.Day.ToString() + " Mar " + lastTime.ToShortTimeString();
                        break;
                    case 4:
                        resultStr = lastTime.Day.ToString() + " Apr " + lastTime.ToShortTimeString();
                        break;
                    case 5:
                        resultStr = lastTime.Day.ToString() + " May " + lastTime.ToShortTimeString();
                        break;
                    case 6:
                        resultStr = lastTime.Day.ToString() + " Jun " + lastTime.ToShortTimeString();
                        break;
                    case 7:
                        resultStr = lastTime.Day.ToString() + " Jul " + lastTime.ToShortTimeString();
                        break;
                    case 8:
                        resultStr = lastTime.Day.ToString() + " Aug " + lastTime.ToShortTimeString();
                        break;
                    case 9:
                        resultStr = lastTime.Day.ToString() + " Sep " + lastTime.ToShortTimeString();
                        break;
                    case 10:
                        resultStr = lastTime.Day.ToString() + " Oct " + lastTime.ToShortTimeString();
                        break;
                    case 11:
                        resultStr = lastTime.Day.ToString() + " Nov " + lastTime.ToShortTimeString();
                        break;
                    case 12:
                        resultStr = lastTime.Day.ToString() + " Dec " + lastTime.ToShortTimeString();
                        break;
                    default:
                        resultStr = lastTime.ToShortDateString();
                        break;
                }
            }
            return resultStr;

        }

        /// <summary>
        /// Returns the milliseconds until time, which turn negative once it has passed; time must
        /// be on getCurrentTime's scale.
        /// </summary>
        public static long getTimeDifference(long time)
        {
            long now = getCurrentTime();
            return time - now;
        }

        /// <summary>
        /// Returns the time in miliseconds.
        /// </summary>
        /// <returns>The current time</returns>
        public static long getCurrentTime()
        {
            // so we need to divide by 10,000 to get millis
            // 10,000 ticks = 1 milli.
            long time = DateTime.Now.Ticks / 10000;
            return time;
        }

        /// <summary>
        /// Integer division truncates, so 1999 ms gives 1 s.
        /// </summary>
        public static long getCurrentTimeInSec()
        {
            // 1,000 millis = 1 second.
            long time = getCurrentTime() / 1000;
            return time;
        }
        
    }
}
