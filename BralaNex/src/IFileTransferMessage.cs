namespace BralaNex
{
	/// <summary>
	/// Invite, accept, decline or cancel of a file transfer; session holds the files and the progress.
	/// </summary>
	public interface IFileTransferMessage : IInviteMessage
	{
	}
}
