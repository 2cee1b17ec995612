// Stand-in for the maker's analytics helper: a plain stand-in so the game's scripts run here.
using UnityEngine;

public static class DWATTHelper
{
	public static void logEvent(string name, string value)
	{
		Debug.Log("analytics: " + name + " " + value);
	}

	public static void startStageEvent(string category)
	{
		Debug.Log("analytics: stage start " + category);
	}

	public static void endStageEvent(bool state, int stars)
	{
		Debug.Log("analytics: stage end " + (state ? "clear" : "fail") + " stars=" + stars);
	}
}
