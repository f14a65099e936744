/*
 * Media session states: the seven invite stages, then in-progress and on-hold.
 */
namespace BralaNex
{
	public enum MediaSessionState
	{
		MSS_INITIAL,
		MSS_INVITESENT,
		MSS_INVITED,
		MSS_ACCEPTED,
		MSS_COMPLETED,
		MSS_DECLINED,
		MSS_CANCELLED,
		MSS_INPROGRESS,
		MSS_ONHOLD
	}
}
