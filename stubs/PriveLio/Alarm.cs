// Stand-in for the maker's PriveLio SDK (local notifications): a plain stand-in so the game's scripts run here.
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace PriveLio
{
	public static class Alarm
	{
		// One scheduled reminder per id, listed in the order the ids were first registered.
		static readonly List<string> ids = new List<string>();
		static readonly Dictionary<string, string> reminders = new Dictionary<string, string>();

		public static IEnumerable<string> Scheduled
		{
			get
			{
				foreach (string id in ids)
				{
					yield return reminders[id];
				}
			}
		}

		public static void Init()
		{
			Debug.Log("alarm: init");
		}

		public static void Register(string id, string title, string message, System.DateTime time, bool repeat)
		{
			if (!reminders.ContainsKey(id))
			{
				ids.Add(id);
			}
			string line = string.Format("{0} {1} \"{2}\" \"{3}\"{4}", id, time.ToString("yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture), title, message, repeat ? " repeat" : "");
			reminders[id] = line;
			Debug.Log("alarm: " + line);
		}

		public static void AllUnregister()
		{
			ids.Clear();
			reminders.Clear();
			Debug.Log("alarm: all unregistered");
		}
	}
}
