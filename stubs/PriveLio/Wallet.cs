// Stand-in for the maker's PriveLio SDK (item wallet): a plain stand-in so the game's scripts run here.
using UnityEngine;

namespace PriveLio
{
	public static class Wallet
	{
		public static int GetItemCount(string item)
		{
			return PlayerPrefs.GetInt("PriveLio.Wallet." + item);
		}

		public static void Gain(string item, int n)
		{
			PlayerPrefs.SetInt("PriveLio.Wallet." + item, GetItemCount(item) + n);
			PlayerPrefs.Save();
		}

		public static void Use(string item, int n)
		{
			Gain(item, -n);
		}
	}
}
