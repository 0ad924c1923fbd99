/*
 * Times the level in play and counts its hints. On restart, exit or completion it sends one event
 * to Flurry with the bucketed time and hint count, and one to GameAnalytics with the raw seconds.
 * StartLevel must run first: it sets the tracked level and zeroes both counters, and Update only
 * advances time while a level is set.
 */
using UnityEngine;

public class Analytics : MonoBehaviour
{
	public static Analytics Instance { get; private set; }

	private Level	currentLevel;
	private float	time;
	private int		hints;

	/// <summary>
	/// Upper bounds in seconds for the time buckets used by GetRangeFromTime.
	/// </summary>
	private float[] ranges = new float[] { 10, 20, 40, 60, 90, 120, 180, 300, 600 };

    private void Start()
    {
        Instance = this;
    }

	private void Update()
	{
		if (currentLevel != null)
		{
			time += Time.deltaTime;
		}
	}

	public void StartLevel(Level level)
	{
		currentLevel	= level;
		time			= 0.0f;
		hints			= 0;
	}

	public void Hint()
	{
		hints++;
	}

	public void RestartLevel(Level level)
	{
		// An event for any level other than the one passed to StartLevel is logged and dropped.
		if (level != currentLevel)
		{
			Debug.LogError("WTF??? " + currentLevel.SameLengthName + " = " + level.Name);
			return;
		}
		FlurryManager.Instance.TrackEvent(FlurryManager.EventType.RestartLevel + Vars.CurrentPackage.Title + currentLevel.SameLengthName, new object[] { "time", GetRangeFromTime(), "hints", hints });
        GA.API.Design.NewEvent(FlurryManager.EventType.RestartLevel + ":" + Vars.CurrentPackage.Title + ":" + currentLevel.SameLengthName, time);
	}

	public void ExitLevel(Level level)
	{
		if (level != currentLevel)
		{
			Debug.LogError("WTF??? " + currentLevel.SameLengthName + " = " + level.Name);
			return;
		}
		FlurryManager.Instance.TrackEvent(FlurryManager.EventType.ExitFromLevel + Vars.CurrentPackage.Title + currentLevel.SameLengthName, new object[] { "time", GetRangeFromTime(), "hints", hints });
        GA.API.Design.NewEvent(FlurryManager.EventType.ExitFromLevel + ":" + Vars.CurrentPackage.Title + ":" + currentLevel.SameLengthName, time);
	}

	public void CompleteLevel(Level level)
	{
		if (level != currentLevel)
		{
			Debug.LogError("WTF??? " + currentLevel.SameLengthName + " = " + level.Name);
			return;
		}
		FlurryManager.Instance.TrackEvent(FlurryManager.EventType.CompleteLevel + Vars.CurrentPackage.Title + currentLevel.SameLengthName, new object[] { "time", GetRangeFromTime(), "hints", hints });
        GA.API.Design.NewEvent(FlurryManager.EventType.CompleteLevel + ":" + Vars.CurrentPackage.Title + ":" + currentLevel.SameLengthName, time);
	}

	private int GetRangeFromTime()
	{
		int range = 0;
		for (int i = 0; i < ranges.Length; i++)
		{
			if (time >= ranges[i])
			{
				range = i + 1;
			}
			else
			{
				break;
			}
		}
		// Counts the thresholds passed, then adds ten per hint, capped at twenty from two hints
		// on. For example, 45 s with one hint passes 10, 20 and 40 for 3, giving 13.
		return hints <= 2 ? hints * 10 + range : 20 + range;
	}
}
