/// <summary>
/// The Android social bindings.
/// </summary>
public class SocialAndroidBindings : ISocialBindings
{
}
