/// <summary>
/// Board's mode; PrintState prints the dots whenever it is not PLAY.
/// </summary>
public enum MODE
{
	PLAY,
	ADD,
	EDIT
}
