// Stand-in for the maker's terms-of-use helper: a plain stand-in so the game's scripts run here.
using UnityEngine;

public static class BMTerms
{
	public static bool IsTermsAgree()
	{
		return PlayerPrefs.GetInt("BMTerms.Agree") == 1;
	}

	public static void ShowTerms()
	{
		Debug.Log("terms: the terms of use are shown");
	}
}
