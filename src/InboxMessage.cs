using System;
using IXBERO.Cloud;
using UnityEngine;

/// <summary>
/// An inbox row for a news message, named after its place in the list; clicking it opens the
/// message.
/// </summary>
public class InboxMessage : MonoBehaviour
{
	public UILabel header;

	private INewsMessage message;
	private Action<INewsMessage> onClicked;

	public void Initialize(int index, INewsMessage message, Action<INewsMessage> onClicked)
	{
		this.message = message;
		this.onClicked = onClicked;
		name = "message" + index;
		header.text = message.Header;
	}

	public void OnOpen()
	{
		onClicked(message);
	}
}
