using System;

namespace BralaNex
{
	/// <summary>
	/// Conversation path to other users; messages arrive through MessageReceived, our own sent ones
	/// through MessageSent.
	/// </summary>
	public interface IChannel : IPropertyContainer
	{
		ChannelState state{ get; }
		void close();
		UserCollection getParticipants();

		event EventHandler<MessageReceivedArgs> MessageReceived;
		event EventHandler<MessageReceivedArgs> MessageSent;
		event EventHandler<MessageSentErrorArgs> MessageSentError;
		event EventHandler<ParticipantChangedArgs> ParticipantAdded;
		event EventHandler<ParticipantChangedArgs> ParticipantRemoved;
	}
}
