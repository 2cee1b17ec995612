using UnityEngine;

/// <summary>
/// Yes/no pop-up of the rate prompt; it closes with its RATE_PARAM, answer set by the button.
/// </summary>
public class RatePopupHandler : MonoBehaviour, IPopupWnd, IHandlerBase
{
	public TMPro.TextMeshPro txtQuestion;
	private RATE_PARAM param;

	public void OnEnterPopup(object param)
	{
		// Param must be a RATE_PARAM; another type throws here.
		this.param = (RATE_PARAM)param;

		switch (this.param.type)
		{
			case RATE_TYPE.RATE_US:
				txtQuestion.text = "Would you rate us?";
				break;
			case RATE_TYPE.SEND_FEEDBACK:
				txtQuestion.text = "Would you send us your feedback?";
				break;
			default:
				txtQuestion.text = "Are you having fun?";
				break;
		}
	}

	public void OnLeavePopup()
	{
	}

	public void DoDataExchange()
	{
	}

	void OnClick(tk2dUIItem item)
	{
		if (item.name == "btnYes" || item.name == "btnNo")
		{
			Director.LoadWavFile("3_click");
			param.answer = item.name == "btnYes";
			Scene.ClosePopup("RatePopup", param);
		}
	}
}
