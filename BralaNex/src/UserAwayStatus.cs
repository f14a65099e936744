/*
 * Away status codes; the first ten run from 0 to 9, the others have fixed values, and underscore
 * names alias or extend them.
 */
namespace BralaNex
{
	public enum UserAwayStatus
	{
		Available,
		BeRightBack,
		Busy,
		NotAtHome,
		NotAtMyDesk,
		NotInTheOffice,
		OnThePhone,
		OnVacation,
		OutToLunch,
		SteppedOut,
		Invisible = 12,
		Idle = 999,
		Offline = -1,
		Unknown = 14,
		Custom = 99,
		_AVAILABLE = Available,
		_BRB = BeRightBack,
		_BUSY = Busy,
		_IDLE = Idle,
		_CUSTOM = Custom,
		_LUNCH = OutToLunch,
		_PHONE = OnThePhone,
		_VACATION = OnVacation,
		/// <summary>
		/// Underscore-only codes from 100 up have no friendly counterpart.
		/// </summary>
		_WORK = 100,
		_MEETING = 101,
		_GAMING_OR_OTHER_GROUP = 102,
		_STEALTH_PERM_OFFLINE = 103,
		_NO_REAL_STATUS = 104
	}
}
