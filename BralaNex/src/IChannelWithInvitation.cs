namespace BralaNex
{
	/// <summary>
	/// Channel whose sessions start with an invitation.
	/// </summary>
	public interface IChannelWithInvitation : IChannel
	{
		void cancelSession( IInviteSession session, ref YCPError error );
	}
}
