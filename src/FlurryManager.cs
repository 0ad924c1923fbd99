/*
 * Queues analytics events and forwards them to Flurry on Android, one per frame. Both TrackEvent
 * overloads turn alternating key/value arguments into a string dictionary, log a readable line and
 * append an EventObject to eventsQueue. Update then sends the oldest entry to logEvent. Start
 * begins the Flurry session, and the session ends on destroy, closes while the application is
 * paused and reopens on resume. Instance is set only in Start, so other scripts can reach it only
 * after this Start has run.
 */
using System.Collections.Generic;
using UnityEngine;

public class FlurryManager : MonoBehaviour
{
	private const string API_KEY = "YOUR_FLURRY_API_KEY";

	public static FlurryManager Instance;

	private List<EventObject> eventsQueue = new List<EventObject>();

	/// <summary>
	/// An event carries either an enum type or a free-form name. GetEventTypeString prefers
	/// typeString when it is non-empty, so an event built from the enum reports the enum's name,
	/// such as "StartLevel".
	/// </summary>
	private class EventObject
	{
		/// <summary>
		/// One counter is shared by every event, and each constructor pre-increments it, so the
		/// first event gets id 1.
		/// </summary>
		public static int lastId = 0;

		public int id;

		public EventType type;

		public string typeString = string.Empty;

		public Dictionary<string, string> args;

		public EventObject(EventType type, Dictionary<string, string> args)
		{
			this.type = type;
			this.args = args;
			id = ++lastId;
		}

		public EventObject(string typeString, Dictionary<string, string> args)
		{
			this.typeString = typeString;
			this.args = args;
			id = ++lastId;
		}

		public string GetEventTypeString()
		{
			if (string.IsNullOrEmpty(typeString))
			{
				return type.ToString();
			}
			return typeString;
		}
	}

	public enum EventType
	{
		StartGame,
		ExitGame,
		SelectLevelScreen,
		ExitSelectLevelScreen,
		StartLevel,
		CompleteLevel,
		HintUsed,
		ExitFromLevel,
		RestartLevel,
		Crash
	}

	private void Start()
	{
		Instance = this;
		FlurryAndroid.onStartSession(API_KEY, false, false);
		FlurryAndroid.setUserID(SystemInfo.deviceUniqueIdentifier);
	}

	private void OnDestroy()
	{
		FlurryAndroid.onEndSession();
	}

	private void OnApplicationPause(bool pause)
	{
		if (pause)
		{
			FlurryAndroid.onEndSession();
		}
		else
		{
			FlurryAndroid.onStartSession(API_KEY, false, false);
		}
	}

	/// <summary>
	/// args alternate key and value, so TrackEvent(StartLevel, "level", 3) stores {"level":"3"} and
	/// logs "TrackEvent: StartLevel[level=3]". A repeated key makes Dictionary.Add throw.
	/// </summary>
	public void TrackEvent(EventType eventType, params object[] args)
	{
		if (args.Length % 2 != 0)
		{
			Debug.LogError("Something is wrong");
		}
		Dictionary<string, string> dictionary = new Dictionary<string, string>();
		string text = "TrackEvent: " + eventType;
		for (int i = 0; i < args.Length; i += 2)
		{
			dictionary.Add(args[i].ToString(), args[i + 1].ToString());
			text += string.Format("[{0}={1}]", args[i], args[i + 1]);
		}
		Debug.Log(text);
		eventsQueue.Add(new EventObject(eventType, dictionary));
	}

	public void TrackEvent(string eventType, params object[] args)
	{
		if (args.Length % 2 != 0)
		{
			Debug.LogError("Something is wrong");
		}
		Dictionary<string, string> dictionary = new Dictionary<string, string>();
		string text = "TrackEvent: " + eventType;
		for (int i = 0; i < args.Length; i += 2)
		{
			dictionary.Add(args[i].ToString(), args[i + 1].ToString());
			text += string.Format("[{0}={1}]", args[i], args[i + 1]);
		}
		Debug.Log(text);
		eventsQueue.Add(new EventObject(eventType, dictionary));
	}

	private void Update()
	{
		// Only one queued event is sent per frame, oldest first, so a burst of events drains over
		// several frames.
		if (eventsQueue.Count > 0)
		{
			TrackEvent(eventsQueue[0]);
			eventsQueue.RemoveAt(0);
		}
	}

	private void TrackEvent(EventObject eventObject)
	{
		FlurryAndroid.logEvent(eventObject.GetEventTypeString(), eventObject.args);
	}
}
