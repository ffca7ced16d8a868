/// <summary>
/// Who speaks in the tutorial.
/// </summary>
public enum RWTutorialUICharacter
{
	General,
	Caesar
}
