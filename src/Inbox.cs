using System.Collections.Generic;
using IXBERO.Cloud;

/// <summary>
/// What an inbox refresh found: the gifts received.
/// </summary>
public class Inbox
{
	public readonly IList<IGift> gifts;

	public Inbox(IList<IGift> gifts)
	{
		this.gifts = gifts;
	}
}
