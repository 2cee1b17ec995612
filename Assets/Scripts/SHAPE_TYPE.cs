/// <summary>
/// Shape of a dot's stroke; DotController only keeps it as a field.
/// </summary>
public enum SHAPE_TYPE
{
	NONE
}
