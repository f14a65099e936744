/*
 * Invite session states, numbered from zero in declaration order and ending with Terminated.
 */
namespace BralaNex
{
	public enum InviteSessionState
	{
		ISS_INITIAL,
		ISS_INVITESENT,
		ISS_INVITED,
		ISS_ACCEPTED,
		ISS_COMPLETED,
		ISS_DECLINED,
		ISS_CANCELLED,
		Terminated
	}
}
