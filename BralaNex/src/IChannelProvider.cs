using System;

namespace BralaNex
{
	/// <summary>
	/// Hands out the channels of one message kind, one open channel per other party.
	/// </summary>
	public interface IChannelProvider
	{
		event EventHandler<NewChannelArgs> NewChannel;
		event EventHandler<NewChannelErrorArgs> NewChannelError;

		/// <summary>
		/// The open channel with participant, or a new one; on failure error is set and null returned.
		/// </summary>
		IChannel findOrCreateChannel( IUser participant, ref YCPError error );
	}
}
