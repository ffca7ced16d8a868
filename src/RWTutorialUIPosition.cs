/// <summary>
/// Where the tutorial's character stands.
/// </summary>
public enum RWTutorialUIPosition
{
	Left,
	Right,
	TopLeft
}
