using UnityEngine;

/// <summary>
/// Store pop-up in its plainest form: it only closes. Board ignores input while it is shown.
/// </summary>
public class StorePopupHandler : MonoBehaviour, IPopupWnd, IHandlerBase
{
	public static bool iShow;

	public void OnEnterPopup(object param)
	{
		iShow = true;
	}

	public void OnLeavePopup()
	{
		iShow = false;
	}

	public void DoDataExchange()
	{
	}

	void OnClick(tk2dUIItem item)
	{
		if (item.name == "btnClose")
		{
			Scene.ClosePopup("StorePopup", null);
		}
	}
}
