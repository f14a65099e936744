/*
 * Contract for an invitation session giving its sender, its string id, its invite state and the
 * channel it runs on.
 */
using System;

namespace BralaNex
{
	public interface IInviteSession : IPropertyContainer
	{
		IUser sender{ get; }
		String sessionId{ get; }
		InviteSessionState inviteSessionState{ get; }
		IChannelWithInvitation channel{ get; }

		// Native Functions
		unsafe HandleTi* getNativeIInviteSessionPtr( HandleTi* p0 );
		unsafe NativeObject* getNativePtr( NativeObject* p0 );
	}
}
