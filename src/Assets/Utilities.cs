/*
 * Static helpers for UI and text: converting an HSL-plus-alpha vector to a Unity Color, testing
 * whether a string parses as a GUID, fading a black panel in or out as coroutines, and building
 * localized relative-date and remaining-time strings. The fades must be run through StartCoroutine
 * and expect a child named Panel that holds an Image. Every label is read from
 * LanguageManager.Instance by key, and GetRemainingTime builds its text through GetRemainingText
 * and GetSingularOrPlural.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using SmartLocalization;
using System;
using System.Collections.Generic;

namespace Assets
{
    public static class Utilities
    {
        /// <summary>
        /// Reads x as hue, y as saturation, z as lightness and w as alpha, all in 0..1. Example:
        /// hue 0, saturation 1 and lightness 0.5 give q 1 and p 0, so red (hue offset near 1/3)
        /// comes out 1 and green comes out 0.
        /// </summary>
        public static Color HslToRgba(Vector4 hsl)
        {
            float r, g, b;

            if (hsl.y == 0)
            {
                r = g = b = hsl.z; // achromatic
            }
            else
            {
                float q = hsl.z < 0.5f ? hsl.z * (1 + hsl.y) : hsl.z + hsl.y - hsl.z * hsl.y;
                float p = 2 * hsl.z - q;
                r = HueToRgb(p, q, hsl.x + 1f / 3);
                g = HueToRgb(p, q, hsl.x);
                b = HueToRgb(p, q, hsl.x - 1f / 3);
            }

            return new Color(r, g, b, hsl.w);
        }

        /// <summary>
        /// Ramps from p to q over the first sixth, holds q until one half, falls back to p by two
        /// thirds, then stays at p. A single wrap step of 1 covers hues in 0..1 shifted by a third.
        /// </summary>
        static float HueToRgb(float p, float q, float t)
        {
            if (t < 0)
                t += 1;
            if (t > 1)
                t -= 1;
            if (t < 1f / 6)
                return p + (q - p) * 6 * t;
            if (t < 1f / 2)
                return q;
            if (t < 2f / 3)
                return p + (q - p) * (2f / 3 - t) * 6;
            return p;
        }

        public static bool IsGuid(string possibleGuid)
        {
            try
            {
                // The Guid constructor throws on null or malformed text, and any exception is
                // returned as false.
                Guid newGuid = new Guid(possibleGuid);
                return true;
            }
            catch
            {
                return false;
            }
        }

        public static IEnumerator FadeIn(GameObject fadeInOutWindow)
        {
            if (fadeInOutWindow == null)
                yield break;

            fadeInOutWindow.SetActive(true);

            Image panelImage = fadeInOutWindow.transform.Find("Panel").GetComponent<Image>();

            panelImage.color = new Color(0f, 0f, 0f, 1);

            // Alpha drops by 0.05 per step with real-time waits, so the fade runs even when
            // timeScale is 0. The window is hidden once alpha falls below zero.
            for (float alpha = 1; alpha >= 0; alpha -= 0.05f)
            {
                panelImage.color = new Color(0f, 0f, 0f, alpha);
                yield return new WaitForSecondsRealtime(0.01f);
            }

            fadeInOutWindow.SetActive(false);
        }

        public static IEnumerator FadeOut(GameObject fadeInOutWindow)
        {
            if (fadeInOutWindow == null)
                yield break;

            fadeInOutWindow.SetActive(true);

            Image panelImage = fadeInOutWindow.transform.Find("Panel").GetComponent<Image>();
            fadeInOutWindow.GetComponent<LoadingAnimationManual>().SetActive();

            panelImage.color = new Color(0f, 0f, 0f, 0);

            for (float alpha = 0; alpha < 1; alpha += 0.05f)
            {
                panelImage.color = new Color(0f, 0f, 0f, alpha);
                yield return new WaitForSecondsRealtime(0.01f);
            }

            // The loop stops short of 1, so full opacity is set here. Unlike FadeIn, the window
            // stays active.
            panelImage.color = new Color(0f, 0f, 0f, 1);
        }

        public static string GetRelativeDateString(DateTime dateTime)
        {
            //relative intervals are In seconds
            Dictionary<long, string> relativeIntervals = new Dictionary<long, string>();

            int minutes = 60;
            int hours = minutes * 60;
            int days = hours * 24;

            relativeIntervals.Add(minutes, LanguageManager.Instance.GetTextValue("RelativeDateTimeSecondsAgo")); //for first interval
            relativeIntervals.Add(minutes * 2, LanguageManager.Instance.GetTextValue("RelativeDateTimeMinuteAgo")); //for second
            relativeIntervals.Add(minutes * 45, LanguageManager.Instance.GetTextValue("RelativeDateTimeMinutesAgo"));
            relativeIntervals.Add(minutes * 120, LanguageManager.Instance.GetTextValue("RelativeDateTimeHourAgo"));
            relativeIntervals.Add(days, LanguageManager.Instance.GetTextValue("RelativeDateTimeHoursAgo"));
            relativeIntervals.Add(days * 2, LanguageManager.Instance.GetTextValue("RelativeDateTimeYesterday"));
            relativeIntervals.Add(days * 9999, LanguageManager.Instance.GetTextValue("RelativeDateTimeDaysAgo"));

            long diff = (DateTime.Now.Ticks - dateTime.Ticks) / TimeSpan.TicksPerSecond;

            // Takes the first key, in enumeration order, that is above the elapsed seconds; the
            // keys were added in ascending order. Example: 90 seconds is not under 60 but is under
            // 120, which gives the MinuteAgo text. A future date's negative value matches the
            // first key, while 9999 days or more matches none and returns an empty string.
            foreach (long intervalInSecs in relativeIntervals.Keys)
            {
                if (diff < intervalInSecs)
                {
                    TimeSpan diffSpan = new TimeSpan(DateTime.Now.Ticks - dateTime.Ticks);

                    string format = relativeIntervals[intervalInSecs];
                    // Uses the largest nonzero unit: days divided by 365 past 365 days, otherwise
                    // days, hours, minutes or seconds. For example, 400 days gives 1, 3 hours
                    // gives 3, and a future span gives 0.
                    int time = (diffSpan.Days > 365) ? diffSpan.Days / 365 : (diffSpan.Days > 0) ? diffSpan.Days : (diffSpan.Hours > 0) ? diffSpan.Hours : (diffSpan.Minutes > 0) ? diffSpan.Minutes : (diffSpan.Seconds > 0) ? diffSpan.Seconds : 0;

                    return string.Format(format, time.ToString());
                }
            }

            return string.Empty;
        }

        //returns how much time is remaining, as a string
        private static string GetRemainingText(int value1, string resource1, int value2, string resource2, int level)
        {
            // Level 2 shows two units, such as days and hours; any other level shows only the
            // larger one.
            if(level == 2)
            {
                return string.Format("{0} {1}", GetSingularOrPlural(value1, resource1), GetSingularOrPlural(value2, resource2));
            }
            else
            {
                return GetSingularOrPlural(value1, resource1);
            }
        }

        //Example: 1 Hour or 2 Hours.
        private static string GetSingularOrPlural(int value, string resourceName)
        {
            // Every value except 1 gets the key with s appended, so 0 also uses the plural key,
            // such as Seconds.
            return string.Format("{0} {1}", value, LanguageManager.Instance.GetTextValue(value == 1 ? resourceName : (resourceName + "s")));
        }

        //level: how much details do we want in a string representation to be
        internal static string GetRemainingTime(DateTime endDate, int level)
        {
            //example: 2 Days 10 Hours: time left

            string time = string.Empty;
            TimeSpan timeSpan = endDate - DateTime.Now;
            // Past end dates return the Expired text before any units are formatted.
            if (endDate < DateTime.Now)
                return LanguageManager.Instance.GetTextValue("Expired"); //expired
            else
                if (timeSpan.Days == 0)
            {
                // The largest nonzero unit is paired with the next smaller one. For example, 2
                // days 10 hours at level 2 gives each count with its Days or Hours text, separated
                // by a space.
                if (timeSpan.Hours == 0)
                {
                    if (timeSpan.Minutes == 0)
                    {
                        // Under a minute, only seconds are shown, whatever the level.
                        time = GetSingularOrPlural(timeSpan.Seconds, "Second");                        
                    }
                    else
                    time = GetRemainingText(timeSpan.Minutes, "Minute", timeSpan.Seconds, "Second", level);
                }
                else
                    time = GetRemainingText(timeSpan.Hours, "Hour", timeSpan.Minutes, "Minute", level);  
            }
            else
                time = GetRemainingText(timeSpan.Days, "Day", timeSpan.Hours, "Hour", level);

            // The unit text fills the localized TimeLeft format string.
            return string.Format(LanguageManager.Instance.GetTextValue("TimeLeft"), time);
        }
    }
}
