using System.Collections;

namespace BralaNex
{
	public interface IFileTransferChannel : IChannelWithInvitation
	{
		/// <summary>
		/// Invites the other party to take the files (full paths); the invite comes back through MessageSent.
		/// </summary>
		void beginNewFileTransfer( ArrayList filePaths, ref YCPError error );
		void acceptInvite( IFileTransferMessage invite, string folder, ref YCPError error );
		void declineInvite( IFileTransferMessage invite, ref YCPError error );
	}
}
