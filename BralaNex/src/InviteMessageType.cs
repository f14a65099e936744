/*
 * Invitation message kinds; Invite is an alias sharing IMT_INVITE's value, zero.
 */
namespace BralaNex
{
	public enum InviteMessageType
	{
		IMT_CLOSE = 5,
		IMT_FAIL = 4,
		IMT_CANCEL = 3,
		IMT_DECLINE = 2,
		IMT_ACCEPT = 1,
		IMT_INVITE = 0,
		Invite = IMT_INVITE
	}
}
