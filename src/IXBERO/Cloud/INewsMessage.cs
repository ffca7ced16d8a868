namespace IXBERO.Cloud
{
	/// <summary>
	/// A news item of the social inbox.
	/// </summary>
	public interface INewsMessage
	{
		string Header { get; }
		string Message { get; }
	}
}
