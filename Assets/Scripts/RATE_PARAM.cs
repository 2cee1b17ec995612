/// <summary>
/// What a RatePopup asks and, once it closes, the player's answer.
/// </summary>
public class RATE_PARAM
{
	public RATE_TYPE type;
	public bool answer;

	public RATE_PARAM(RATE_TYPE type)
	{
		this.type = type;
	}
}
