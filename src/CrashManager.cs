/*
 * On start, forwards every Unity crash report newer than a stored cut-off time to Flurry as a
 * Crash event. It then stores the newest report's time in PlayerPrefs as the new cut-off.
 */
using UnityEngine;
using System;
using System.Globalization;

public class CrashManager : MonoBehaviour {

    private DateTime LastSentCrashDateTime
    {
        get
        {
            // Without a stored value the cut-off is DateTime.MinValue, so every report counts as
            // new.
            return PlayerPrefs.HasKey("CrashLastDate") ? GetDateTimeFromString(PlayerPrefs.GetString("CrashLastDate")) : DateTime.MinValue;
        }
        set
        {
            PlayerPrefs.SetString("CrashLastDate", value.ToString("MM/dd/yyyy HH:mm:ss", CultureInfo.InvariantCulture));
        }
    }

    /// <summary>
    /// Reads the layout the setter writes. The part before the space splits on '/' into month, day
    /// and year, and the part after it splits on ':' into hour, minute and second.
    /// </summary>
    private DateTime GetDateTimeFromString(string str)
    {
        var dateStr = str.Split(' ')[0].Split('/');
        var timeStr = str.Split(' ')[1].Split(':');
        return new DateTime(int.Parse(dateStr[2]), int.Parse(dateStr[0]), int.Parse(dateStr[1]), int.Parse(timeStr[0]), int.Parse(timeStr[1]), int.Parse(timeStr[2]));
    }

    void Start()
    {
        if (CrashReport.lastReport != null)
        {
            var crashTime = CrashReport.lastReport.time;
            if (crashTime.CompareTo(LastSentCrashDateTime) > 0)
            {
                foreach (var report in CrashReport.reports)
                {
                    var cTime = report.time;
                    if (cTime.CompareTo(LastSentCrashDateTime) > 0)
                    {
                        Debug.Log(":: CRASH :: " + report.text);
                        FlurryManager.Instance.TrackEvent(FlurryManager.EventType.Crash, "text", report.text);
                    }
                }
                LastSentCrashDateTime = CrashReport.lastReport.time;
            }
        }
    }
}
