/*
 * A popup showing a Pack2's coin price and title, handed in through OnEnterPopup. Unlock spends
 * the coins and closes the popup with true if affordable; otherwise it opens StorePopup.
 * OnEnterPopup must run before any click because it sets packInfo.
 */
using UnityEngine;
using Data;

public class UnlockPopupHandler : MonoBehaviour, IPopupWnd, IHandlerBase
{
	public TMPro.TextMeshPro txtPrice;
	public TMPro.TextMeshPro txtTitle;
	private Pack2 packInfo;
	// Use this for initialization
	void Start () 
	{}

	public void OnEnterPopup(object param)
	{
		// param must be a Pack2, or this cast throws.
		packInfo = (Pack2)param;

		txtPrice.text = packInfo.requireCoin.ToString();
		txtTitle.text = packInfo.displayName + " Locked";
	}
	
	public void OnLeavePopup()
	{
	}

	public void DoDataExchange()
	{
	}

	void OnClick(tk2dUIItem item)
	{
		if( item.name == "btnClose")
		{
			Scene.ClosePopup("UnlockPopup", false);
		}
		else if( item.name == "btnUnlock")
		{
			// Equality is enough: 100 coins against a requireCoin of 100 unlocks.
			if(Director.CoinCount >= packInfo.requireCoin)
			{
				Director.Instance.UseCoin(packInfo.requireCoin);
				Scene.ClosePopup("UnlockPopup", true);
				DWATTHelper.logEvent("PURCHASE", packInfo.name);
			}
			else
			{
				Scene.ShowPopup("StorePopup", null, null);
			}
		}
	}

	// Update is called once per frame
	void Update () 
	{}
}
