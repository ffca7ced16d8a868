/// <summary>
/// The Android tag manager.
/// </summary>
public class TagManagerAndroid : ITagManager
{
}
