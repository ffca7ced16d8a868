/// <summary>
/// The platform's social features; the game calls none yet.
/// </summary>
public interface ISocialBindings
{
}
