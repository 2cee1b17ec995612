// Stand-in for the maker's common sharing helper: a plain stand-in so the game's scripts run here.
using UnityEngine;

namespace BMCommon
{
	public static class Share
	{
		public static void SendFeedback()
		{
			Debug.Log("share: the feedback mail opens");
		}
	}
}
