// Stand-in for the NGUI UI kit's EventDelegate (not the real kit): a callback that buttons and inputs run.
using System.Collections.Generic;

public class EventDelegate
{
	public delegate void Callback();

	readonly Callback callback;

	public EventDelegate(Callback call)
	{
		callback = call;
	}

	public void Execute()
	{
		if (callback != null)
		{
			callback();
		}
	}

	public static void Execute(List<EventDelegate> list)
	{
		if (list == null) return;
		foreach (EventDelegate del in new List<EventDelegate>(list))
		{
			del.Execute();
		}
	}
}
