// Stand-in for the maker's PriveLio SDK (install profile): a plain stand-in so the game's scripts run here.
using System;
using System.Globalization;
using UnityEngine;

namespace PriveLio
{
	public static class Profile
	{
		const string Key = "PriveLio.InstallTime";
		// The install time this run wrote: set only when no install time was kept before.
		static string writtenNow;

		static string Stamp()
		{
			if (!PlayerPrefs.HasKey(Key))
			{
				writtenNow = DateTime.Now.ToString("o", CultureInfo.InvariantCulture);
				PlayerPrefs.SetString(Key, writtenNow);
				PlayerPrefs.Save();
			}
			return PlayerPrefs.GetString(Key);
		}

		public static DateTime InstallTime
		{
			get { return DateTime.Parse(Stamp(), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind); }
		}

		internal static bool FirstRun
		{
			get { return Stamp() == writtenNow; }
		}

		public static bool IsAdTest
		{
			get { return false; }
		}
	}
}
