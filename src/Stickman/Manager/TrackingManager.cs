/*
 * Singleton that passes each analytics event to every IAnalytic in its list, which here holds one
 * LogAnalytic, and initialises them all in Start. On quit it sends each analytic an end_section
 * event with the play time, the tap count and the current level. NumTap is public and settable; it
 * is reset to 0 in Start.
 */
using UnityEngine;
using System.Collections.Generic;
using AFramework.Analytics;

namespace Stickman.Manager
{
public class TrackingManager : AFramework.SingletonMono<TrackingManager>
{
	private List<IAnalytic> Analytics = new List<IAnalytic>() { new LogAnalytic() };

    public long NumTap { get; set; }
  
    void Start()
    {
        NumTap = 0;
        foreach (IAnalytic analytic in Analytics)
        {
            analytic.Init();
        }
    }

    public static int GetTotalPlayDay()
    {
        // Returns the stored TotalPlayingDay count, or 0 when the key has never been written.
        return PlayerPrefs.GetInt("TotalPlayingDay", 0);
    }

    public void TrackEvent(string eventName)
    {
        foreach (IAnalytic analytic in Analytics)
        {
            analytic.TrackEvent(eventName);
        }
    }

    public void TrackEvent(string eventName, Dictionary<string, object> parameters)
    {
        foreach (IAnalytic analytic in Analytics)
        {
            analytic.TrackEvent(eventName, parameters);
        }
    }

    public void TrackEvent(string eventName, string Key, string value)
    {
        // Wraps the single key/value pair in a new dictionary and forwards it to the dictionary
        // overload.
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters[Key] = value;
        this.TrackEvent(eventName, parameters);
    }

    void OnApplicationQuit()
    {
        foreach (IAnalytic analytic in Analytics)
        {
            // Each analytic gets a fresh dictionary, so no analytic sees entries another one
            // added.
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            // Time.timeSinceLevelLoad counts seconds since the last scene load, not since the app
            // started.
            parameters["play_time"] = Time.timeSinceLevelLoad;
            parameters["num_tap"] = NumTap;
            parameters["level"] = AFramework.Singleton<StagesManager>.instance.GetCurrentLevel();
            analytic.TrackEvent("end_section", parameters);
        }
    }
}
}
