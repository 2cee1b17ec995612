// Stand-in for the maker's PriveLio SDK (in-app billing): a plain stand-in so the game's scripts run here.
using UnityEngine;

[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Tests")]

namespace PriveLio
{
	public static class Store
	{
		public static class UncleBill
		{
			// Nothing is ever bought here: only a test's own call may set it.
			public static bool IsRich { get; internal set; }

			public static void OpenStore(System.Action onDone)
			{
				Debug.Log("store: the store page opens");
				if (onDone != null)
				{
					onDone();
				}
			}
		}
	}
}
