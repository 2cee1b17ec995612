// Stand-in for the maker's PriveLio SDK (ad service and platform state): a plain stand-in so the game's scripts run here.
using UnityEngine;

namespace PriveLio
{
	public static class Context
	{
		public static readonly AdService AdManager = new AdService();
		public static readonly PlatformState BMPlatform = new PlatformState();
	}

	public class AdService
	{
		public void Run(int appId)
		{
			Debug.Log("ads: run " + appId);
		}

		public void SkipInterstitial(float seconds)
		{
			Debug.Log("ads: no interstitial for " + seconds + "s");
		}

		public void Stop()
		{
			Debug.Log("ads: stop");
		}

		public bool IsPossibleToShowVideo()
		{
			return true;
		}

		// Only a test's own call sets this: the viewer then closes the video before its end.
		public bool closeEarly;

		public void ShowVideo(string name, System.Action<bool> onDone)
		{
			Debug.Log("ads: video " + name + (closeEarly ? " closed before its end" : " watched to the end"));
			if (onDone != null)
			{
				onDone(!closeEarly);
			}
		}
	}

	public class PlatformState
	{
		// True when no install time was kept before this run (shared with Profile.InstallTime).
		public bool isFirstRun
		{
			get { return Profile.FirstRun; }
		}
	}
}
