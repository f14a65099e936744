/*
 * Visibility settings; each YVIS_ name aliases one of the first three values.
 */
namespace BralaNex
{
	public enum StealthSetting
	{
		VisibleTo,
		InvisibleTo,
		None,
		YVIS_NONE = None,
		YVIS_HIDDEN = InvisibleTo,
		YVIS_IGNORED = VisibleTo
	}
}
