// Stand-in for the maker's PriveLio SDK (platform entry points): a plain stand-in so the game's scripts run here.
using UnityEngine;

namespace PriveLio
{
	public static class Platform
	{
		public static void Init()
		{
			Debug.Log("platform: init");
		}

		public static void SetRecoverPoint(string point)
		{
			Debug.Log("platform: recover point " + point);
		}
	}
}
