/// <summary>
/// Shows a news message: its header as the title, its text as the body.
/// </summary>
public static class InboxMessagePopup
{
	public static void Display(string header, string message)
	{
		GenericPopup.OKPopup(header, message).Show();
	}
}
