namespace BralaNex
{
	/// <summary>
	/// Explicit values match native codes; numbers between and after SteppedOut are not all used.
	/// </summary>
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
		/// <summary>
		/// Offline is negative, so code must not assume the values are unsigned.
		/// </summary>
		Offline = -1,
		Unknown = 14,
		Custom = 99
	}
}
