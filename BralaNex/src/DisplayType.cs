namespace BralaNex
{
	/// <summary>
	/// The names equal the Tags of the display image chooser, which parses them back.
	/// </summary>
	public enum DisplayType
	{
		NOIMAGE,
		DISPLAYIMAGE,
		BUDDYICON
	}
}
