/// <summary>
/// The platform's tag manager; the game calls nothing on it yet.
/// </summary>
public interface ITagManager
{
}
