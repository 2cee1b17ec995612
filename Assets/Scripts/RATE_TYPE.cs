/// <summary>
/// The question a RatePopup asks.
/// </summary>
public enum RATE_TYPE
{
	HAVING_FUN,
	RATE_US,
	SEND_FEEDBACK
}
