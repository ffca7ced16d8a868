using System.Collections.Generic;
using System.Linq;

namespace IXBERO.Cloud
{
	/// <summary>
	/// One of a player's named stores on the social platform: ids marked with the time (Timing.time)
	/// they were last marked.
	/// </summary>
	public class SSPStorage
	{
		private readonly IDictionary<string, object> marks;

		public SSPStorage(IDictionary<string, object> marks)
		{
			this.marks = marks;
		}

		public bool IsMarked(string id, double since)
		{
			object time;
			return marks.TryGetValue(id, out time) && (double)time >= since;
		}

		public int CountSince(double since)
		{
			return marks.Values.Count(time => (double)time >= since);
		}

		public void Mark(string id)
		{
			marks[id] = Timing.time;
		}
	}
}
