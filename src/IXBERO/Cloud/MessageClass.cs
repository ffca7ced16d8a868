using System.Collections.Generic;

namespace IXBERO.Cloud
{
	/// <summary>
	/// A message to send to a player (by account uuid). The message interfaces are in Message.cs.
	/// </summary>
	public class Message
	{
		public string ToAccountUuid { get; private set; }
		public string MessageType { get; private set; }
		public IDictionary<string, object> Data { get; private set; }

		public Message(string toAccountUuid, string messageType, IDictionary<string, object> data)
		{
			ToAccountUuid = toAccountUuid;
			MessageType = messageType;
			Data = data;
		}
	}
}
