/*
 * Contract for an invitation message exposing its sender, its invite type and the session it
 * concerns.
 */
namespace BralaNex
{
	public interface IInviteMessage : IMessage
	{
		IUser sender{ get; }
		InviteMessageType inviteMessageType{ get; }
		IInviteSession session{ get; }

		// Native Functions
		unsafe CountedSlotA* getNativeIInviteMessagePtr( CountedSlotA* p0 );
		unsafe NativeObject* getNativePtr( NativeObject* p0 );
	}
}
